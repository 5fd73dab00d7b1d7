/*
 * A templated control with no state of its own; the static constructor ties it to the theme style
 * keyed to SettingsPanel.
 */
using System.Windows;
using System.Windows.Controls;
using AnthStat.WPF.Applications;
using AnthStat.WPF.Presentation.Properties;

namespace AnthStat.WPF.Presentation.Controls
{
    public class SettingsPanel: Control
    {
        static SettingsPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SettingsPanel), new FrameworkPropertyMetadata(typeof(SettingsPanel)));
        }
    }
}
