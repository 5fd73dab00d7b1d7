/*
 * Runs the main window's close sequence and its options button. On closing, if the data context is
 * a FileScreenViewModel with an open project, the user chooses to cancel the close, save via the
 * view model's close-and-save command, or close without saving. Every close that isn't cancelled
 * then persists the application settings.
 */
using AnthStat.WPF.Applications;
using AnthStat.WPF.Presentation.Properties;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;

namespace AnthStat.WPF.Presentation
{
    /// <summary>
    /// Interaction logic for AnthStatWindow.xaml
    /// </summary>
    public partial class AnthStatWindow : Window
    {
        #region Constructors and Destructor

        public AnthStatWindow()
        {
            InitializeComponent();
        }

        #endregion

        #region Window Event Handlers

        /// <summary>
        /// Saves window's form application settings. Persists any and all settings that
        /// the application currently has and may have changed.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var viewModel = DataContext as FileScreenViewModel;
            // The null-conditional makes a missing or differently typed DataContext skip the
            // prompt and go straight to saving settings.
            if (viewModel?.CurrentProject != null)
            {
                var response = MessageBox.Show("Do you want to save changes before closing?", "Save changes?", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (response == MessageBoxResult.Cancel)
                {
                    // Cancel keeps the window open, and the return also skips the settings save.
                    e.Cancel = true;
                    return;
                }
                if (response == MessageBoxResult.Yes)
                {
                    // Answering No falls through without running this command, so only the
                    // settings are saved.
                    viewModel.CloseAndSaveProjectCommand.Execute(null);
                }
            }
            // Persist the application settings
            Settings.Default.Save();
        }

        private void btnOptions_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (btnOptions.ContextMenu != null)
            {
                // A left click doesn't open a ContextMenu by itself, so the menu is anchored to
                // the button and opened here.
                btnOptions.ContextMenu.PlacementTarget = btnOptions;
                btnOptions.ContextMenu.IsOpen = true;
            }
            e.Handled = true;
        }

        #endregion

    }
}
