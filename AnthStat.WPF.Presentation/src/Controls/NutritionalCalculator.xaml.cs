using System.Windows;
using System.Windows.Controls;
using AnthStat.WPF.Applications;

namespace AnthStat.WPF.Presentation.Controls
{
    /// <summary>
    /// Interaction logic for NutritionalCalculator.xaml
    /// </summary>
    public partial class NutritionalCalculator : UserControl
    {
        /// <summary>
        /// Only loads the XAML: sex, date of birth with its estimated checkbox, the measurement
        /// inputs and the outputs.
        /// </summary>
        public NutritionalCalculator()
        {
            InitializeComponent();
        }
    }
}
