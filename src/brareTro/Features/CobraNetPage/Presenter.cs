/*
 * Drives the CobraNet page. A poller repeatedly calls GetUpdatedValues to refresh the model. The
 * view's actions either send setup commands to the device or clear the model's error count.
 * Disposing the presenter closes the poller.
 */
using AmpMonitor.Features.CobraNetPage;
using brareTro.Device.Commands;
using brareTro.Infrastructure;

namespace brareTro.Features.CobraNetPage
{
    public class Presenter : AbstractPresenter<Model, View>
    {
        readonly ActionPoller _poller;

        int mInitialPollWait = 250;   // time to wait before first poll
        int mPollTime = 8000;         // time between polls

        public Presenter()
        {

            Model = new Model(4, 8);

            // Registered before the poller is created, but the handler only runs on disposal, by
            // which time _poller is set.
            Disposed += () => TerminatePoller();

            _poller = new ActionPoller(() => Model.GetUpdatedValues(), mPollTime, mInitialPollWait);
            _poller.SetStateToExecute();
        }

        public void TerminatePoller()
        {
            _poller.SetStateToClose();
        }

        public void OnTransmitterUpdate()
        {
            CommandBus.Execute(new CobraNetSetupCommand(2));
        }

        public void OnReceiverUpdate()
        {
            CommandBus.Execute(new CobraNetSetupCommand(1));
        }

        public void OnResetErrors()
        {
            Model.CobraNetStatusData.ClearErrorCount();
        }
    }
}
