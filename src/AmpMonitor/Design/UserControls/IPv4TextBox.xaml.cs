/*
 * Splits an IPv4 address across four text boxes, one per octet, and rebuilds it on read by joining
 * the boxes with dots and parsing the result. Each box accepts only digits that form a value from
 * 0 to 255. Keystrokes are filtered before entry, and any text that still fails is replaced by the
 * box's last accepted text. Arrow keys and a completed three-digit octet move focus between boxes,
 * and each accepted change raises AddressChanged. Setting Address from another thread is
 * marshalled to the dispatcher thread.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace AmpMonitor.Design.UserControls
{
    /// <summary>
    /// Interaction logic for IPv4TextBox.xaml
    /// 
    /// See Also: http://stackoverflow.com/questions/1983240/how-does-ipv4adrressattribute-work-in-wpf-should-i-even-bother-with-it
    /// </summary>
    public partial class IPv4TextBox : UserControl
    {
        /// <summary>
        /// The focused box's text at its last valid state, restored when an edit produces a
        /// non-digit or a value above 255. One field serves all four boxes and is reset whenever a
        /// box gains focus.
        /// </summary>
        private string _lastAcceptedText;

        private IPv4AddressChangedEventHandler _addressChanged;

        public IPv4TextBox()
        {
            this.InitializeComponent();
            this._lastAcceptedText = string.Empty;
        }

        [Browsable(false)]
        public IPAddress Address
        {
            get
            {
                try
                {
                    // IPAddress.Parse throws FormatException if a box is empty or the joined text
                    // is not an address.
                    return IPAddress.Parse(
                        this.tB_Octet0.Text + "." + this.tB_Octet1.Text + "." + this.tB_Octet2.Text + "." + this.tB_Octet3.Text);
                }
                catch
                {
                    throw;
                }
            }
            set
            {
                this.SetIPAddress(value);
            }
        }

        /// <summary>
        /// Compare-and-swap loop: combines the handler with a snapshot of the field and retries if
        /// another thread replaced the field in between. This way no concurrent add or remove is
        /// lost.
        /// </summary>
        public event IPv4AddressChangedEventHandler AddressChanged
        {
            add
            {
                var Event = this._addressChanged;
                IPv4AddressChangedEventHandler current;
                do
                {
                    current = Event;
                    var combined = (IPv4AddressChangedEventHandler)Delegate.Combine(current, value);
                    Event = Interlocked.CompareExchange(ref this._addressChanged, combined, current);
                }
                while (Event != current);
            }
            remove
            {
                var Event = this._addressChanged;
                IPv4AddressChangedEventHandler current;
                do
                {
                    current = Event;
                    var reduced = (IPv4AddressChangedEventHandler)Delegate.Remove(current, value);
                    Event = Interlocked.CompareExchange(ref this._addressChanged, reduced, current);
                }
                while (Event != current);
            }
        }

        private void SetIPAddress(IPAddress value)
        {
            if (this.Dispatcher.Thread == Thread.CurrentThread)
            {
                // The limit of 4 keeps any text after the third dot in the last part.
                var strArray = value.ToString().Split(new[] { '.' }, 4);
                this.tB_Octet0.Text = strArray[0];
                this.tB_Octet1.Text = strArray[1];
                this.tB_Octet2.Text = strArray[2];
                this.tB_Octet3.Text = strArray[3];
                this.UpdateLayout();
            }
            else
            {
                // Dispatcher.Invoke runs this method again on the UI thread and blocks until it
                // finishes.
                var method = new SetIPAddressDelegate(this.SetIPAddress);
                this.Dispatcher.Invoke(DispatcherPriority.Normal, method, value);
            }
        }

        private void tB_Octet_GotFocus(object sender, RoutedEventArgs e)
        {
            var box = (TextBox)sender;
            this._lastAcceptedText = box.Text;
            box.SelectAll();
        }

        private void tB_Octet_LostFocus(object sender, RoutedEventArgs e)
        {
            var box = (TextBox)sender;
            // An emptied box becomes "0" and takes focus back.
            if (string.IsNullOrEmpty(box.Text))
            {
                box.Text = "0";
                box.Focus();
            }
        }

        private void tB_Octet_TextChanged(object sender, TextChangedEventArgs e)
        {
            var box = (TextBox)sender;

            if (string.IsNullOrEmpty(box.Text))
            {
                this._lastAcceptedText = box.Text;
                return;
            }

            var result = true;

            // Example: "25a" fails the digit check and "256" fails byte parsing, so both revert;
            // "255" is accepted.
            for (var i = 0; i < box.Text.Length; i++)
            {
                result &= char.IsDigit(box.Text[i]);
            }

            byte octet;
            if (!byte.TryParse(box.Text, out octet) || !result)
            {
                box.Text = this._lastAcceptedText;
                box.CaretIndex = box.Text.Length;
            }
            else
            {
                this._lastAcceptedText = box.Text;
                // A caret at index 3 means a third digit was just typed, so focus moves to the
                // next box, except from the last box.
                if ((box.CaretIndex == 3) && (box.Name != "tB_Octet3"))
                {
                    box.MoveFocus(new TraversalRequest(FocusNavigationDirection.Right));
                }

                if (this._addressChanged != null)
                {
                    // Raised with null event data; handlers read Address for the new value.
                    this._addressChanged(this, null);
                }
            }
        }

        private void tB_Octet_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var box = (TextBox)sender;
            // Left at the start of a box moves to the previous box with the caret at its end.
            // Right at the end moves to the next box with the caret at its start. Neither key
            // wraps past the first or last box.
            if ((e.Key == Key.Left) && (box.CaretIndex == 0) && (box.Name != "tB_Octet0"))
            {
                box.MoveFocus(new TraversalRequest(FocusNavigationDirection.Left));
                var focusedElement = Keyboard.FocusedElement as TextBox;

                if (focusedElement != null)
                {
                    box = focusedElement;
                    box.CaretIndex = box.Text.Length;
                }

                e.Handled = true;
            }
            else if ((e.Key == Key.Right) && (box.CaretIndex == box.Text.Length) && (box.Name != "tB_Octet3"))
            {
                box.MoveFocus(new TraversalRequest(FocusNavigationDirection.Right));
                var focusedElement = Keyboard.FocusedElement as TextBox;

                if (focusedElement != null)
                {
                    box = focusedElement;
                    box.CaretIndex = 0;
                }

                e.Handled = true;
            }
        }

        private void tB_Octet_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var box = (TextBox)sender;
            var result = true;

            // Each input chunk must be all digits and parse as a byte, otherwise it is blocked
            // before reaching the box.
            for (var i = 0; i < e.Text.Length; i++)
            {
                result &= char.IsDigit(e.Text[i]);
            }

            byte octet;
            if (!byte.TryParse(e.Text, out octet))
            {
                result = false;
            }

            if (!result)
            {
                e.Handled = true;
            }

            base.OnPreviewTextInput(e);
        }

        private delegate void SetIPAddressDelegate(IPAddress value);
    }
}
