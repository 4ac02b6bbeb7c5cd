/*
 * A view model for one module's two channel mute toggles, with child signal and status views.
 * Mutes change from two sides. Incoming ModuleStatusMessages update the toggles and the shared
 * DeviceState. User toggles update DeviceState, send the packed mute string for all modules
 * through CommandBus, and start a debounce. The debounce clears ShouldEnableMutes, which lives in
 * DeviceState and is shared by every module view, and a thread pool callback sets it again after
 * the wait.
 */
using brareTro.Device;
using brareTro.Events;
using brareTro.Infrastructure;
using brareTro.Device.Commands;
using System;
using brareTro.Model;
using System.Threading;
using System.Reactive.Linq;

namespace brareTro.Features.Main
{
    public class ModuleDataView : AbstractDataViewBase
    {
        #region Fields

        private readonly AutoResetEvent mDebounceWait = new AutoResetEvent(false);
        private int mDebounceWaitTime = 500;
        
        #endregion //Fields

        #region Ctor

        public ModuleDataView(Module module)
            :base(module)
        {
            Channel1Mute = new ViewProperty<bool>(SetMute1);
            Channel2Mute = new ViewProperty<bool>(SetMute2);

            ModuleSignalData = new ModuleSignalDataView(module);
            ModuleStatusData = new ModuleStatusDataView(module);

            // Do plus an empty Subscribe runs Handle for each message; the subscription is
            // discarded, so there is no unsubscribe here.
            DeviceMessageBus.AsObservable<ModuleStatusMessage>().Do(i => Handle(i)).Subscribe();
        }

        #endregion //Ctor

        #region Properties

        public virtual ViewProperty<Boolean> Channel1Mute { get; private set; }
        public virtual ViewProperty<Boolean> Channel2Mute { get; private set; }

        public virtual ModuleSignalDataView ModuleSignalData { get; private set; }
        public virtual ModuleStatusDataView ModuleStatusData { get; private set; }


        public ViewProperty<Boolean> ShouldEnableMutes
        {
            get { return DeviceState.GetInstance().ShouldEnableMutes; }
        }

        #endregion //Properties

        #region Methods

        #region EventHandlers

        private void Handle(ModuleStatusMessage info)
        {
            // Every module view receives all status messages, so those for other modules are
            // ignored.
            if (this.CurrentModule != info.MessageModule) return;

            SetMuteBool(Channel1Mute, info.Mute1);
            SetMuteBool(Channel2Mute, info.Mute2);

            var state = DeviceState.GetInstance();
            // Mirrors the received mutes into DeviceState without sending a command, so the next
            // GetMuteValue includes this module's current state.
            state.SetOutputMute(CurrentModule, 1, Channel1Mute);
            state.SetOutputMute(CurrentModule, 2, Channel2Mute);
        }

        private void SetMuteBool(ViewProperty<Boolean> property, Int32 i)
        {
            // Any positive value means muted, and zero or negative means unmuted.
            property.UpdateValue = i > 0;
        }

        #endregion //EventHandlers

        #region ActionHandlers

        private void SetMute1()
        {
            var state = DeviceState.GetInstance();
            state.SetOutputMute(CurrentModule, 1, Channel1Mute);
            // The mute string covers all modules and is built from DeviceState, so the state must
            // be updated before sending.
            UpdateMuteValue();
            
            DeBounce(Channel1Mute.Value);
        }

        private void SetMute2()
        {
            var state = DeviceState.GetInstance();
            state.SetOutputMute(CurrentModule, 2, Channel2Mute);
            UpdateMuteValue();

            DeBounce(Channel2Mute.Value);
        }

        private void UpdateMuteValue()
        {
            var state = DeviceState.GetInstance();
            // Sends the string built by GetMuteValue as a BusCommand.
            CommandBus.Execute(new BusCommand(0x01, 0x51, state.GetMuteValue()));
        }

        #endregion //ActionHandlers

        #region Debounce

        private void DeBounce(bool muteState)
        {
            // Mutes are disabled before the timer is registered, so the view is locked from the
            // moment a toggle is sent.
            ShouldEnableMutes.UpdateValue = false;

            // The wait is 500 ms when the new state is muted and 2750 ms when unmuted.
            SetWaitTime(out mDebounceWaitTime, muteState);

            // mDebounceWait is never signalled, so the callback fires on timeout
            // after mDebounceWaitTime ms and runs once, on a thread pool thread.
            ThreadPool.RegisterWaitForSingleObject(mDebounceWait, WaitOver, null, mDebounceWaitTime, true);
        }

        /// <summary>
        /// Each toggle registers its own wait, so the earliest pending timeout is the one that
        /// re-enables the mutes.
        /// </summary>
        private void SetWaitTime(out int i, bool state)
        {
            //Turning "Off" - don't wait as long
            if (state == true)
            {
                i = 500;
                return;
            }

            //Turning "On"  - pad the wait.
            i = 2750;
        }

        private void WaitOver(object sender, bool timeout)
        {
            // Both parameters are unused; the shared flag is set again for every module view.
            ShouldEnableMutes.UpdateValue = true;
        }

        #endregion //Debounce

        #endregion //Methods
    }
}
