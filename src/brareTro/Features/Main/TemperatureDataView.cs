/*
 * Shows the latest temperature of each of four amp modules as text. The constructor subscribes to
 * ModuleTemperatureMessage on DeviceMessageBus. Handle then writes each message's temperature,
 * formatted with no decimal places, into the property for its module.
 */
using System;
using System.Reactive.Linq;
using brareTro.Infrastructure;
using brareTro.Events;
using brareTro.Model;

namespace brareTro.Features.Main
{
   public class TemperatureDataView
    {
       public TemperatureDataView()
        {
            Module1 = new ViewProperty<string>();
            Module2 = new ViewProperty<string>();
            Module3 = new ViewProperty<string>();
            Module4 = new ViewProperty<string>();

            // The subscription returned by Subscribe is not kept, so nothing here ever disposes
            // it.
            DeviceMessageBus.AsObservable<ModuleTemperatureMessage>().Do(i => Handle(i)).Subscribe();
        }

        public virtual ViewProperty<string> Module1
        {
            get;
            private set;
        }

        public virtual ViewProperty<string> Module2
        {
            get;
            private set;
        }

        public virtual ViewProperty<string> Module3
        {
            get;
            private set;
        }

        public virtual ViewProperty<string> Module4
        {
            get;
            private set;
        }

        private void Handle(ModuleTemperatureMessage info)
        {
            switch (info.Module)
            {
                case Module.Module1:
                    // DeviceStatusResponse sends the raw value minus 10: raw text "D2" is swapped
                    // to "2D", which parses to 45, giving 35, which is shown as "35".
                    Module1.UpdateValue = info.Temperature.ToString("F0");
                    break;
                case Module.Module2:
                    Module2.UpdateValue = info.Temperature.ToString("F0");
                    break;
                case Module.Module3:
                    Module3.UpdateValue = info.Temperature.ToString("F0");
                    break;
                case Module.Module4:
                    Module4.UpdateValue = info.Temperature.ToString("F0");
                    break;
                // Any other Module value is ignored, and no property changes.
                default:
                    return;
            }            
        }
    }
}
