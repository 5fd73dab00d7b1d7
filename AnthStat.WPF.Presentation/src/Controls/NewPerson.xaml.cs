using System.Windows;
using System.Windows.Controls;

namespace AnthStat.WPF.Presentation.Controls
{
    /// <summary>
    /// Interaction logic for NewPerson.xaml
    /// </summary>
    public partial class NewPerson : UserControl
    {
        public NewPerson()
        {
            // Loads the XAML layout; must run before any named element is used.
            InitializeComponent();
        }
    }
}
