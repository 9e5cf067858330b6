// Stand-in for the MahApps.Metro control library: a plain window, a numeric box and a date-time box,
// with only the members the project's files use.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// The styled window: here a plain WPF window.
    /// </summary>
    public class MetroWindow : Window
    {
    }

    /// <summary>
    /// A text box holding a number; Value is null while the box is empty.
    /// </summary>
    public class NumericUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(double?), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((NumericUpDown)d).ShowValue()));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(NumericUpDown), new PropertyMetadata(double.MinValue));

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        private bool typing;

        private void ShowValue()
        {
            if (!typing)
            {
                Text = Value?.ToString() ?? "";
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            double value;
            typing = true;
            Value = double.TryParse(Text, out value) ? Math.Max(value, Minimum) : (double?)null;
            typing = false;
        }
    }

    /// <summary>
    /// A text box holding a date and time; the text shown for SelectedDate comes from GetValueForTextBox.
    /// </summary>
    public class DateTimePicker : TextBox
    {
        public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register(nameof(SelectedDate), typeof(DateTime?), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DateTimePicker)d).Text = ((DateTimePicker)d).GetValueForTextBox()));

        public DateTime? SelectedDate
        {
            get { return (DateTime?)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }

        protected virtual string GetValueForTextBox()
        {
            return SelectedDate?.ToString();
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            DateTime value;
            SelectedDate = DateTime.TryParse(Text, out value) ? value : (DateTime?)null;
        }
    }
}
