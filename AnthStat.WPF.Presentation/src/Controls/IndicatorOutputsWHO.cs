using System.Windows;
using System.Windows.Controls;

namespace AnthStat.WPF.Presentation.Controls
{
    /// <summary>
    /// The  WPF control for the edit results of WHO growth metrics.
    /// </summary>
    public class IndicatorOutputsWHO: Control
    {
        /// <summary>
        /// The template comes from a style keyed by this type. The class adds no logic of its own.
        /// </summary>
        static IndicatorOutputsWHO()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IndicatorOutputsWHO), new FrameworkPropertyMetadata(typeof(IndicatorOutputsWHO)));
        }
    }
}
