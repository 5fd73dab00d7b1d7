/*
 * Fills in the about panel: it shows the executing assembly's version and, when License.txt
 * exists, that file's text. Hyperlinks are opened outside the control.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Navigation;

namespace AnthStat.WPF.Presentation.Controls
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : UserControl
    {
        public About()
        {
            InitializeComponent();
            var executingAssembly = Assembly.GetExecutingAssembly();
            tblockVersion.Text = executingAssembly.GetName().Version.ToString();
            // The relative path resolves against the current working directory. If the file is
            // absent, the text block keeps whatever the XAML gave it.
            if (File.Exists("License.txt"))
            {
                gplLicenseText.Text = File.ReadAllText("License.txt", Encoding.Unicode);
            }
            
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The absolute URI is passed to Process.Start rather than navigated inside the
            // control.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
