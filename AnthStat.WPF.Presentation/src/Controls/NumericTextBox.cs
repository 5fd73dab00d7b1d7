/*
 * Filters typed text before the TextBox inserts it, using the current UI culture's number format.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using System.Globalization;

namespace AnthStat.WPF.Presentation.Controls
{
    public sealed class NumericTextBox : TextBox
    {
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);

            // currently configured number format
            CultureInfo cultureInfo = Thread.CurrentThread.CurrentUICulture;

            // The text is not the NumberDecimalSeparator
            if (e.Text != cultureInfo.NumberFormat.NumberDecimalSeparator)
            {
                double num;
                // Any input other than the decimal separator must parse as a number in that
                // culture. In en-US, "7" passes, while "a" is marked handled, which drops it.
                bool isNumber = Double.TryParse(e.Text, NumberStyles.Any, cultureInfo, out num);
                
                if (!isNumber)
                {
                    e.Handled = true;
                }
            }
            else if (e.Text.Equals(cultureInfo.NumberFormat.NumberDecimalSeparator) && Text.Contains(cultureInfo.NumberFormat.NumberDecimalSeparator))
            {
                // A decimal separator is dropped when Text already holds one, so "3.1" cannot
                // become "3.1.".
                e.Handled = true;
            }
        }
    }
}
