/*
 * Formats each PowerSupplyMessage from the device message bus into four display strings. The
 * subscription is made in the constructor, so every message overwrites all four values.
 */
using System;
using System.Reactive.Linq;
using brareTro.Events;
using brareTro.Infrastructure;

namespace brareTro.Features.Main
{
    public class PowerSupplyDataView
    {
        public PowerSupplyDataView()
        {
            //create list of power supply variables
            Temp = new ViewProperty<string>();
            V5 = new ViewProperty<string>();
            V15 = new ViewProperty<string>();
            Vcc = new ViewProperty<string>();

            //set up to handle the Device Messages
            DeviceMessageBus.AsObservable<PowerSupplyMessage>()
                .Do(i => Handle(i))
                .Subscribe();
        }

        public virtual ViewProperty<string> Temp { get; private set; }
        public virtual ViewProperty<string> V5 { get; private set; }
        public virtual ViewProperty<string> V15 { get; private set; }
        public virtual ViewProperty<string> Vcc { get; private set; }

        private void Handle(PowerSupplyMessage info)
        {
            // F0 rounds to a whole number with no decimals, using the current culture; for
            // example, 23.6 becomes "24".
            Temp.UpdateValue = info.Temperature.ToString("F0");
            V5.UpdateValue = info.FiveVolt.ToString("F0");
            V15.UpdateValue = info.FifteenVolt.ToString("F0");
            Vcc.UpdateValue = info.Vcc.ToString("F0");
        }
    }
}
