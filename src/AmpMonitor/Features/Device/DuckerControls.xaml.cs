/*
 * Code-behind for the ducker controls view. It only adds a Presenter dependency property,
 * registered with a null default and no change callback, so bindings in the XAML can supply the
 * presenter.
 */
using AmpMonitor.Features.DspControls;
using System.Windows;
using System.Windows.Controls;

namespace AmpMonitor.Features.Device
{
    /// <summary>
    /// Interaction logic for DuckerControls.xaml
    /// </summary>
    public partial class DuckerControls : UserControl
    {
        public DuckerControls()
        {
            InitializeComponent();
        }

        public Presenter Presenter
        {
            get { return (Presenter)GetValue(PresenterProperty); }
            set { SetValue(PresenterProperty, value); }
        }

        public static readonly DependencyProperty PresenterProperty =
            DependencyProperty.Register("Presenter", typeof(Presenter), typeof(DuckerControls), new UIPropertyMetadata(null));
    }
}
