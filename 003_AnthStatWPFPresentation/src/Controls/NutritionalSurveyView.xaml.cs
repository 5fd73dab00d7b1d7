using System.Windows.Controls;

namespace AnthStat.WPF.Presentation.Controls
{
    /// <summary>
    /// Interaction logic for NutritionalSurveyView.xaml
    /// </summary>
    public partial class NutritionalSurveyView : UserControl
    {
        /// <summary>
        /// Only loads the XAML, which declares an empty grid.
        /// </summary>
        public NutritionalSurveyView()
        {
            InitializeComponent();
        }
    }
}
