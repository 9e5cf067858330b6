/*
 * A date-time picker whose text box shows the selected value as year-month-day with 24-hour time,
 * or null when nothing is selected.
 */
using MahApps.Metro.Controls;

namespace DebugHelper.Common.View.Controls
{
    public class CalrebexDateTimePicker : DateTimePicker
    {
        protected override string GetValueForTextBox()
        {
            return SelectedDate?.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
