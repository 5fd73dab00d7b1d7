/*
 * Draws a growth chart onto the template's canvases. OnApplyTemplate clears canvasMain,
 * canvasXAxis and canvasYAxis, lays down gridlines and tick labels, then calls the curve drawers
 * for the selected growth reference. DrawWHO2007SDCurves is one of those drawers: it picks a WHO
 * 2007 table by YAxisPath and the person's Sex, then adds one Path per standard deviation column,
 * with a label at its end. The grid and this drawer share one mapping from data to pixels:
 * subtract the axis start value, multiply by canvas size over axis span, and flip y against the
 * canvas height. Because the canvases are cleared first, applying the template again redraws the
 * chart instead of stacking a second copy.
 */
using AnthStat.WPF.Applications;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace AnthStat.WPF.Presentation.Controls
{
    public sealed partial class IndicatorChartControl : ItemsControl
    {
        /// <summary>
        /// Needs both a PersonViewModel as DataContext and a canvasMain template part; without
        /// either it draws nothing.
        /// </summary>
        private void DrawWHO2007SDCurves()
        {
            PersonViewModel personvm = this.DataContext as PersonViewModel;
            Canvas canvas = this.GetTemplateChild("canvasMain") as Canvas;

            if (personvm != null && canvas != null)
            {
                double canvasWidth = canvas.ActualWidth;
                double canvasHeight = canvas.ActualHeight;

                // These are pixels per axis unit. With a 700-pixel-wide canvas and an x axis from
                // 5 to 19, xRatio is 700 / 14 = 50.
                double xRatio = canvasWidth / ((double)this.GetValue(XAxisEndValueProperty) - (double)this.GetValue(XAxisStartValueProperty));
                double yRatio = canvasHeight / ((double)this.GetValue(YAxisEndValueProperty) - (double)this.GetValue(YAxisStartValueProperty));

                // Starts from the male BMI table, and the switch below replaces it for the chosen
                // indicator and sex. Any other YAxisPath ends the method without drawing.
                double[,] WHOSD = MaleWHO2007BMIData_SD;

                switch (YAxisPath)
                {
                    case "BodyMassIndex":
                        if (personvm.Sex == "F")
                        {
                            WHOSD = FemaleWHO2007BMIData_SD;
                        }
                        else if (personvm.Sex == "M")
                        {
                            WHOSD = MaleWHO2007BMIData_SD;
                        }
                        break;
                    case "Height":
                        if (personvm.Sex == "F")
                        {
                            WHOSD = FemaleWHO2007HAData_SD;
                        }
                        else if (personvm.Sex == "M")
                        {
                            WHOSD = MaleWHO2007HAData_SD;
                        }
                        break;
                    case "Weight":
                        if (personvm.Sex == "F")
                        {
                            WHOSD = FemaleWHO2007WAData_SD;
                        }
                        else if (personvm.Sex == "M")
                        {
                            WHOSD = MaleWHO2007WAData_SD;
                        }
                        break;
                    default:
                        return;
                }
                // Columns 3 through 7 are the curves drawn, labelled -2 to 2 by the switch below;
                // column 5 is the 0 line.
                for (int k = 3; k < 8; k++)
                {
                    PathFigure pf = new PathFigure();
                    PolyBezierSegment pbs = new PolyBezierSegment();
                    bool isStartPointSet = true;

                    // Row count is Length divided by the column count. The last row is never read.
                    // With 100 rows, i runs from 0 to 98 and the label goes on row 98.
                    for (int i = 0; i < (WHOSD.Length / WHOSD.GetLength(1)) - 1; i++)
                    {
                        // Column 0 divided by 12 is the x value, so a row holding 126 lands at x =
                        // 10.5.
                        double x = WHOSD[i, 0] / 12;

                        // Rows outside the x axis range are skipped, so a curve starts at the
                        // first row that falls inside it.
                        if (x >= (double)this.GetValue(XAxisStartValueProperty) && x <= (double)this.GetValue(XAxisEndValueProperty))
                        {
                            // Shifts x to the axis origin. With XAxisStartValue 5, x = 10.5
                            // becomes 5.5, which at 50 pixels per unit is 275 pixels from the left
                            // edge.
                            x -= XAxisStartValue;
                            double y = WHOSD[i, k] - YAxisStartValue;

                            if (i == 0 || isStartPointSet)
                            {
                                // Canvas y grows downward, so the value is flipped against
                                // canvasHeight: with height 400, yRatio 20 and y = 3, the point
                                // sits at 400 - 60 = 340. The first in-range row becomes the
                                // figure's start point and is also added to the segment.
                                pf.StartPoint = new Point(x * xRatio, canvasHeight - y * yRatio);
                                isStartPointSet = false;
                            }
                            pbs.Points.Add(new Point(x * xRatio, canvasHeight - y * yRatio));

                            // Only the last row read gets a label, and only if it fell inside the
                            // x range, so a curve cut off by XAxisEndValue has no label.
                            if (i == (WHOSD.Length / WHOSD.GetLength(1)) - 2)
                            {
                                TextBlock textLineName = new TextBlock() { FontSize = 12 };

                                switch (k)
                                {
                                    case 1:
                                        textLineName.Text = "-4";
                                        break;
                                    case 2:
                                        textLineName.Text = "-3";
                                        break;
                                    case 3:
                                        textLineName.Text = "-2";
                                        break;
                                    case 4:
                                        textLineName.Text = "-1";
                                        break;
                                    case 5:
                                        textLineName.Text = "0";
                                        break;
                                    case 6:
                                        textLineName.Text = "1";
                                        break;
                                    case 7:
                                        textLineName.Text = "2";
                                        break;
                                    case 8:
                                        textLineName.Text = "3";
                                        break;
                                    case 9:
                                        textLineName.Text = "4";
                                        break;
                                }

                                Canvas.SetLeft(textLineName, x * xRatio);
                                // Raised 5 pixels so the label sits roughly centred on the curve's
                                // end.
                                Canvas.SetTop(textLineName, canvasHeight - y * yRatio - 5);
                                canvas.Children.Add(textLineName);
                            }
                        }
                    }

                    // Each curve becomes its own Path: one figure holding the collected points as
                    // a single PolyBezierSegment.
                    pf.Segments = new PathSegmentCollection()
                    {
                        pbs
                    };

                    PathFigureCollection pathFigures = new PathFigureCollection();
                    pathFigures.Add(pf);

                    PathGeometry pg = new PathGeometry(pathFigures);

                    Path percentileCurve = new Path();
                    percentileCurve.Data = pg;
                    // The 0 line is green and thicker; -1 and 1 are gold; -2 and 2 are tomato.
                    if (k == 5)
                    {
                        percentileCurve.StrokeThickness = 2;
                        percentileCurve.Stroke = Brushes.ForestGreen;
                    }
                    else
                    {
                        percentileCurve.StrokeThickness = 1.5;
                        percentileCurve.Stroke = Brushes.Black;

                        if (k == 4 || k == 6)
                        {
                            percentileCurve.Stroke = Brushes.Gold;
                        }

                        if (k == 3 || k == 7)
                        {
                            percentileCurve.Stroke = Brushes.Tomato;
                        }
                    }

                    // Sized to the canvas and pinned at its top-left corner, so the pixel
                    // coordinates computed above line up with the grid.
                    percentileCurve.Width = canvas.ActualWidth;
                    percentileCurve.Height = canvas.ActualHeight;

                    Canvas.SetLeft(percentileCurve, 0d);
                    Canvas.SetTop(percentileCurve, 0d);
                    canvas.Children.Add(percentileCurve);
                }
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Drawing needs all three template canvases. If the template lacks any of them, the
            // method does nothing beyond the base call.
            Canvas canvasMain = this.GetTemplateChild("canvasMain") as Canvas;
            Canvas canvasXAxis = this.GetTemplateChild("canvasXAxis") as Canvas;
            Canvas canvasYAxis = this.GetTemplateChild("canvasYAxis") as Canvas;

            if (canvasMain != null && canvasXAxis != null && canvasYAxis != null)
            {
                double canvasWidth = canvasMain.ActualWidth;
                double canvasHeight = canvasMain.ActualHeight;

                double xRatio = canvasWidth / ((double)this.GetValue(XAxisEndValueProperty) - (double)this.GetValue(XAxisStartValueProperty));
                double yRatio = canvasHeight / ((double)this.GetValue(YAxisEndValueProperty) - (double)this.GetValue(YAxisStartValueProperty));

                // Clearing first keeps repeated template application from piling up old lines,
                // labels and curves.
                canvasMain.Children.Clear();
                canvasXAxis.Children.Clear();
                canvasYAxis.Children.Clear();

                // One frozen brush is shared by every minor gridline.
                Color gridlineColor = Color.FromRgb(238, 238, 238);
                SolidColorBrush brushMinorGridlines = new SolidColorBrush(gridlineColor);
                brushMinorGridlines.Freeze();

                if (ShowMinorGridLines)
                {
                    // Each y step except the last is split into fifths. With YAxisStartValue 10,
                    // step 5 and i = 10, j = 0.2, 0.4, 0.6 and 0.8 give offsets of 1, 2, 3 and 4
                    // axis units.
                    for (int i = (int)YAxisStartValue; i <= YAxisEndValue; i += (int)YAxisStepValue)
                    {
                        if (i != YAxisEndValue)
                        {
                            for (double j = 0.2; j < 1; j += 0.2)
                            {
                                double val_j = (i + j * YAxisStepValue) - YAxisStartValue;

                                AddStaticLine(canvasMain, brushMinorGridlines, 0, canvasMain.ActualWidth, val_j * yRatio, val_j * yRatio);
                            }
                        }
                    }

                    // The x axis always steps by one whole unit, starting from its rounded start
                    // value, and each unit is split into fifths the same way.
                    for (int i = (int)Math.Round(XAxisStartValue); i <= XAxisEndValue; i++)
                    {
                        if (i != XAxisEndValue)
                        {
                            for (double j = 0.2; j < 1; j += 0.2)
                            {
                                double val_j = (i + j) - XAxisStartValue;

                                AddStaticLine(canvasMain, brushMinorGridlines, val_j * xRatio, val_j * xRatio, 0, canvasMain.ActualHeight);
                            }
                        }
                    }
                }

                // Major lines and labels fall on every whole x unit. Two-digit labels are nudged 5
                // pixels left and shorter ones 3, so the text lands roughly centred on its line.
                for (int i = (int)Math.Round(XAxisStartValue); i <= XAxisEndValue; i++)
                {
                    double val_i = i - XAxisStartValue;

                    AddStaticLine(canvasMain, Brushes.LightGray, val_i * xRatio, val_i * xRatio, 0, canvasMain.ActualHeight);

                    var tb = new TextBlock { Text = i.ToString(), FontSize = 10 };
                    Canvas.SetTop(tb, 0d);
                    if (i >= 10)
                    {
                        Canvas.SetLeft(tb, val_i * xRatio - 5);
                    }
                    else
                    {
                        Canvas.SetLeft(tb, val_i * xRatio - 3);
                    }
                    canvasXAxis.Children.Add(tb);
                }

                // Major y lines follow YAxisStepValue. Their labels are placed from the bottom of
                // canvasYAxis, 5 pixels lower than the line offset.
                for (int i = (int)YAxisStartValue; i <= YAxisEndValue; i += (int)YAxisStepValue)
                {
                    double val_i = i - YAxisStartValue;

                    AddStaticLine(canvasMain, Brushes.LightGray, 0, canvasMain.ActualWidth, val_i * yRatio, val_i * yRatio);

                    var tb = new TextBlock { Text = i.ToString(), FontSize = 10 };
                    Canvas.SetBottom(tb, val_i * yRatio - 5);
                    Canvas.SetLeft(tb, 0);
                    canvasYAxis.Children.Add(tb);
                }

                // A GrowthReference of "CDC" in any letter case selects the CDC curves. Any other
                // value draws both the WHO 2006 and WHO 2007 sets, as percentiles or standard
                // deviations according to ShowsInPercentiles. The curves are added after the
                // gridlines, so they sit above them.
                string reference = this.GetValue(GrowthReferenceProperty).ToString();


                if (reference.Equals("CDC", StringComparison.OrdinalIgnoreCase))
                {
                    DrawCDCPercentileCurves();
                }
                else
                {
                    if (ShowsInPercentiles)
                    {
                        DrawWHO2006PercentileCurves();
                        DrawWHO2007PercentileCurves();
                    }
                    else
                    {
                        DrawWHO2006SDCurves();
                        DrawWHO2007SDCurves();
                    }
                }
            }
        }
    }
}
