/*
 * Holds the Main page state: the connection state and its button text, the system description, an
 * IP address, and child views for faults, four modules, temperatures and the power supply. It
 * listens on the device message bus for HMI and connection messages, and sysDescr echoes fill the
 * system description. ChangeConnectionState toggles the state and then refreshes the button text.
 */
using System;
using System.Reactive.Linq;
using brareTro.Events;
using brareTro.Infrastructure;
using brareTro.Model;

namespace brareTro.Features.Main
{
    public class Model
    {
        public Model(int moduleCount)
        {
            DeviceConnectionState = new ViewProperty<ConnectionStateEnum>();
            // Starts out Disconnected, so the button text initialises to "Connect".
            DeviceConnectionState.UpdateValue = ConnectionStateEnum.Disconnected;
            ConnectionStateText = new ViewProperty<string>();
            SystemDescription = new ViewProperty<string>();
            FaultStatusData = new FaultStatusDataView();
            // Each module view is bound to its own Module value, one through four.
            Module1Data = new ModuleDataView(Module.Module1);
            Module2Data = new ModuleDataView(Module.Module2);
            Module3Data = new ModuleDataView(Module.Module3);
            Module4Data = new ModuleDataView(Module.Module4);
            TemperatureData = new TemperatureDataView();
            PowerSupplyData = new PowerSupplyDataView();
            IpAddress = new ViewProperty<string>();
            // A default value is filled in here; IpAddress alone has a public setter, so the whole
            // property can be replaced.
            IpAddress.UpdateValue = "192.168.192.100";
            SetConnectionText();

            DeviceMessageBus.AsObservable<HmiMessage>()
                .Do(i => Handle(i))
                .Subscribe();

            // Neither subscription is stored or disposed, so both last as long as the bus.
            DeviceMessageBus.AsObservable<ConnectionMessage>()
                .Do(i => Handle(i))
                .Subscribe();
        }

        public virtual ViewProperty<ConnectionStateEnum> DeviceConnectionState { get; private set; }
        public virtual ViewProperty<string> ConnectionStateText { get; private set; }
        public virtual ViewProperty<string> SystemDescription { get; private set; }
        public virtual ViewProperty<string> IpAddress { get; set; }
        public virtual FaultStatusDataView FaultStatusData { get; private set; }
        public virtual ModuleDataView Module1Data { get; private set; }
        public virtual ModuleDataView Module2Data { get; private set; }
        public virtual ModuleDataView Module3Data { get; private set; }
        public virtual ModuleDataView Module4Data { get; private set; }
        public virtual TemperatureDataView TemperatureData { get; private set; }
        public virtual PowerSupplyDataView PowerSupplyData { get; private set; }

        private void Handle(ConnectionMessage info)
        {
        }

        public void Handle(HmiMessage info)
        {
            // Only sysDescr is used; other echoes are ignored here.
            switch (info.CommandEcho)
            {
                case "sysDescr":
                    SystemDescription.UpdateValue = info.Data;
                    break;
            }
        }

        public void ChangeConnectionState()
        {
            // Flips the state after a successful connect or disconnect.
            DeviceConnectionState.Value = DeviceConnectionState.UpdateValue == ConnectionStateEnum.Disconnected ? ConnectionStateEnum.Connected : ConnectionStateEnum.Disconnected;
            // This must follow the state change, because the text is chosen from the state.
            SetConnectionText();
        }

        /// <summary>
        /// The text names the button's next action: "Connect" while disconnected, "Disconnect"
        /// while connected.
        /// </summary>
        private void SetConnectionText()
        {
            if (DeviceConnectionState.UpdateValue == ConnectionStateEnum.Disconnected)
                ConnectionStateText.UpdateValue = "Connect";
            else ConnectionStateText.UpdateValue = "Disconnect";
        }

        public void DisplayMessage(string s)
        {
            // SystemDescription is shared with sysDescr echoes, so whichever value arrives last is
            // shown.
            SystemDescription.UpdateValue = s;
        }
    }
}
