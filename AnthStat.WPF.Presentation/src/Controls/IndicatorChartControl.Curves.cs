/*
 * Draws growth reference curves onto the template's canvasMain Canvas for the PersonViewModel in
 * DataContext, and wraps the dependency properties that set the axis ranges, the axis paths and
 * the display options. Each Draw method picks a static double[,] table from YAxisPath and the
 * person's Sex. It maps the table's first column to x and chosen other columns to y using the axis
 * start and end values, and adds one Path per column plus optional TextBlock labels at the last
 * row it visits. OnPropertyChanged calls OnApplyTemplate again whenever the data context, the
 * rendered size or a listed chart property changes. The Draw methods need the template applied and
 * the canvas laid out, because they read GetTemplateChild and ActualWidth/ActualHeight.
 */
using AnthStat.WPF.Applications;
using System;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace AnthStat.WPF.Presentation.Controls
{
    public sealed partial class IndicatorChartControl : ItemsControl
    {
        /// <summary>
        /// Wrapper over ShowsInPercentilesProperty. No drawing code in this file reads it; a change
        /// to it only matters through the rebuild check in OnPropertyChanged.
        /// </summary>
        public bool ShowsInPercentiles
        {
            get { return (bool)GetValue(ShowsInPercentilesProperty); }
            set { SetValue(ShowsInPercentilesProperty, value); }
        }
        /// <summary>
        /// Lower bound of the y range. The Draw methods subtract it from each table value before
        /// scaling, so a value equal to it lands on the canvas bottom edge.
        /// </summary>
        public double YAxisStartValue
        {
            get { return (double)GetValue(YAxisStartValueProperty); }
            set { SetValue(YAxisStartValueProperty, value); }
        }

        /// <summary>
        /// Left bound of the x range. Converted table x values below it are skipped, and kept
        /// values are shifted by it so that it maps to pixel 0.
        /// </summary>
        public double XAxisStartValue
        {
            get { return (double)GetValue(XAxisStartValueProperty); }
            set { SetValue(XAxisStartValueProperty, value); }
        }


        /// <summary>
        /// Together with YAxisStartValue this sets yRatio, the pixels per y unit: start 10, end 30
        /// and a 400-pixel-high canvas give yRatio 20.
        /// </summary>
        public double YAxisEndValue
        {
            get { return (double)GetValue(YAxisEndValueProperty); }
            set { SetValue(YAxisEndValueProperty, value); }
        }

        /// <summary>
        /// Right bound of the x range. Converted x values above it are skipped, and end minus start
        /// sets xRatio.
        /// </summary>
        public double XAxisEndValue
        {
            get { return (double)GetValue(XAxisEndValueProperty); }
            set { SetValue(XAxisEndValueProperty, value); }
        }

        /// <summary>
        /// The getter calls ToString on the stored value, so an unset (null) value throws
        /// NullReferenceException instead of returning null. The other string wrappers below behave
        /// the same way.
        /// </summary>
        public string GrowthReference
        {
            get { return GetValue(GrowthReferenceProperty).ToString(); }
            set { SetValue(GrowthReferenceProperty, value); }
        }

        public string XAxisLabel
        {
            get { return GetValue(XAxisLabelProperty).ToString(); }
            set { SetValue(XAxisLabelProperty, value); }
        }

        public string YAxisLabel
        {
            get { return GetValue(YAxisLabelProperty).ToString(); }
            set { SetValue(YAxisLabelProperty, value); }
        }

        /// <summary>
        /// Chooses which reference table the Draw methods use. It is compared exactly and
        /// case-sensitively with names such as "Weight" or "BodyMassIndex", and any other value
        /// makes a Draw method return without drawing.
        /// </summary>
        public string YAxisPath
        {
            get { return GetValue(YAxisPathProperty).ToString(); }
            set { SetValue(YAxisPathProperty, value); }
        }

        /// <summary>
        /// No curve drawing code here reads it, but a change to it still calls OnApplyTemplate.
        /// </summary>
        public string XAxisPath
        {
            get { return GetValue(XAxisPathProperty).ToString(); }
            set { SetValue(XAxisPathProperty, value); }
        }

        /// <summary>
        /// Not in the OnPropertyChanged list, so setting it alone does not call OnApplyTemplate
        /// from this class.
        /// </summary>
        public bool ShowMinorGridLines
        {
            get { return (bool)GetValue(ShowMinorGridLinesProperty); }
            set { SetValue(ShowMinorGridLinesProperty, value); }
        }

        /// <summary>
        /// The curve drawing in this file does not use it; a change to it calls OnApplyTemplate.
        /// </summary>
        public double YAxisStepValue
        {
            get { return (double)GetValue(YAxisStepValueProperty); }
            set { SetValue(YAxisStepValueProperty, value); }
        }

        /// <summary>
        /// Rebuilds the control through OnApplyTemplate when the data context, the rendered size or
        /// a listed chart property changes. This way curves are recomputed against the new person,
        /// axes or canvas size.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // The base call runs first so that the base class handles the change before the
            // rebuild.
            base.OnPropertyChanged(e);

            // DataContext, ActualWidth and ActualHeight are matched with case-sensitive ==, the
            // rest with OrdinalIgnoreCase. A property name that is not in this chain never starts
            // a rebuild from here.
            if (e.Property.Name == "DataContext" || e.Property.Name == "ActualWidth" || e.Property.Name == "ActualHeight" 
                || e.Property.Name.Equals("GrowthReference", StringComparison.OrdinalIgnoreCase) 
                || e.Property.Name.Equals("XAxisStartValue", StringComparison.OrdinalIgnoreCase) 
                || e.Property.Name.Equals("XAxisEndValue", StringComparison.OrdinalIgnoreCase) 
                || e.Property.Name.Equals("YAxisStartValue", StringComparison.OrdinalIgnoreCase) 
                || e.Property.Name.Equals("YAxisEndValue", StringComparison.OrdinalIgnoreCase) 
                || e.Property.Name.Equals("YAxisPath", StringComparison.OrdinalIgnoreCase)
                || e.Property.Name.Equals("XAxisPath", StringComparison.OrdinalIgnoreCase)
                || e.Property.Name.Equals("YAxisStepValue", StringComparison.OrdinalIgnoreCase)
                || e.Property.Name.Equals("ShowsInPercentiles", StringComparison.OrdinalIgnoreCase))
                OnApplyTemplate();

        }

        // static line, e.g. line for mean value
        private void AddStaticLine(Canvas canvas, SolidColorBrush lineBrush, double X1 = double.NaN, double X2 = double.NaN, double Y1 = double.NaN, double Y2 = double.NaN)
        {
            // Coordinates the caller leaves out stay NaN. The Line's geometry is given in its own
            // coordinate space.
            var line = new Line {StrokeThickness = 1.0, Stroke = lineBrush, X1 = X1, Y2 = Y2, X2 = X2, Y1 = Y1};
            // The left offset is fixed at 0, so X1 and X2 alone set where the line sits
            // horizontally.
            Canvas.SetLeft(line, 0);
            // Bottom is the smaller of the two Y values, so a line from Y 40 to Y 40 sits 40
            // pixels above the canvas bottom. If either Y is NaN, Math.Min returns NaN and Canvas
            // treats the bottom offset as unset.
            Canvas.SetBottom(line, Math.Min(line.Y1, line.Y2));
            canvas.Children.Add(line);
        }


        /// <summary>
        ///  CDC charts
        /// </summary>
        private void DrawCDCPercentileCurves()
        {
            // DataContext has to be a PersonViewModel; a null or any other object makes the whole
            // method do nothing.
            PersonViewModel personViewModel = DataContext as PersonViewModel;

            // canvasMain comes from the applied template, so this is null until a template
            // containing that name has been applied.
            var canvasMain = GetTemplateChild("canvasMain") as Canvas;

            // The non-short-circuit & evaluates both checks; neither has side effects.
            if ((personViewModel != null) & (canvasMain != null))
            {

                // ActualWidth and ActualHeight are 0 before the first layout pass. That makes both
                // ratios 0 and collapses every point onto the origin.
                double width = canvasMain.ActualWidth;
                double height = canvasMain.ActualHeight;
                // Pixels per x unit: a 600-pixel canvas and an axis from 2 to 20 give 600 / 18,
                // about 33.3. Equal start and end values divide by zero and give infinity.
                double xRatio = width / ((double)GetValue(XAxisEndValueProperty) - (double)GetValue(XAxisStartValueProperty));
                // Pixels per y unit, found the same way from the y bounds and the canvas height.
                double yRatio = height / ((double)GetValue(YAxisEndValueProperty) - (double)GetValue(YAxisStartValueProperty));

                double[,] referenceData;
                // Preset to the male BMI table. It stays selected whenever Sex is neither "F" nor
                // "M", whichever YAxisPath branch is taken below.
                referenceData = IndicatorChartControl.MaleCDCBMIData;

                // Only BodyMassIndex, Weight and HeadCircumference have CDC tables here. Any other
                // YAxisPath returns before anything is drawn.
                if (YAxisPath.Equals("BodyMassIndex"))
                {

                    // Sex is compared exactly with "F" and "M"; lowercase or any other code keeps
                    // the preset table.
                    if (personViewModel.Sex == "F")
                    { referenceData = IndicatorChartControl.FemaleCDCBMIData; }
                    else if (personViewModel.Sex == "M")
                    { referenceData = IndicatorChartControl.MaleCDCBMIData; }
                }
                else if (YAxisPath.Equals("Weight"))
                {
                    if (personViewModel.Sex == "F")
                    { referenceData = IndicatorChartControl.FemaleCDCWAData; }
                    else if (personViewModel.Sex == "M")
                    { referenceData = IndicatorChartControl.MaleCDCWAData; }
                }
                else if (YAxisPath.Equals("HeadCircumference"))
                {
                    if (personViewModel.Sex == "F")
                    { referenceData = IndicatorChartControl.FemaleCDCHCData; }
                    else if (personViewModel.Sex == "M")
                    { referenceData = IndicatorChartControl.MaleCDCHCData; }
                }
                else
                { return; }


                    // Columns 2 through 9 are drawn, one Path each, and the switch below names
                    // them 5th through 95th.
                    for (int j = 2; j < 10; j++)
                    {
                        // Each column gets its own PathFigure holding one PolyBezierSegment. WPF
                        // reads a PolyBezierSegment's points in groups of three (two control
                        // points, then an end point), so not every row lies on the drawn curve.
                        var segment = new PathFigure();
                        var bezierSegment = new PolyBezierSegment();
                        // start records that no row has been accepted yet. The first row inside
                        // the x range, not necessarily row 0, therefore becomes the figure's
                        // StartPoint.
                        bool start = true;

                        // The bound stops one short of the row count, so the table's final row is
                        // never read and row count minus 2 is the last index visited.
                        for (int i = 0; i < referenceData.Length / referenceData.GetLength(1) - 1; i++)
                        {
                            // The first column divided by 12 gives the x value; a stored 120
                            // becomes 10.
                            double x = referenceData[i, 0] / 12;
                            // Rows whose converted x falls outside the inclusive axis range add no
                            // point and no label.
                            if (x >= (double)GetValue(XAxisStartValueProperty) & x <= (double)GetValue(XAxisEndValueProperty))
                            {
                                // Shift, then scale: with start 2, xRatio about 33.3 and x 10, the
                                // pixel x is 8 × 33.3, about 267.
                                x = x - XAxisStartValue;
                                // y is measured up from YAxisStartValue. The pixel y is height
                                // minus y × yRatio because canvas y grows downward: with height
                                // 400, start 10, yRatio 20 and a value of 15, the point lands at
                                // 400 − 100 = 300.
                                double y = referenceData[i, j] - YAxisStartValue;
                                if (i == 0 || start)
                                {
                                    // StartPoint uses the same pixel mapping as the Bezier points.
                                    segment.StartPoint = new Point(x * xRatio, height - (y * yRatio));
                                    start = false;
                                }
                                // The start point is also added as the first Bezier point, so the
                                // first group of three begins with it.
                                bezierSegment.Points.Add(new Point(x * xRatio, height - (y * yRatio)));

                                // A label is placed only at the last row the loop visits, and only
                                // if that row is inside the x range. A curve cut off before the
                                // table's end therefore gets no label.
                                if (i == (referenceData.Length / referenceData.GetLength(1) - 2))
                                {
                                    TextBlock text = new TextBlock();
                                    text.FontSize = 12;

                                    // The column index picks the label text; each of the eight
                                    // drawn columns has a case.
                                    switch (j)
                                    {
                                        case 2:
                                            text.Text = "5th";
                                            break;
                                        case 3:
                                            text.Text = "10th";
                                            break;
                                        case 4:
                                            text.Text = "25th";
                                            break;
                                        case 5:
                                            text.Text = "50th";
                                            break;
                                        case 6:
                                            text.Text = "75th";
                                            break;
                                        case 7:
                                            text.Text = "85th";
                                            break;
                                        case 8:
                                            text.Text = "90th";
                                            break;
                                        case 9:
                                            text.Text = "95th";
                                            break;
                                    }

                                    Canvas.SetLeft(text, x * xRatio);
                                    // Top is 5 pixels above the curve point, so the text sits by
                                    // the end of its line.
                                    Canvas.SetTop(text, (height - y * yRatio - 5));
                                    canvasMain.Children.Add(text);
                                }
                            }
                        }
                        // The figure is wrapped in a collection and then a PathGeometry, because
                        // Path.Data takes a Geometry.
                        segment.Segments = new PathSegmentCollection();
                        segment.Segments.Add(bezierSegment);

                        var segmentList = new PathFigureCollection();
                        segmentList.Add(segment);
                        var pathGeometry = new PathGeometry(segmentList);
                        var path = new System.Windows.Shapes.Path();
                        path.Data = pathGeometry;
                        path.Stroke = Brushes.Black;
                        // Columns 2, 5, 7 and 9 get a 2-pixel stroke and the rest 1 pixel; every
                        // curve is black.
                        if (j == 5)
                        {
                            path.StrokeThickness = 2;
                        }
                        else if (j == 2 | j == 7 | j == 9)
                        {
                            path.StrokeThickness = 2;
                        }
                        else
                        {
                            path.StrokeThickness = 1;
                        }
                        // Sizing the Path to the canvas and placing it at 0,0 makes its geometry
                        // coordinates equal to canvas pixels.
                        path.Width = canvasMain.ActualWidth;
                        path.Height = canvasMain.ActualHeight;
                        Canvas.SetLeft(path, 0);
                        Canvas.SetTop(path, 0);
                        // Each call only appends children to canvasMain; this method removes none.
                        canvasMain.Children.Add(path);

                }
            }
        }


        /// <summary>
        /// Draws curves from the WHO2006 percentile tables. The steps follow
        /// DrawCDCPercentileCurves, but the table set, x conversion, drawn columns, colours and
        /// label condition differ.
        /// </summary>
        private void DrawWHO2006PercentileCurves()
        {
            PersonViewModel personViewModel = DataContext as PersonViewModel;

            var canvasMain = GetTemplateChild("canvasMain") as Canvas;



            // The same guards as the CDC method apply: without a PersonViewModel context and the
            // canvasMain part, nothing is drawn.
            if ((personViewModel != null) & (canvasMain != null))
            {

                double width = canvasMain.ActualWidth;
                double height = canvasMain.ActualHeight;
                // Same pixels-per-unit scaling as in DrawCDCPercentileCurves.
                double xRatio = width / ((double)GetValue(XAxisEndValueProperty) - (double)GetValue(XAxisStartValueProperty));
                double yRatio = height / ((double)GetValue(YAxisEndValueProperty) - (double)GetValue(YAxisStartValueProperty));

                double[,] referenceData;
                // The male BMI table is the fallback whenever Sex is neither "F" nor "M", for
                // every recognised YAxisPath.
                referenceData = IndicatorChartControl.MaleWHO2006BMIData;

                // Five measures have tables here: BodyMassIndex, Height, Weight, HeadCircumference
                // and MidUpperArmCircumference. Anything else returns without drawing.
                if (YAxisPath.Equals("BodyMassIndex"))
                {

                    if (personViewModel.Sex == "F")
                    { referenceData = IndicatorChartControl.FemaleWHO2006BMIData; }
                    else if (personViewModel.Sex == "M")
                    { referenceData = IndicatorChartControl.MaleWHO2006BMIData; }
                }
                else if (YAxisPath.Equals("Height"))
                {
                    if (personViewModel.Sex == "F")
                    { referenceData = IndicatorChartControl.FemaleWHO2006HAData; }
                    else if (personViewModel.Sex == "M")
                    { referenceData = IndicatorChartControl.MaleWHO2006HAData; }
                }
                else if (YAxisPath.Equals("Weight"))
                {
                    if (personViewModel.Sex == "F")
                    { referenceData = IndicatorChartControl.FemaleWHO2006WAData; }
                    else if (personViewModel.Sex == "M")
                    { referenceData = IndicatorChartControl.MaleWHO2006WAData; }
                }
                else if (YAxisPath.Equals("HeadCircumference"))
                {
                    if (personViewModel.Sex == "F")
                    { referenceData = IndicatorChartControl.FemaleWHO2006HCData; }
                    else if (personViewModel.Sex == "M")
                    { referenceData = IndicatorChartControl.MaleWHO2006HCData; }
                }
                else if (YAxisPath.Equals("MidUpperArmCircumference"))
                {
                    if (personViewModel.Sex == "F")
                    { referenceData = IndicatorChartControl.FemaleWHO2006ACData; }
                    else if (personViewModel.Sex == "M")
                    { referenceData = IndicatorChartControl.MaleWHO2006ACData; }
                }
                else
                { return; }


                    // Of columns 3 to 13, the filter below keeps 3, 6, 8, 10 and 13, so five
                    // curves are drawn.
                    for (int j = 3; j < 14; j++)
                    {
                        if (j != 4 && j != 5 && j != 7 && j != 9 && j != 11 && j != 12)
                        {

                            var segment = new PathFigure();
                            var bezierSegment = new PolyBezierSegment();
                            // start plays the same role as in the CDC method: the first in-range
                            // row becomes StartPoint.
                            bool start = true;

                            for (int i = 0; i < referenceData.Length / referenceData.GetLength(1) - 1; i++)
                            {
                                // The first column is multiplied by 0.00273785 to reach the x
                                // scale; a stored 730 becomes about 1.999.
                                double x = referenceData[i, 0] * 0.00273785;
                                if (x >= (double)GetValue(XAxisStartValueProperty) & x <= (double)GetValue(XAxisEndValueProperty))
                                {
                                    x = x - XAxisStartValue;
                                    double y = referenceData[i, j] - YAxisStartValue;
                                    if (i == 0 || start)
                                    {
                                        // The first accepted row sets StartPoint and is also added
                                        // as a Bezier point below.
                                        segment.StartPoint = new Point(x * xRatio, height - (y * yRatio));
                                        start = false;
                                    }
                                    bezierSegment.Points.Add(new Point(x * xRatio, height - (y * yRatio)));

                                    // Labels appear only for HeadCircumference and
                                    // MidUpperArmCircumference; curves for the other three
                                    // measures are drawn without labels.
                                    if (YAxisPath.Equals("HeadCircumference") || (YAxisPath.Equals("MidUpperArmCircumference")))
                                    {
                                        if (i == (referenceData.Length / referenceData.GetLength(1) - 2))
                                        {
                                            TextBlock text = new TextBlock();
                                            text.FontSize = 12;

                                            // For the five kept columns the switch gives 3rd,
                                            // 15th, 50th, 85th and 97th.
                                            switch (j)
                                            {
                                                case 2:
                                                    text.Text = "1st";
                                                    break;
                                                case 3:
                                                    text.Text = "3rd";
                                                    break;
                                                case 6:
                                                    text.Text = "15th";
                                                    break;
                                                case 8:
                                                    text.Text = "50th";
                                                    break;
                                                case 10:
                                                    text.Text = "85th";
                                                    break;
                                                case 13:
                                                    text.Text = "97th";
                                                    break;
                                                case 14:
                                                    text.Text = "99th";
                                                    break;
                                            }

                                            // The label starts 5 pixels right of the last point
                                            // and 4 pixels above it.
                                            Canvas.SetLeft(text, x * xRatio + 5);
                                            Canvas.SetTop(text, (height - y * yRatio - 4));
                                            canvasMain.Children.Add(text);
                                        }
                                    }
                                }
                            }
                            segment.Segments = new PathSegmentCollection();
                            segment.Segments.Add(bezierSegment);

                            var segmentList = new PathFigureCollection();
                            segmentList.Add(segment);
                            var pathGeometry = new PathGeometry(segmentList);
                            var path = new System.Windows.Shapes.Path();
                            path.Data = pathGeometry;

                            // Column 8, labelled 50th, is drawn 2 pixels thick in ForestGreen;
                            // every other column is 1.5 pixels.
                            if (j == 8)
                            {
                                path.StrokeThickness = 2;
                                path.Stroke = Brushes.ForestGreen;
                            }
                            else
                            {
                                path.StrokeThickness = 1.5;
                                path.Stroke = Brushes.Black;

                                // Columns 3 and 13 (3rd and 97th) become Tomato and 6 and 10 (15th
                                // and 85th) Gold. No column meets both tests, so the order of the
                                // two ifs does not change the result.
                                if (j == 3 || j == 13)
                                {
                                    path.Stroke = Brushes.Tomato;
                                }

                                if (j == 6 || j == 10)
                                {
                                    path.Stroke = Brushes.Gold;
                                }

                            }

                            // The Path covers the whole canvas from 0,0, so its point coordinates
                            // are canvas pixels.
                            path.Width = canvasMain.ActualWidth;
                            path.Height = canvasMain.ActualHeight;
                            Canvas.SetLeft(path, 0);
                            Canvas.SetTop(path, 0);
                            canvasMain.Children.Add(path);
                        }
                }
            }
        }

        /// <summary>
        /// Draws curves from the WHO2007 tables for BodyMassIndex, Height or Weight. It divides x
        /// by 12 as the CDC method does and uses the WHO2006 method's column filter and colours.
        /// </summary>
        private void DrawWHO2007PercentileCurves()
        {
            PersonViewModel personViewModel = DataContext as PersonViewModel;
            var canvasMain = GetTemplateChild("canvasMain") as Canvas;

            // Nothing is drawn unless DataContext is a PersonViewModel and canvasMain exists.
            if ((personViewModel != null) & (canvasMain != null))
            {

                double width = canvasMain.ActualWidth;
                double height = canvasMain.ActualHeight;
                double xRatio = width / ((double)GetValue(XAxisEndValueProperty) - (double)GetValue(XAxisStartValueProperty));
                double yRatio = height / ((double)GetValue(YAxisEndValueProperty) - (double)GetValue(YAxisStartValueProperty));

                double[,] referenceData;
                // The male BMI table stays selected whenever Sex is neither "F" nor "M".
                referenceData = IndicatorChartControl.MaleWHO2007BMIData;

                // HeadCircumference and MidUpperArmCircumference have no WHO2007 tables here, so
                // those paths return early.
                if (YAxisPath.Equals("BodyMassIndex"))
                {

                    if (personViewModel.Sex == "F")
                    { referenceData = IndicatorChartControl.FemaleWHO2007BMIData; }
                    else if (personViewModel.Sex == "M")
                    { referenceData = IndicatorChartControl.MaleWHO2007BMIData; }
                }
                else if (YAxisPath.Equals("Height"))
                {
                    if (personViewModel.Sex == "F")
                    { referenceData = IndicatorChartControl.FemaleWHO2007HAData; }
                    else if (personViewModel.Sex == "M")
                    { referenceData = IndicatorChartControl.MaleWHO2007HAData; }
                }
                else if (YAxisPath.Equals("Weight"))
                {
                    if (personViewModel.Sex == "F")
                    { referenceData = IndicatorChartControl.FemaleWHO2007WAData; }
                    else if (personViewModel.Sex == "M")
                    { referenceData = IndicatorChartControl.MaleWHO2007WAData; }
                }
                else
                { return; }

                // The kept columns match the WHO2006 percentile method: 3, 6, 8, 10 and 13.
                for (int j = 3; j < 14; j++)
                {
                    if (j != 4 && j != 5 && j != 7 && j != 9 && j != 11 && j != 12)
                    {

                        var segment = new PathFigure();
                        var bezierSegment = new PolyBezierSegment();
                        bool start = true;

                        // Row count is Length divided by the column count.
                        for (int i = 0; i < referenceData.Length / referenceData.GetLength(1) - 1; i++)
                        {
                            // Divides the first column by 12, as in DrawCDCPercentileCurves; a
                            // stored 60 becomes 5.
                            double x = referenceData[i, 0] / 12;
                            if (x >= (double)GetValue(XAxisStartValueProperty) & x <= (double)GetValue(XAxisEndValueProperty))
                            {
                                x = x - XAxisStartValue;
                                double y = referenceData[i, j] - YAxisStartValue;
                                if (i == 0 || start)
                                {
                                    segment.StartPoint = new Point(x * xRatio, height - (y * yRatio));
                                    start = false;
                                }
                                bezierSegment.Points.Add(new Point(x * xRatio, height - (y * yRatio)));

                                // Unlike the WHO2006 methods, every measure here is labelled at
                                // the last visited row, provided that row is inside the x range.
                                if (i == (referenceData.Length / referenceData.GetLength(1) - 2))
                                {
                                    TextBlock text = new TextBlock();
                                    text.FontSize = 12;

                                    // Only cases 3, 6, 8, 10 and 13 match a drawn column, giving
                                    // 3rd, 15th, 50th, 85th and 97th.
                                    switch (j)
                                    {
                                        case 1:
                                            text.Text = "0.1st";
                                            break;
                                        case 2:
                                            text.Text = "1st";
                                            break;
                                        case 3:
                                            text.Text = "3rd";
                                            break;
                                        case 4:
                                            text.Text = "5th";
                                            break;
                                        case 5:
                                            text.Text = "10th";
                                            break;
                                        case 6:
                                            text.Text = "15th";
                                            break;
                                        case 7:
                                            text.Text = "25th";
                                            break;
                                        case 8:
                                            text.Text = "50th";
                                            break;
                                        case 9:
                                            text.Text = "75th";
                                            break;
                                        case 10:
                                            text.Text = "85th";
                                            break;
                                        case 11:
                                            text.Text = "90th";
                                            break;
                                        case 12:
                                            text.Text = "95th";
                                            break;
                                        case 13:
                                            text.Text = "97th";
                                            break;
                                        case 14:
                                            text.Text = "99th";
                                            break;
                                        case 15:
                                            text.Text = "99.9th";
                                            break;
                                    }

                                    // The label sits at the end point's x, without the 5-pixel
                                    // right shift used by the WHO2006 methods, and 5 pixels above
                                    // the point.
                                    Canvas.SetLeft(text, x * xRatio);
                                    Canvas.SetTop(text, (height - y * yRatio - 5));
                                    canvasMain.Children.Add(text);
                                }
                            }
                        }
                        segment.Segments = new PathSegmentCollection();
                        segment.Segments.Add(bezierSegment);

                        var segmentList = new PathFigureCollection();
                        segmentList.Add(segment);
                        var pathGeometry = new PathGeometry(segmentList);
                        var path = new System.Windows.Shapes.Path();
                        path.Data = pathGeometry;

                        // Colours match the WHO2006 percentile method: 8 is ForestGreen at 2
                        // pixels; the rest are 1.5 pixels, black except Gold for 6 and 10 and
                        // Tomato for 3 and 13.
                        if (j == 8)
                        {
                            path.StrokeThickness = 2;
                            path.Stroke = Brushes.ForestGreen;
                        }
                        else
                        {
                            path.StrokeThickness = 1.5;
                            path.Stroke = Brushes.Black;

                            if (j == 6 || j == 10)
                            {
                                path.Stroke = Brushes.Gold;
                            }

                            if (j == 3 || j == 13)
                            {
                                path.Stroke = Brushes.Tomato;
                            }

                        }

                        // Path sized to the canvas and anchored at 0,0 so its geometry uses canvas
                        // pixels.
                        path.Width = canvasMain.ActualWidth;
                        path.Height = canvasMain.ActualHeight;

                        Canvas.SetLeft(path, 0);
                        Canvas.SetTop(path, 0);
                        canvasMain.Children.Add(path);
                    }
                }
            }
        }
        /// <summary>
        /// Draws curves from the _SD tables for the same five measures DrawWHO2006PercentileCurves
        /// accepts, using its x multiplier and its label condition.
        /// </summary>
        private void DrawWHO2006SDCurves()
        {
            PersonViewModel personViewModel = DataContext as PersonViewModel;
            var canvasMain = GetTemplateChild("canvasMain") as Canvas;


            // Skipped entirely without a PersonViewModel context or the canvasMain part.
            if ((personViewModel != null) & (canvasMain != null))
            {

                double width = canvasMain.ActualWidth;
                double height = canvasMain.ActualHeight;
                double xRatio = width / ((double)GetValue(XAxisEndValueProperty) - (double)GetValue(XAxisStartValueProperty));
                double yRatio = height / ((double)GetValue(YAxisEndValueProperty) - (double)GetValue(YAxisStartValueProperty));

                double[,] referenceData;
                // The male BMI _SD table is the fallback whenever Sex is neither "F" nor "M".
                referenceData = IndicatorChartControl.MaleWHO2006BMIData_SD;

                if (YAxisPath.Equals("BodyMassIndex"))
                {

                    if (personViewModel.Sex == "F")
                    { referenceData = IndicatorChartControl.FemaleWHO2006BMIData_SD; }
                    else if (personViewModel.Sex == "M")
                    { referenceData = IndicatorChartControl.MaleWHO2006BMIData_SD; }
                }
                else if (YAxisPath.Equals("Height"))
                {
                    if (personViewModel.Sex == "F")
                    { referenceData = IndicatorChartControl.FemaleWHO2006HAData_SD; }
                    else if (personViewModel.Sex == "M")
                    { referenceData = IndicatorChartControl.MaleWHO2006HAData_SD; }
                }
                else if (YAxisPath.Equals("Weight"))
                {
                    if (personViewModel.Sex == "F")
                    { referenceData = IndicatorChartControl.FemaleWHO2006WAData_SD; }
                    else if (personViewModel.Sex == "M")
                    { referenceData = IndicatorChartControl.MaleWHO2006WAData_SD; }
                }
                else if (YAxisPath.Equals("HeadCircumference"))
                {
                    if (personViewModel.Sex == "F")
                    { referenceData = IndicatorChartControl.FemaleWHO2006HCData_SD; }
                    else if (personViewModel.Sex == "M")
                    { referenceData = IndicatorChartControl.MaleWHO2006HCData_SD; }
                }
                else if (YAxisPath.Equals("MidUpperArmCircumference"))
                {
                    if (personViewModel.Sex == "F")
                    { referenceData = IndicatorChartControl.FemaleWHO2006ACData_SD; }
                    else if (personViewModel.Sex == "M")
                    { referenceData = IndicatorChartControl.MaleWHO2006ACData_SD; }
                }
                else
                { return; }

                // Columns 3 to 7 are all drawn, five curves with no filter, and the switch labels
                // them −2 through 2.
                for (int j = 3; j < 8; j++)
                {

                        var segment = new PathFigure();
                        var bezierSegment = new PolyBezierSegment();
                        bool start = true;

                        // Row count is Length divided by the column count.
                        for (int i = 0; i < referenceData.Length / referenceData.GetLength(1) - 1; i++)
                        {
                            // Same multiplier as DrawWHO2006PercentileCurves; a stored 365 becomes
                            // about 0.999.
                            double x = referenceData[i, 0] * 0.00273785;
                            if (x >= (double)GetValue(XAxisStartValueProperty) & x <= (double)GetValue(XAxisEndValueProperty))
                            {
                                x = x - XAxisStartValue;
                                // y is measured from YAxisStartValue and flipped against height
                                // when mapped to pixels.
                                double y = referenceData[i, j] - YAxisStartValue;
                                if (i == 0 || start)
                                {
                                    segment.StartPoint = new Point(x * xRatio, height - (y * yRatio));
                                    start = false;
                                }
                                bezierSegment.Points.Add(new Point(x * xRatio, height - (y * yRatio)));

                                // Labels only for HeadCircumference and MidUpperArmCircumference,
                                // as in the WHO2006 percentile method.
                                if (YAxisPath.Equals("HeadCircumference") || (YAxisPath.Equals("MidUpperArmCircumference")))
                                {
                                    if (i == (referenceData.Length / referenceData.GetLength(1) - 2))
                                    {
                                        TextBlock text = new TextBlock();
                                        text.FontSize = 12;

                                        switch (j)
                                        {
                                            case 1:
                                                text.Text = "-4";
                                                break;
                                            case 2:
                                                text.Text = "-3";
                                                break;
                                            case 3:
                                                text.Text = "-2";
                                                break;
                                            case 4:
                                                text.Text = "-1";
                                                break;
                                            case 5:
                                                text.Text = "0";
                                                break;
                                            case 6:
                                                text.Text = "1";
                                                break;
                                            case 7:
                                                text.Text = "2";
                                                break;
                                            case 8:
                                                text.Text = "3";
                                                break;
                                            case 9:
                                                text.Text = "4";
                                                break;
                                        }

                                        // The label starts 5 pixels right of and 4 pixels above
                                        // the last visited point.
                                        Canvas.SetLeft(text, x * xRatio + 5);
                                        Canvas.SetTop(text, (height - y * yRatio - 4));
                                        canvasMain.Children.Add(text);
                                    }
                                }
                            }
                        }
                        segment.Segments = new PathSegmentCollection();
                        segment.Segments.Add(bezierSegment);

                        var segmentList = new PathFigureCollection();
                        segmentList.Add(segment);
                        var pathGeometry = new PathGeometry(segmentList);
                        var path = new System.Windows.Shapes.Path();
                        path.Data = pathGeometry;

                        // Column 5, labelled 0, is the 2-pixel ForestGreen line. Columns 4 and 6
                        // are Gold and 3 and 7 Tomato, each 1.5 pixels.
                        if (j == 5)
                        {
                            path.StrokeThickness = 2;
                            path.Stroke = Brushes.ForestGreen;
                        }
                        else
                        {
                            path.StrokeThickness = 1.5;
                            path.Stroke = Brushes.Black;

                            if (j == 4 || j == 6)
                            {
                                path.Stroke = Brushes.Gold;
                            }

                            if (j == 3 || j == 7)
                            {
                                path.Stroke = Brushes.Tomato;
                            }

                        }

                        // Sized to the canvas at 0,0 so the computed points are canvas pixels;
                        // each call only appends this Path.
                        path.Width = canvasMain.ActualWidth;
                        path.Height = canvasMain.ActualHeight;
                        Canvas.SetLeft(path, 0);
                        Canvas.SetTop(path, 0);
                        canvasMain.Children.Add(path);

                }
            }
        }
    }
}
