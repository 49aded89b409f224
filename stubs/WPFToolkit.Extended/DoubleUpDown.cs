// Stands in for the Extended WPF Toolkit's DoubleUpDown: a TextBox for a number that the Up and
// Down keys and the mouse wheel step by Increment, kept between Minimum and Maximum.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Unlike the toolkit's DoubleUpDown, which is a templated control with spinner buttons, this
    /// stub is a bare TextBox. Only the Up and Down keys, and the mouse wheel while focused, step
    /// the value, and it has none of the toolkit's other options such as FormatString.
    /// </summary>
    public class DoubleUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double?), typeof(DoubleUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ValueChanged, CoerceValue));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(double), typeof(DoubleUpDown), new PropertyMetadata(double.MinValue));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(double), typeof(DoubleUpDown), new PropertyMetadata(double.MaxValue));

        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(
            "Increment", typeof(double), typeof(DoubleUpDown), new PropertyMetadata(1.0));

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

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double Increment
        {
            get { return (double)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            var upDown = (DoubleUpDown)d;
            var number = (double?)value;
            if (number == null)
                return null;
            return Math.Max(upDown.Minimum, Math.Min(upDown.Maximum, number.Value));
        }

        private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var upDown = (DoubleUpDown)d;
            var number = (double?)e.NewValue;
            upDown.Text = number.HasValue ? number.Value.ToString(CultureInfo.CurrentCulture) : string.Empty;
        }

        private void Step(int direction)
        {
            Value = (Value ?? 0) + direction * Increment;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                Step(e.Key == Key.Up ? 1 : -1);
                e.Handled = true;
            }
            else if (e.Key == Key.Enter)
            {
                Commit();
            }
            base.OnPreviewKeyDown(e);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (IsKeyboardFocusWithin)
            {
                Step(e.Delta > 0 ? 1 : -1);
                e.Handled = true;
            }
            base.OnMouseWheel(e);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            Commit();
            base.OnLostKeyboardFocus(e);
        }

        /// <summary>Takes the typed text as the value; text that is no number restores the value.</summary>
        private void Commit()
        {
            double number;
            if (string.IsNullOrWhiteSpace(Text))
                Value = null;
            else if (double.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out number))
                Value = number;
            Text = Value.HasValue ? Value.Value.ToString(CultureInfo.CurrentCulture) : string.Empty;
        }
    }
}
