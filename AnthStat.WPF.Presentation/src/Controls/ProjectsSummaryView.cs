/*
 * A selector whose look comes from its theme style. Releasing the left mouse button sets the
 * current project on the FileScreenViewModel data context.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using AnthStat.WPF.Applications;

namespace AnthStat.WPF.Presentation.Controls
{
    public class ProjectsSummaryView: Selector
    {
        static ProjectsSummaryView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProjectsSummaryView), new FrameworkPropertyMetadata(typeof(ProjectsSummaryView)));
        }
                
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            FileScreenViewModel viewModel = this.DataContext as FileScreenViewModel;

            if (e.OriginalSource != null && viewModel != null)
            {
                // Only a release whose original source is a row's Grid itself counts; releases
                // over the row's child elements are ignored. A row DataContext that is not a
                // ProjectInfoViewModel is passed on as null.
                Grid rowGrid = e.OriginalSource as Grid;
                if (rowGrid != null && rowGrid.DataContext != null)
                {
                    ProjectInfoViewModel rowInfo = rowGrid.DataContext as ProjectInfoViewModel;
                    viewModel.SetCurrentProject(rowInfo);
                }
            }
        }
    }
}
