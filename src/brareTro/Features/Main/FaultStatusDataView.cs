/*
 * Turns each FaultStatusMessage from the device message bus into five red/off indicators and
 * mirrors the standby state into DeviceState. The subscription is made in the constructor, and
 * each message updates every indicator.
 */
using System;
using System.Reactive.Linq;
using brareTro.Device;
using brareTro.Events;
using brareTro.Infrastructure;
using brareTro.Model;

namespace brareTro.Features.Main
{
    public class FaultStatusDataView
    {
        public FaultStatusDataView()
        {
            //create list of fault status variables
            OverVoltage = new ViewProperty<TriStateEnum>();
            OverCurrent = new ViewProperty<TriStateEnum>();
            LocalRemote = new ViewProperty<TriStateEnum>();
            Standby = new ViewProperty<TriStateEnum>();
            Rs485Comm = new ViewProperty<TriStateEnum>();

            //set up to handle the Device Messages
            DeviceMessageBus.AsObservable<FaultStatusMessage>()
                .Do(i => Handle(i))
                .Subscribe();
        }

        public virtual ViewProperty<TriStateEnum> OverVoltage { get; private set; }
        public virtual ViewProperty<TriStateEnum> OverCurrent { get; private set; }
        public virtual ViewProperty<TriStateEnum> LocalRemote { get; private set; }
        public virtual ViewProperty<TriStateEnum> Standby { get; private set; }
        public virtual ViewProperty<TriStateEnum> Rs485Comm { get; private set; }

        private void Handle(FaultStatusMessage info)
        {
            OverVoltage.UpdateValue = GetTriState(info.OvrVol);
            OverCurrent.UpdateValue = GetTriState(info.OvrCur);
            LocalRemote.UpdateValue = GetTriState(info.LocalRemote);
            // Standby is inverted: a reported 1 shows Off and any other value shows Red.
            // GlobalStandBy is true in exactly the Red cases; for example, 0 gives Red and true.
            Standby.UpdateValue = GetTriState(info.StandBy == 1 ? 0 : 1);
            // The next mute command carries the standby the device reported, so it keeps it.
            DeviceState.GetInstance().GlobalStandBy = info.StandBy != 1;
            Rs485Comm.UpdateValue = GetTriState(info.Rs485Comm);
        }
        TriStateEnum GetTriState(int value)
        {
            // Any positive value shows Red; zero and negative values show Off.
            return value > 0 ? TriStateEnum.Red : TriStateEnum.Off;
        }
    }
}
