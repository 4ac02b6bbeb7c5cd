/*
 * Gathers the system page's RS-485, network and Ethernet views and a standby toggle. The
 * constructor builds the views and asks each for fresh values through GetUpdateValues. It then
 * follows FaultStatusMessage, so the toggle tracks the device's standby bit.
 */
using System;
using System.Reactive.Linq;
using brareTro.Infrastructure;
using brareTro.Device.Commands;
using brareTro.Events;

namespace brareTro.Features.SystemPage
{
    public class Model
    {
        public Model()
        {
            Rs485Data = new Rs485DataView();
            CobraNetData = new CobraNetDataView();
            EthernetData = new EthernetDataView();            
            StandByMode = new ViewProperty<bool>(SetStandbyMode);
            
            GetUpdateValues();
            DeviceMessageBus.AsObservable<FaultStatusMessage>().Do(Handle).Subscribe();
        }

                
        public virtual ViewProperty<bool> StandByMode
        {
            get;
            private set;
        }

        public virtual Rs485DataView Rs485Data
        {
            get;
            private set;
        }

        public virtual CobraNetDataView CobraNetData
        {
            get;
            private set;
        }

        public virtual EthernetDataView EthernetData
        {
            get;
            private set;
        }

        private void Handle(FaultStatusMessage info)
        {
            // StandBy is a masked bit, 0 or 1 from DeviceStatusResponse; a set bit gives false and
            // a clear bit gives true.
            StandByMode.UpdateValue = info.StandBy != 1;
        }

        public void SetStandbyMode()
        {
            // Checked sends the "000" payload, and unchecked sends "001".
            CommandBus.Execute(StandByMode.Value ? 
                new BusCommand(1, 81, "000") : 
                new BusCommand(1, 81, "001"));
        }

        public void GetUpdateValues()
        {
            Rs485Data.GetValues();
            CobraNetData.GetValues();
            EthernetData.GetValues();
        }     
    }
}
