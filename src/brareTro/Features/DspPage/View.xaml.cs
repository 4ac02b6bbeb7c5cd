/*
 * Code-behind for the DSP page. It loads the XAML and then creates the page's presenter.
 */
using brareTro.Design.DynamicUI;
using System.Windows.Controls;
using brareTro.Device;
using brareTro.Infrastructure;
using System.Windows;
using AmpMonitor.Device.Responses;
using brareTro.Device.Commands;
using brareTro.Device.DspElements;
using brareTro.Design;
using brareTro.Events;
using brareTro.Model;
using brareTro.Design.Converters;

namespace brareTro.Features.DspPage
{
    // Interaction logic for View.xaml
    public partial class View
	{
		public Presenter Presenter { get; private set; }

		public View()
		{
			InitializeComponent();
			Presenter = new Presenter();
		}
	}
}
