/*
 * A templated control whose look comes from a theme style keyed to its own type. Its one setting,
 * AllowsDirectAgeInput, is a bool dependency property that starts false.
 */
using System.Windows;
using System.Windows.Controls;

namespace AnthStat.WPF.Presentation.Controls
{
    //The WPF control for inputting data for Nutritional Calculator.
    public class MeasurementInputs: Control
    {
        public bool AllowsDirectAgeInput
        {
            get { return (bool)this.GetValue(AllowsDirectAgeInputProperty); }
            set { this.SetValue(AllowsDirectAgeInputProperty, value); }
        }
        
        /// <summary>
        /// Each change invalidates measure, arrange and render, so the template's layout is redone
        /// when the value flips.
        /// </summary>
        public static readonly DependencyProperty AllowsDirectAgeInputProperty =
            DependencyProperty.Register("AllowsDirectAgeInput", typeof(bool), typeof(MeasurementInputs),
            new FrameworkPropertyMetadata(false,
                FrameworkPropertyMetadataOptions.AffectsMeasure | 
                FrameworkPropertyMetadataOptions.AffectsArrange | 
                FrameworkPropertyMetadataOptions.AffectsRender));

        static MeasurementInputs()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MeasurementInputs), new FrameworkPropertyMetadata(typeof(MeasurementInputs)));
        }
    }
}
