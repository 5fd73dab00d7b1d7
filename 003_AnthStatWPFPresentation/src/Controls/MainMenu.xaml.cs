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
        /// Only loads the XAML, which declares a single named scroll viewer.
        /// </summary>
        public MainMenu()
        {
            InitializeComponent();
        }
    }
}
