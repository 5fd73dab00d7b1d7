using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using AnthStat.WPF.Presentation.Properties;

namespace AnthStat.WPF.Presentation
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Makes the culture of the settings the program's culture, for its threads and for the
        /// formatting of its bindings, before the main window opens.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            var culture = new CultureInfo(Settings.Default.Culture);
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
                new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(culture.IetfLanguageTag)));

            base.OnStartup(e);
        }
    }
}
