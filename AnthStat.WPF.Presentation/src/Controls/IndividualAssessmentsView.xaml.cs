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
        /// Only loads the XAML: the people, the selected person's demographics grid and
        /// measurements behind their toggle buttons, and the add and remove prompts.
        /// </summary>
        public IndividualAssessmentsView()
        {
            InitializeComponent();
        }
    }
}
