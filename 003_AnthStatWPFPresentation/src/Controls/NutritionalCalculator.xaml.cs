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
        /// Only loads the XAML, which declares the estimated date-of-birth checkbox.
        /// </summary>
        public NutritionalCalculator()
        {
            InitializeComponent();
        }
    }
}
