/*
 * Presenter for the DSP page; it adds nothing to AbstractPresenter.
 */
using brareTro.Infrastructure;
using System.Windows;
using brareTro.Device;
using brareTro.Device.Commands;

namespace brareTro.Features.DspPage
{
    public class Presenter : AbstractPresenter<Model, View>
    {
    }
}
