/*
 * Holds two bindable properties for a labelled tri-state display: a DisplayName string defaulting
 * to "---" and a TriStateEnum Value defaulting to Off. It has no logic beyond registering them.
 */
using System.Windows;
using System.Windows.Controls;
using brareTro.Model;

namespace AmpMonitor.Design.UserControls
{
    /// <summary>
    /// Interaction logic for SimpleDisplayControl.xaml
    /// </summary>
    public partial class SimpleDisplayControl : UserControl
    {
        public SimpleDisplayControl()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty DisplayNameProperty =
        DependencyProperty.Register("DisplayName", typeof(string), typeof(SimpleDisplayControl),
        new UIPropertyMetadata("---")
        );

        public string DisplayName
        {
            get { return (string)GetValue(DisplayNameProperty); }
            set { SetValue(DisplayNameProperty, value); }
        }

        /// <summary>
        /// UIPropertyMetadata supplies only the default; no change callback is registered.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register("Value", typeof(TriStateEnum), typeof(SimpleDisplayControl),
        new UIPropertyMetadata(TriStateEnum.Off)
        );

        public TriStateEnum Value
        {
            get { return (TriStateEnum)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }
}
