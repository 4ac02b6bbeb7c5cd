/*
 * Code-behind for a gate band view. A double-click flips the bound ParametricDataView's Enabled
 * flag between 0 and 1. When the band is off, the view drops to 0.8 opacity and the Enabled
 * element turns gray; when it is on, it shows full opacity and light green.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using brareTro.Infrastructure;

namespace brareTro.Features.DspChannel
{
    /// <summary>
    /// Interaction logic for GateView.xaml
    /// </summary>
    public partial class GateView : UserControl
    {
        public GateView()
        {
            InitializeComponent();
        }

        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var senderControl = sender as FrameworkElement;
            if (senderControl == null) { return; }
            // The sender's direct parent must be a GateView. A click from a control nested deeper
            // finds no GateView and is ignored.
            var parentControl = senderControl.Parent as GateView;
            if (parentControl == null) { return; }
            var dataContext = parentControl.DataContext as ParametricDataView;
            if (dataContext == null) { return; }

            dataContext.Enabled = dataContext.Enabled == 0 ? 1 : 0;

            // The opacity is applied to this view, while the flag is read from the parent's data
            // context.
            SetValue(dataContext.Enabled == 0 ? 0.8d : 1);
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
