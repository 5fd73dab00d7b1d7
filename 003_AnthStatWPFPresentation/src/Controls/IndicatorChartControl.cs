using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using AnthStat.WPF.Applications.Models;

namespace AnthStat.WPF.Presentation.Controls
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "This class is an agregate of indicator controls")]
    public sealed partial class IndicatorChartControl : ItemsControl
    {
        /// <summary>
        /// Reference tables shared by every instance of the control; they are declared here but
        /// nothing in this part of the class assigns them, so each stays null until filled.
        /// </summary>
        static double[,] MaleWHOBMIData;
        static double[,] FemaleWHOBMIData;

        static double[,] MaleWHO2006HAData;
        static double[,] FemaleWHO2006HAData;

        static double[,] MaleWHO2006WAData;
        static double[,] FemaleWHO2006WAData;

        static double[,] MaleWHO2006HCData;
        static double[,] FemaleWHO2006HCData;

        static double[,] MaleWHO2006ACData;
        static double[,] FemaleWHO2006ACData;

        /// <summary>
        /// The _SD fields hold the standard-deviation forms of the same references, kept apart from
        /// the percentile forms above.
        /// </summary>
        static double[,] MaleWHO2006BMIData_SD;
        static double[,] FemaleWHO2006BMIData_SD;

        static double[,] MaleWHO2006HAData_SD;
        static double[,] FemaleWHO2006HAData_SD;

        static double[,] MaleWHO2006WAData_SD;
        static double[,] FemaleWHO2006WAData_SD;

        static double[,] MaleWHO2006HCData_SD;
        static double[,] FemaleWHO2006HCData_SD;

        static double[,] MaleWHO2006ACData_SD;
        static double[,] FemaleWHO2006ACData_SD;

        static double[,] MaleWHO2007BMIData_SD;
        static double[,] FemaleWHO2007BMIData_SD;

        static double[,] MaleWHO2007HAData_SD;
        static double[,] FemaleWHO2007HAData_SD;

        static double[,] MaleWHO2007WAData_SD;
        static double[,] FemaleWHO2007WAData_SD;

        static double[,] MaleWHO2007BMIData;
        static double[,] FemaleWHO2007BMIData;

        static double[,] MaleWHO2007HAData;
        static double[,] FemaleWHO2007HAData;

        static double[,] MaleWHO2007WAData;
        static double[,] FemaleWHO2007WAData;

        /// <summary>
        /// The CDC reference has only BMI, head circumference and weight-for-age tables, with no
        /// height or arm tables.
        /// </summary>
        static double[,] FemaleCDCBMIData;
        static double[,] MaleCDCBMIData;

        static double[,] FemaleCDCHCData;
        static double[,] MaleCDCHCData;

        static double[,] FemaleCDCWAData;
        static double[,] MaleCDCWAData;

        /// <summary>
        /// Defaults to true, so percentile display is on unless turned off.
        /// </summary>
        public static readonly DependencyProperty ShowsInPercentilesProperty =
            DependencyProperty.Register(
                "ShowsInPercentiles",
                typeof(bool),
                typeof(IndicatorChartControl),
                new PropertyMetadata(true));

        /// <summary>
        /// NaN is the "not set" default for all four axis bounds, so any reader must test with
        /// double.IsNaN rather than comparing to a number.
        /// </summary>
        public static readonly DependencyProperty YAxisStartValueProperty =
            DependencyProperty.Register(
                "YAxisStartValue",
                typeof(double),
                typeof(IndicatorChartControl),
                new PropertyMetadata(Double.NaN));

        public static readonly DependencyProperty XAxisStartValueProperty =
            DependencyProperty.Register(
                "XAxisStartValue",
                typeof(double),
                typeof(IndicatorChartControl),
                new PropertyMetadata(Double.NaN));

        public static readonly DependencyProperty YAxisEndValueProperty =
            DependencyProperty.Register(
                "YAxisEndValue",
                typeof(double),
                typeof(IndicatorChartControl),
                new PropertyMetadata(Double.NaN));

        public static readonly DependencyProperty XAxisEndValueProperty =
            DependencyProperty.Register(
                "XAxisEndValue",
                typeof(double),
                typeof(IndicatorChartControl),
                new PropertyMetadata(Double.NaN));

        /// <summary>
        /// Binds two-way by default, so a binding to this property pushes changes made through the
        /// control back to its source. Setting it also overwrites both axis image paths.
        /// </summary>
        public static readonly DependencyProperty GrowthReferenceProperty =
            DependencyProperty.Register(
                "GrowthReference",
                typeof(GrowthReferenceKind),
                typeof(IndicatorChartControl),
                new FrameworkPropertyMetadata(
                        GrowthReferenceKind.WHO2006,
                        FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                        (sender, e) =>
                        {
                            // Runs only when GrowthReference changes, so until it is first changed
                            // from its WHO2006 default, XAxisPath and YAxisPath stay null unless
                            // set directly.
                            sender.SetValue(
                                IndicatorChartControl.XAxisPathProperty,
                                "App_Data\\Images\\" + e.NewValue + "X.png");
                            // The path is the enum value's name followed by "Y.png", under
                            // App_Data\Images relative to the working directory; renaming a
                            // GrowthReferenceKind member changes which image file is expected.
                            sender.SetValue(
                                IndicatorChartControl.YAxisPathProperty,
                                "App_Data\\Images\\" + e.NewValue + "Y.png");
                        }));

        public static readonly DependencyProperty XAxisLabelProperty =
            DependencyProperty.Register(
                "XAxisLabel",
                typeof(string),
                typeof(IndicatorChartControl));

        public static readonly DependencyProperty YAxisLabelProperty =
            DependencyProperty.Register(
                "YAxisLabel",
                typeof(string),
                typeof(IndicatorChartControl));

        public static readonly DependencyProperty YAxisPathProperty =
            DependencyProperty.Register(
                "YAxisPath",
                typeof(string),
                typeof(IndicatorChartControl));

        public static readonly DependencyProperty XAxisPathProperty =
            DependencyProperty.Register(
                "XAxisPath",
                typeof(string),
                typeof(IndicatorChartControl));

        /// <summary>
        /// No metadata is given, so this starts as false and minor grid lines are hidden by
        /// default.
        /// </summary>
        public static readonly DependencyProperty ShowMinorGridLinesProperty =
            DependencyProperty.Register(
                "ShowMinorGridLines",
                typeof(bool),
                typeof(IndicatorChartControl));

        /// <summary>
        /// Nullable, so null, not NaN, means no step has been given; this differs from the axis
        /// bounds.
        /// </summary>
        public static readonly DependencyProperty YAxisStepValueProperty =
            DependencyProperty.Register(
                "YAxisStepValue",
                typeof(double?),
                typeof(IndicatorChartControl));
    }
}
