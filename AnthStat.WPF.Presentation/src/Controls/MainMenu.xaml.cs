using System.Windows.Controls;
using AnthStat.WPF.Applications;

namespace AnthStat.WPF.Presentation.Controls
{
    /// <summary>
    /// Interaction logic for MainMenu.xaml
    /// </summary>
    public partial class MainMenu : UserControl
    {
        /// <summary>
        /// Only loads the XAML: a scroll viewer with tabs for the projects, a new project, the
        /// nutritional calculator and About.
        /// </summary>
        public MainMenu()
        {
            InitializeComponent();
        }
    }
}
