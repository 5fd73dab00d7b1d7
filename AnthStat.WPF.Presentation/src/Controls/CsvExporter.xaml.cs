/*
 * Lets the user choose a CSV destination with a Windows Forms save dialog, starting on the
 * desktop, and copies the chosen path into the file-name text box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace AnthStat.WPF.Presentation.Controls
{
    /// <summary>
    /// Interaction logic for CsvExporter.xaml
    /// </summary>
    public partial class CsvExporter : System.Windows.Controls.UserControl
    {

        public CsvExporter()
        {
            InitializeComponent();
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            var csvFileDialog = new SaveFileDialog();
            csvFileDialog.AutoUpgradeEnabled = true;
            // If the chosen file already exists, the dialog asks for confirmation before returning
            // OK.
            csvFileDialog.OverwritePrompt = true;
            // A name typed without an extension, such as "results", comes back as "results.csv".
            csvFileDialog.DefaultExt = "csv";
            csvFileDialog.Filter = "Comma Separated Values File (*.csv)|*.csv";
            csvFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            var result = csvFileDialog.ShowDialog();
            // Cancelling leaves the text box unchanged.
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                tboxFileName.Text = csvFileDialog.FileName;
            }
        }

    }
}
