using System.Windows;
using System.Windows.Controls;

namespace AnthStat.WPF.Presentation.Controls
{
    //The  WPF control for the edit results of CDC growth metrics.
    public class IndicatorOutputsCDC : Control
    {
        /// <summary>
        /// The template comes from a style keyed by this type. The class adds no logic of its own.
        /// </summary>
        static IndicatorOutputsCDC()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IndicatorOutputsCDC), new FrameworkPropertyMetadata(typeof(IndicatorOutputsCDC)));
        }
    }
}
