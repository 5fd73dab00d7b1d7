using System.Windows.Controls;
using AnthStat.WPF.Applications;
namespace AnthStat.WPF.Presentation.Controls
{
    /// <summary>
    /// Interaction logic for ProjectTypeChooser.xaml
    /// </summary>
    public partial class ProjectTypeChooser : UserControl
    {
        /// <summary>
        /// Only loads the XAML, which declares an empty grid.
        /// </summary>
        public ProjectTypeChooser()
        {
            InitializeComponent();
        }
    }
}
