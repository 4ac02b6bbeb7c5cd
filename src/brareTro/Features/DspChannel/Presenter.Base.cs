using System.Windows.Controls;
using brareTro.Infrastructure;
using brareTro.Design.DynamicUI;
using brareTro.Device;
using AmpMonitor.Device.Responses;
using brareTro.Device.Commands;

namespace brareTro.Features.DspChannel
{
    public partial class Presenter : AbstractPresenter<Model, View>
    {
    }
}
