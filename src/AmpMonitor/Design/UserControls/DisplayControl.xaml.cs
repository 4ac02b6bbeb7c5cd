/*
 * Defines a reusable WPF readout that shows a name and three text values: a current value with its
 * maximum and minimum. Each of the four values is a registered dependency property, so XAML can
 * bind or style it. The CLR properties only wrap GetValue and SetValue. Until something sets a
 * value, the name shows "N/A" and the three values show "---".
 */
using System.Windows;
using System.Windows.Controls;

namespace AmpMonitor.Design.UserControls
{
    /// <summary>
    /// Interaction logic for DisplayControl.xaml
    /// </summary>
    public partial class DisplayControl : UserControl
    {
        /// <summary>
        /// The value is typed as string, so the caller must format any number before it reaches
        /// this control.
        /// </summary>
        public static readonly DependencyProperty DisplayNameProperty =
            DependencyProperty.Register("DisplayName", typeof(string), typeof(DisplayControl), new UIPropertyMetadata("N/A"));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(string), typeof(DisplayControl), new UIPropertyMetadata("---"));

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(DisplayControl), new UIPropertyMetadata("---"));

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(string), typeof(DisplayControl), new UIPropertyMetadata("---"));

        /// <summary>
        /// InitializeComponent loads the XAML layout that displays these four properties.
        /// </summary>
        public DisplayControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// WPF bindings set the value through SetValue directly, not through this setter, so logic
        /// added here would not run for bound updates.
        /// </summary>
        public string DisplayName
        {
            get { return (string)GetValue(DisplayNameProperty); }
            set { SetValue(DisplayNameProperty, value); }
        }

        public string Maximum
        {
            get { return (string)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string Minimum
        {
            get { return (string)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }
    }
}
