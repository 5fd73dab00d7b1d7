using System.Windows.Controls;

namespace AnthStat.WPF.Presentation.Controls
{
    /// <summary>
    /// Interaction logic for NutritionalSurveyView.xaml
    /// </summary>
    public partial class NutritionalSurveyView : UserControl
    {
        /// <summary>
        /// Only loads the XAML: the surveyed children, the selected child with its measurement and
        /// outputs, and the add and remove prompts.
        /// </summary>
        public NutritionalSurveyView()
        {
            InitializeComponent();
        }
    }
}
