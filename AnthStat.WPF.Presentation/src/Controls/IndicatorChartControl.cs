/*
 * Builds growth-curve tables for a chart control and declares the properties that configure its
 * axes and reference. The static constructor runs once, before the first use of the type, and
 * fills every shared table by passing LMS rows from LmsReference through CreateTable with one set
 * of z-scores. Each table pairs an x value with the size at each z-score. Instances then share
 * these tables and carry their own settings as dependency properties. Changing GrowthReference
 * rewrites both axis image paths.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using AnthStat.Domain;
using AnthStat.WPF.Applications.Models;

namespace AnthStat.WPF.Presentation.Controls
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "This class is an agregate of indicator controls")]
    public sealed partial class IndicatorChartControl : ItemsControl
    {
        /// <summary>
        /// Reference tables shared by every instance of the control, filled once by the static
        /// constructor. Each row is x, then the sizes of the curves.
        /// </summary>
        static double[,] MaleWHO2006BMIData;
        static double[,] FemaleWHO2006BMIData;

        static double[,] MaleWHO2006HAData;
        static double[,] FemaleWHO2006HAData;

        static double[,] MaleWHO2006WAData;
        static double[,] FemaleWHO2006WAData;

        static double[,] MaleWHO2006HCData;
        static double[,] FemaleWHO2006HCData;

        static double[,] MaleWHO2006ACData;
        static double[,] FemaleWHO2006ACData;

        /// <summary>
        /// The SD tables read the same LMS rows as the percentile tables above them but use
        /// SDZScores, so each row has 10 columns (x plus nine curves) rather than 16.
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

        /// <summary>
        /// WHO 2007 tables exist only for BMI, height and weight, so no head or arm circumference
        /// curves are filled for that reference.
        /// </summary>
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
        /// CDC tables cover BMI, head circumference and weight only, each with 10 columns from
        /// CDCPercentileZScores.
        /// </summary>
        static double[,] FemaleCDCBMIData;
        static double[,] MaleCDCBMIData;

        static double[,] FemaleCDCHCData;
        static double[,] MaleCDCHCData;

        static double[,] FemaleCDCWAData;
        static double[,] MaleCDCWAData;

        /// <summary>
        /// The z-scores of the WHO percentile columns: 0.1st, 1st, 3rd, 5th, 10th, 15th, 25th, 50th,
        /// 75th, 85th, 90th, 95th, 97th, 99th and 99.9th.
        /// </summary>
        static readonly double[] WHOPercentileZScores =
            { -3.090232, -2.326348, -1.880794, -1.644854, -1.281552, -1.036433, -0.67449, 0, 0.67449, 1.036433, 1.281552, 1.644854, 1.880794, 2.326348, 3.090232 };

        /// <summary>
        /// The z-scores of the WHO SD columns, -4 to +4.
        /// </summary>
        static readonly double[] SDZScores = { -4, -3, -2, -1, 0, 1, 2, 3, 4 };

        /// <summary>
        /// The z-scores of the CDC percentile columns: 3rd, 5th, 10th, 25th, 50th, 75th, 85th, 90th
        /// and 95th.
        /// </summary>
        static readonly double[] CDCPercentileZScores = { -1.880794, -1.644854, -1.281552, -0.67449, 0, 0.67449, 1.036433, 1.281552, 1.644854 };

        /// <summary>
        /// Fills the reference tables from the LMS tables the domain reads. WHO 2006 x is age in
        /// days, WHO 2007 and CDC x age in months. CDC weight takes the infant table below 24
        /// months and the 2 to 20 year table from then on, as the CDC scores do.
        /// </summary>
        static IndicatorChartControl()
        {
            // Each LMS table is fetched twice, once for percentiles and once for SD columns. If
            // any call throws here, the type fails to initialise and every later use of the
            // control raises TypeInitializationException.
            MaleWHO2006BMIData = CreateTable(LmsReference.GetRows("bmianthro", Sex.Male), WHOPercentileZScores);
            FemaleWHO2006BMIData = CreateTable(LmsReference.GetRows("bmianthro", Sex.Female), WHOPercentileZScores);
            MaleWHO2006HAData = CreateTable(LmsReference.GetRows("lenanthro", Sex.Male), WHOPercentileZScores);
            FemaleWHO2006HAData = CreateTable(LmsReference.GetRows("lenanthro", Sex.Female), WHOPercentileZScores);
            MaleWHO2006WAData = CreateTable(LmsReference.GetRows("weianthro", Sex.Male), WHOPercentileZScores);
            FemaleWHO2006WAData = CreateTable(LmsReference.GetRows("weianthro", Sex.Female), WHOPercentileZScores);
            MaleWHO2006HCData = CreateTable(LmsReference.GetRows("hcanthro", Sex.Male), WHOPercentileZScores);
            FemaleWHO2006HCData = CreateTable(LmsReference.GetRows("hcanthro", Sex.Female), WHOPercentileZScores);
            MaleWHO2006ACData = CreateTable(LmsReference.GetRows("acanthro", Sex.Male), WHOPercentileZScores);
            FemaleWHO2006ACData = CreateTable(LmsReference.GetRows("acanthro", Sex.Female), WHOPercentileZScores);

            MaleWHO2006BMIData_SD = CreateTable(LmsReference.GetRows("bmianthro", Sex.Male), SDZScores);
            FemaleWHO2006BMIData_SD = CreateTable(LmsReference.GetRows("bmianthro", Sex.Female), SDZScores);
            MaleWHO2006HAData_SD = CreateTable(LmsReference.GetRows("lenanthro", Sex.Male), SDZScores);
            FemaleWHO2006HAData_SD = CreateTable(LmsReference.GetRows("lenanthro", Sex.Female), SDZScores);
            MaleWHO2006WAData_SD = CreateTable(LmsReference.GetRows("weianthro", Sex.Male), SDZScores);
            FemaleWHO2006WAData_SD = CreateTable(LmsReference.GetRows("weianthro", Sex.Female), SDZScores);
            MaleWHO2006HCData_SD = CreateTable(LmsReference.GetRows("hcanthro", Sex.Male), SDZScores);
            FemaleWHO2006HCData_SD = CreateTable(LmsReference.GetRows("hcanthro", Sex.Female), SDZScores);
            MaleWHO2006ACData_SD = CreateTable(LmsReference.GetRows("acanthro", Sex.Male), SDZScores);
            FemaleWHO2006ACData_SD = CreateTable(LmsReference.GetRows("acanthro", Sex.Female), SDZScores);

            MaleWHO2007BMIData_SD = CreateTable(LmsReference.GetRows("bfawho2007", Sex.Male), SDZScores);
            FemaleWHO2007BMIData_SD = CreateTable(LmsReference.GetRows("bfawho2007", Sex.Female), SDZScores);
            MaleWHO2007HAData_SD = CreateTable(LmsReference.GetRows("hfawho2007", Sex.Male), SDZScores);
            FemaleWHO2007HAData_SD = CreateTable(LmsReference.GetRows("hfawho2007", Sex.Female), SDZScores);
            MaleWHO2007WAData_SD = CreateTable(LmsReference.GetRows("wfawho2007", Sex.Male), SDZScores);
            FemaleWHO2007WAData_SD = CreateTable(LmsReference.GetRows("wfawho2007", Sex.Female), SDZScores);

            MaleWHO2007BMIData = CreateTable(LmsReference.GetRows("bfawho2007", Sex.Male), WHOPercentileZScores);
            FemaleWHO2007BMIData = CreateTable(LmsReference.GetRows("bfawho2007", Sex.Female), WHOPercentileZScores);
            MaleWHO2007HAData = CreateTable(LmsReference.GetRows("hfawho2007", Sex.Male), WHOPercentileZScores);
            FemaleWHO2007HAData = CreateTable(LmsReference.GetRows("hfawho2007", Sex.Female), WHOPercentileZScores);
            MaleWHO2007WAData = CreateTable(LmsReference.GetRows("wfawho2007", Sex.Male), WHOPercentileZScores);
            FemaleWHO2007WAData = CreateTable(LmsReference.GetRows("wfawho2007", Sex.Female), WHOPercentileZScores);

            FemaleCDCBMIData = CreateTable(LmsReference.GetRows("bmiagerev", Sex.Female), CDCPercentileZScores);
            MaleCDCBMIData = CreateTable(LmsReference.GetRows("bmiagerev", Sex.Male), CDCPercentileZScores);
            FemaleCDCHCData = CreateTable(LmsReference.GetRows("hcageinf", Sex.Female), CDCPercentileZScores);
            MaleCDCHCData = CreateTable(LmsReference.GetRows("hcageinf", Sex.Male), CDCPercentileZScores);
            // Infant rows with x of 24 or more are dropped, so the 24-month point and beyond come
            // from the wtage rows. Concat keeps order, so the infant rows come first and the wtage
            // rows follow them in the table.
            FemaleCDCWAData = CreateTable(LmsReference.GetRows("wtageinf", Sex.Female).Where(r => r[0] < 24).Concat(LmsReference.GetRows("wtage", Sex.Female)), CDCPercentileZScores);
            MaleCDCWAData = CreateTable(LmsReference.GetRows("wtageinf", Sex.Male).Where(r => r[0] < 24).Concat(LmsReference.GetRows("wtage", Sex.Male)), CDCPercentileZScores);
        }

        /// <summary>
        /// One table row per LMS row: its x, then the size at each of the z-scores.
        /// </summary>
        static double[,] CreateTable(IEnumerable<double[]> lmsRows, double[] zScores)
        {
            // Materialising once gives CreateTable a Count for sizing and indexed access. It also
            // stops a lazy Where/Concat sequence from being enumerated again. Empty input yields a
            // table with zero rows.
            var rows = lmsRows.ToList();
            // Column 0 holds x and column j+1 holds the size at zScores[j]. With
            // WHOPercentileZScores (15 entries) a row has 16 columns and the median (z = 0, index
            // 7) sits in column 8. With SDZScores z = 0 is index 4, so the median is in column 5.
            var table = new double[rows.Count, zScores.Length + 1];
            for (int i = 0; i < rows.Count; i++)
            {
                // Element 0 of each LMS row is its x value; the whole row is passed on so GetValue
                // can read the rest.
                table[i, 0] = rows[i][0];
                for (int j = 0; j < zScores.Length; j++)
                {
                    // Each cell is the value LmsReference.GetValue derives from that row at one
                    // z-score. Cells across a row therefore rise with the z-score order of the
                    // array passed in.
                    table[i, j + 1] = LmsReference.GetValue(rows[i], zScores[j]);
                }
            }

            return table;
        }

        /// <summary>
        /// Defaults to true; the same curves are available both as percentile tables and as SD
        /// tables.
        /// </summary>
        public static readonly DependencyProperty ShowsInPercentilesProperty =
            DependencyProperty.Register(
                "ShowsInPercentiles",
                typeof(bool),
                typeof(IndicatorChartControl),
                new PropertyMetadata(true));

        /// <summary>
        /// NaN is the default for all four axis bounds. Since NaN compares unequal to every value
        /// including itself, a test for an unset bound has to use double.IsNaN rather than ==.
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
        /// Binds two-way by default, so a binding without an explicit Mode writes the chosen
        /// reference back to its source.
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
                            // The enum value is turned into its name by string concatenation.
                            // WHO2006 gives App_Data\Images\WHO2006X.png here and
                            // App_Data\Images\WHO2006Y.png below. WPF does not run this callback
                            // for the default value, so both paths stay null until GrowthReference
                            // is first set to a different value.
                            sender.SetValue(
                                IndicatorChartControl.XAxisPathProperty,
                                "App_Data\\Images\\" + e.NewValue + "X.png");
                            sender.SetValue(
                                IndicatorChartControl.YAxisPathProperty,
                                "App_Data\\Images\\" + e.NewValue + "Y.png");
                        }));

        /// <summary>
        /// No metadata is given, so the label defaults to null.
        /// </summary>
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

        /// <summary>
        /// Written by the GrowthReference callback through SetValue. That sets a local value, which
        /// replaces a one-way binding on this property and any value set directly. The next change
        /// of GrowthReference overwrites it again.
        /// </summary>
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
        /// Registered without metadata, so minor grid lines default to false.
        /// </summary>
        public static readonly DependencyProperty ShowMinorGridLinesProperty =
            DependencyProperty.Register(
                "ShowMinorGridLines",
                typeof(bool),
                typeof(IndicatorChartControl));

        /// <summary>
        /// A nullable double with no metadata, so the step defaults to null rather than NaN as the
        /// axis bounds do.
        /// </summary>
        public static readonly DependencyProperty YAxisStepValueProperty =
            DependencyProperty.Register(
                "YAxisStepValue",
                typeof(double?),
                typeof(IndicatorChartControl));
    }
}
