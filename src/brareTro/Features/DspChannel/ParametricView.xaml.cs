/*
 * Code-behind for a parametric band view. A double-click flips the bound ParametricDataView's
 * Enabled flag between 0 and 1. When the band is off, the view becomes fully transparent and the
 * Enabled element turns gray; when it is on, it shows full opacity and light green.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using brareTro.Infrastructure;

namespace brareTro.Features.DspChannel
{
    /// <summary>
    /// Interaction logic for ParametricView.xaml
    /// </summary>
    public partial class ParametricView : UserControl
    {
        public ParametricView()
        {
            InitializeComponent();
        }

        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var senderControl = sender as FrameworkElement;
            if (senderControl == null) { return; }

            // Only a direct child of a ParametricView can toggle the band; from any other sender
            // the click does nothing.
            var parentControl = senderControl.Parent as ParametricView;
            if (parentControl == null) { return; }

            var dataContext = parentControl.DataContext as ParametricDataView;
            if (dataContext == null) { return; }

            dataContext.Enabled = dataContext.Enabled == 0 ? 1 : 0;
            // An opacity of 0 hides the view entirely while the band is off.
            SetValue(dataContext.Enabled == 0 ? 0d : 1);
            Enabled.Background = dataContext.Enabled == 0 ? Brushes.Gray : Brushes.LightGreen;
        }

        /// <summary>
        /// Shows whether the band is in use through the view's opacity.
        /// </summary>
        private void SetValue(double opacity)
        {
            Opacity = opacity;
        }
    }
}
