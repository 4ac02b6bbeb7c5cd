using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Data;

namespace AmpMonitor.Features.CobraNetPage
{
    public partial class View : Window
    {
        public View()
        {
            InitializeComponent();
        }

        // HandleKeyDownEvent is used to detect when the user hits <return>
        // It forces the binding to be updated.
        private void HandleKeyDownEvent(object sender, KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb == null) return;

            if (e.Key == Key.Return)
            {
                // Marking the key handled stops Return reaching other handlers, such as a default
                // button, after the value is committed.
                e.Handled = true;
                BindingExpression exp = tb.GetBindingExpression(TextBox.TextProperty);
                // Pushes the typed text into the source now rather than waiting for focus to leave
                // the box.
                exp.UpdateSource();
            }
        }
    }
}
