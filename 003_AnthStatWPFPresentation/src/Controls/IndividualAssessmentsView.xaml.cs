using System.Windows.Controls;
using AnthStat.WPF.Applications;

namespace AnthStat.WPF.Presentation.Controls
{
    /// <summary>
    /// Interaction logic for IndividualAssessmentsView.xaml
    /// </summary>
    public partial class IndividualAssessmentsView : UserControl
    {
        /// <summary>
        /// Only loads the XAML, which declares the toggle buttons and the demographics grid.
        /// </summary>
        public IndividualAssessmentsView()
        {
            InitializeComponent();
        }
    }
}
