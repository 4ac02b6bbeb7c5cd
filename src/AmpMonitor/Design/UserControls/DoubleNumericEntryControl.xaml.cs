/*
 * Provides a numeric spin entry: a text box plus increment and decrement buttons that edit a
 * double Value and keep it within MinValue and MaxValue. When an edit is committed, the value is
 * copied into UpdateValue, rounded to one decimal. Holding a button starts a DispatcherTimer that
 * first waits the system keyboard delay and then repeats at the system keyboard speed. Releasing
 * the button stops the timer and applies one final step. Typing is filtered character by character
 * and is parsed and clamped when the box loses focus, while arrow and page keys step the value
 * directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace AmpMonitor.Design.UserControls
{
    /// <summary>
    /// Interaction logic for DoubleNumericEntryControl.xaml
    /// </summary>
    public partial class DoubleNumericEntryControl : UserControl
    {
        /// <summary>
        /// KeyboardDelay is 0 to 3, for 250 to 1000 ms, hence the (setting + 1) * 250 below.
        /// </summary>
        private static readonly int mDelayRate = SystemParameters.KeyboardDelay;
        /// <summary>
        /// KeyboardSpeed can be 0, so this keeps the divisor in 1000 / speed at least 1. For
        /// example, speed 20 gives a 50 ms repeat, and speed 0 gives 1000 ms instead of an infinite
        /// interval.
        /// </summary>
        private static readonly int mRepeatSpeed = Math.Max(1, SystemParameters.KeyboardSpeed);
        /// <summary>
        /// Direction used by timer ticks; whichever button was pressed last sets it.
        /// </summary>
        bool mIsIncrementing;
        /// <summary>
        /// Value captured when the text box gains focus. It is restored on focus loss if the typed
        /// text does not parse.
        /// </summary>
        double mPreviousValue;
        /// <summary>
        /// Shared by both buttons. Its interval switches from the initial delay to the repeat rate
        /// after the first tick.
        /// </summary>
        readonly DispatcherTimer mTimer = new DispatcherTimer();

        public DoubleNumericEntryControl()
        {
            this. InitializeComponent();
            this.input.PreviewTextInput += input_PreviewTextInput;
            this.input.PreviewKeyDown += input_PreviewKeyDown;
            this.input.GotFocus += input_GotFocus;
            this.input.LostFocus += input_LostFocus;

            this.buttonIncrement.PreviewMouseLeftButtonDown += buttonIncrement_PreviewMouseLeftButtonDown;
            this.buttonIncrement.PreviewMouseLeftButtonUp += buttonIncrement_PreviewMouseLeftButtonUp;

            this.buttonDecrement.PreviewMouseLeftButtonDown += buttonDecrement_PreviewMouseLeftButtonDown;
            this.buttonDecrement.PreviewMouseLeftButtonUp += buttonDecrement_PreviewMouseLeftButtonUp;

            this.mTimer.Tick += _timer_Tick;
        }

        #region Dependency Properties

        /// <summary>
        /// Working value changed by every step. No coerce callback is registered, so values set
        /// from outside are not clamped to MinValue and MaxValue.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(DoubleNumericEntryControl),
                new PropertyMetadata(default(double)));

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Published copy of Value, rounded to one decimal and written only by SetUpdateValue.
        /// Timer ticks change Value but not this, so a held button publishes only on release.
        /// </summary>
        public static readonly DependencyProperty UpdateValueProperty =
            DependencyProperty.Register("UpdateValue", typeof(double), typeof(DoubleNumericEntryControl),
                new PropertyMetadata(default(double)));

        public double UpdateValue
        {
            get { return (double)GetValue(UpdateValueProperty); }
            set { SetValue(UpdateValueProperty, value); }
        }

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(double), typeof(DoubleNumericEntryControl),
                new PropertyMetadata(100.0));

        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(double), typeof(DoubleNumericEntryControl),
                new PropertyMetadata(0.0));

        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public static readonly DependencyProperty IncrementProperty =
            DependencyProperty.Register("Increment", typeof(double), typeof(DoubleNumericEntryControl),
                new PropertyMetadata(1.0));

        public double Increment
        {
            get { return (double)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        /// <summary>
        /// Step for PageUp and PageDown. Unlike Increment, the result is clamped but not rounded.
        /// </summary>
        public static readonly DependencyProperty LargeIncrementProperty =
            DependencyProperty.Register("LargeIncrement", typeof(double), typeof(DoubleNumericEntryControl),
                new PropertyMetadata(5.0));

        public double LargeIncrement
        {
            get { return (double)GetValue(LargeIncrementProperty); }
            set { SetValue(LargeIncrementProperty, value); }
        }
        #endregion

        private void buttonIncrement_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Capturing the mouse keeps the button-up event coming to this button even if the
            // pointer leaves it, so the timer still gets stopped.
            this.buttonIncrement.CaptureMouse();
            // First repeat waits the system keyboard delay, e.g. setting 1 gives 500 ms.
            mTimer.Interval = TimeSpan.FromMilliseconds((mDelayRate + 1) * 250);
            this.mTimer.Start();
            this.mIsIncrementing = true;
        }

        private void buttonIncrement_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.mTimer.Stop();
            this.buttonIncrement.ReleaseMouseCapture();
            // One step is applied on release on top of any repeats. A quick click therefore moves
            // the value once, and a hold through three ticks moves it four times.
            this.IncrementValue();
            SetUpdateValue();
        }

        private void buttonDecrement_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.buttonDecrement.CaptureMouse();
            mTimer.Interval = TimeSpan.FromMilliseconds((mDelayRate + 1) * 250);
            this.mTimer.Start();
            this.mIsIncrementing = false;
        }

        private void buttonDecrement_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.mTimer.Stop();
            this.buttonDecrement.ReleaseMouseCapture();
            this.DecrementValue();
            SetUpdateValue();
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            if (this.mIsIncrementing)
            {
                this.IncrementValue();
            }
            else
            {
                this.DecrementValue();
            }

            // After the first tick, the interval drops from the keyboard delay to the repeat rate.
            this.mTimer.Interval = TimeSpan.FromMilliseconds(1000.0 / mRepeatSpeed);
        }

        private void input_GotFocus(object sender, RoutedEventArgs e)
        {
            this.mPreviousValue = this.Value;
        }

        private void input_LostFocus(object sender, RoutedEventArgs e)
        {
            var newValue = 0.0;
            // Example with MinValue 0 and MaxValue 100: "150" becomes 100, "-3" becomes 0, and
            // "abc" restores the value saved on focus.
            if (double.TryParse(this.input.Text, out newValue))
            {
                if (newValue > this.MaxValue)
                {
                    newValue = this.MaxValue;
                }
                else if (newValue < this.MinValue)
                {
                    newValue = this.MinValue;
                }
            }
            else
            {
                newValue = this.mPreviousValue;
            }

            this.input.Text = newValue.ToString();
            // Leaving the field publishes the value as Enter or a key would.
            this.Value = newValue;
            SetUpdateValue();
        }

        private void input_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!this.IsNumericInput(e.Text))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Scans the characters in order. It returns true as soon as it meets '.' or '-', false at
        /// the first other non-digit, and true if every character is a digit.
        /// </summary>
        private bool IsNumericInput(string text)
        {
            foreach (char value in text)
            {
                if (value == '.')
                {
                    return true;
                }
                
                if (value == '-') 
                {
                    return true;
                }

                if (!Char.IsDigit(value))
                {
                    return false;
                }
            }
            return true; // all characters were valid
        }

        /// <summary>
        /// Every key press ends with SetUpdateValue, so Up and Down publish at once. Other keys
        /// publish only when Value already differs from UpdateValue.
        /// </summary>
        private void input_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Up:
                    this.IncrementValue();
                    break;
                case Key.Down:
                    this.DecrementValue();
                    break;
                case Key.PageUp:
                    this.Value = Math.Min(this.Value + this.LargeIncrement, this.MaxValue);
                    break;
                case Key.PageDown:
                    this.Value = Math.Max(this.Value - this.LargeIncrement, this.MinValue);
                    break;
                case Key.Enter:
                    var tb = sender as TextBox;
                    e.Handled = true;

                    // Enter pushes the text box's bound Text to its source; marking the event
                    // handled stops further processing of the key.
                    var exp = tb.GetBindingExpression(TextBox.TextProperty);
                    exp.UpdateSource();
                    break;
            }

            SetUpdateValue();
        }

        void SetUpdateValue()
        {
            // Compares against the unrounded Value, so Value 2.34 with UpdateValue 2.3 still
            // assigns 2.3.
            if (this.Value != this.UpdateValue)
            {
                this.UpdateValue = Math.Round(this.Value, 1); 
            }
        }

        #region increment and Decrement Value

        /// <summary>
        /// Clamps before rounding. With Value 99.5, Increment 1 and MaxValue 100, the sum 100.5 is
        /// clamped to 100. Rounding to one decimal also turns a sum like 0.1 + 0.2 into 0.3.
        /// </summary>
        void IncrementValue()
        {
            this.Value = Math.Round(Math.Min(this.Value + this.Increment, this.MaxValue), 1);
        }

        void DecrementValue()
        {
            this.Value = Math.Round(Math.Max(this.Value - this.Increment, this.MinValue), 1);
        }
        #endregion
    }
}
