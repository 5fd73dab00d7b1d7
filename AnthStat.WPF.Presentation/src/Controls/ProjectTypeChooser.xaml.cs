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
        /// Only loads the XAML: the new project's name and a button for each project type.
        /// </summary>
        public ProjectTypeChooser()
        {
            InitializeComponent();
        }
    }
}
