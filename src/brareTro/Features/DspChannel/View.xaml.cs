using System.Windows;
using System.Windows.Input;

namespace brareTro.Features.DspChannel {
    public partial class View : Window
    {
        public View()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handle the Left Mouse Button Released Event, should only happen when you release the target
        /// </summary>
        /// <param name="sender">Button</param>
        /// <param name="e">Event Args</param>
        private void HandleLeftMouseButtonReleasedEvent(object sender, MouseButtonEventArgs e)
        {
            // Pushes the slider value to the source only on release, because the bindings use
            // UpdateSourceTrigger=Explicit; dragging alone never updates Channel1, Channel2 or
            // Master.
            HandleSliderValueChanged(sender);
        }

        /// <summary>
        /// Handles the Slider value changed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event data.</param>
        private void HandlePreviewKeyReleasedEvent(object sender, KeyEventArgs e)
        {
            HandleSliderValueChanged(sender);
        }

        /// <summary>
        /// Handles the volume value changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        private void HandleSliderValueChanged(object sender)
        {
            ((System.Windows.Controls.Slider)sender).GetBindingExpression(System.Windows.Controls.Primitives.RangeBase.ValueProperty).UpdateSource();
        }
    }
}
