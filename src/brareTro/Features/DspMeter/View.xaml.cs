/*
 * Code-behind for the DSP meter view. It loads the XAML, creates a presenter and adds 24 meter
 * controls to MainGrid.
 */
using System.Windows;
using brareTro.Controls;
using brareTro.Design.UserControls;
using brareTro.Infrastructure;

namespace brareTro.Features.DspMeter
{
    // Interaction logic for View.xaml
    public partial class View
    {
        public Presenter Presenter { get; private set; }

        public View()
        {
            InitializeComponent();
            Presenter = new Presenter();

            var theCount = 0;
            // Adds exactly 24 controls, one per loop pass.
            while (24 > theCount)
            {
                MainGrid.Children.Add(new MeterControl());
                theCount++;
            }
        }
    }
}
