/*
 * System-page RS485 settings: bridge status, address, port mode and serial MAC. GetValues requests
 * all four. HmiMessage replies are matched on CommandEcho and written with UpdateValue. The Update
 * methods send set commands built from the edited values, and the address and port mode are also
 * read back afterwards. The address is also copied into DspProcessor's shared Rs485Address.
 */
using System;
using System.Globalization;
using System.Reactive.Linq;
using brareTro.Device.Commands;
using brareTro.Device.DspElements;
using brareTro.Events;
using brareTro.Infrastructure;

namespace brareTro.Features.SystemPage
{
    public class Rs485DataView
    {
        public Rs485DataView()
        {
            BridgeStatus = new ViewProperty<int>();
            Address = new ViewProperty<string>();
            PortMode = new ViewProperty<int>();
            MacAddress = new ViewProperty<string>();
            DeviceMessageBus.AsObservable<HmiMessage>().Do(Handle).Subscribe();
        }

        #region Properties

        public virtual ViewProperty<int> BridgeStatus { get; private set; }

        public virtual ViewProperty<string> Address { get; private set; }

        public virtual ViewProperty<int> PortMode { get; private set; }

        public virtual ViewProperty<string> MacAddress { get; private set; }

        #endregion

        #region Public and Private Methods

        public void GetValues()
        {
            CommandBus.Execute(
                new Rs485BridgeCommand(),
                new Rs485AddressCommand(),
                new Rs485MasterCommand(),
                new SerialTxMacCommand());
        }

        private void Handle(HmiMessage info)
        {
            switch (info.CommandEcho)
            {
                case "rs485Bridge":
                    {
                        // Device value 2 shows as index 1. Device values 0 and 1 both show as
                        // index 0.
                        BridgeStatus.UpdateValue = GetBridgeIndex(Convert.ToInt32(info.Data));
                        break;
                    }
                case "rs485Address":
                    {
                        // Sets both the shared DspProcessor address and the field.
                        Address.UpdateValue = Update485Address(info.Data);
                        break;
                    }
                case "rs485Master":
                    {
                        // A null Data gives 0, while non-numeric Data throws FormatException.
                        PortMode.UpdateValue = Convert.ToInt32(info.Data);
                        break;
                    }
                case "serialTxMAC":
                    {
                        MacAddress.UpdateValue = CorrectMacAddressFormat(info.Data);
                        break;
                    }
            }
        }

        private static string Update485Address(string value)
        {
            DspProcessor.GetInstance().Rs485Address = value;
            return value;
        }

        private static string CorrectMacAddressFormat(string currentFormat)
        {
            var stringArray = currentFormat.Split(':');
            // Anything that does not have exactly six parts is shown as received.
            if (stringArray.Length != 6)
            {
                return currentFormat;
            }

            // Each part is read as hex and printed as two upper-case digits; for example,
            // "a:1b:c:0:ff:3" becomes "0A:1B:0C:00:FF:03".
            return string.Format(
                "{0:X2}:{1:X2}:{2:X2}:{3:X2}:{4:X2}:{5:X2}",
                ConvertFrom(stringArray[0]),
                ConvertFrom(stringArray[1]),
                ConvertFrom(stringArray[2]),
                ConvertFrom(stringArray[3]),
                ConvertFrom(stringArray[4]),
                ConvertFrom(stringArray[5]));
        }

        private static int ConvertFrom(string hexString)
        {
            // A part that is not valid hex throws FormatException.
            return int.Parse(hexString, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }

        public void UpdateBridgeStatus()
        {
            // Index 0 is sent as 0 and index n as n + 1; for example, index 1 is sent as 2.
            var commandString = string.Format("{0} {1}", "rs485Bridge", GetBridgeValue(BridgeStatus.Value));
            CommandBus.Execute(new SimpleHmiSetCommand(commandString));
        }

        public void UpdateAddress()
        {
            var address = Address.Value;
            var commandString = string.Format("{0} {1}", "rs485Address", address);
            // The get that follows the set makes the device echo its address, which Handle then
            // stores.
            CommandBus.Execute(
                new SimpleHmiSetCommand(commandString),
                new SimpleHmiGetCommand("rs485Address"));

            // The shared address is updated at once, before the device's echo arrives.
            Update485Address(address);
        }

        public void UpdatePortMode()
        {
            var commandString = string.Format("{0} {1}", "rs485Master", PortMode.Value);
            CommandBus.Execute(
                new SimpleHmiSetCommand(commandString),
                new SimpleHmiGetCommand("rs485Master"));
        }

        public void UpdateMacAddress()
        {
            // Needs six colon-separated parts; with fewer, nothing is sent and the device's MAC is
            // read back in its place. Bytes are swapped in pairs, so AA:BB:CC:DD:EE:FF becomes
            // BBAADDCCFFEE, followed by twelve '0' characters.
            var newArray = MacAddress.Value.Split(':');
            if (newArray.Length < 6)
            {
                CommandBus.Execute(new SerialTxMacCommand());
                return;
            }

            var tempMac = string.Format(
                "{0}{1}{2}{3}{4}{5}{6}",
                newArray[1], 
                newArray[0], 
                newArray[3], 
                newArray[2], 
                newArray[5], 
                newArray[4], 
                new System.Text.StringBuilder(12).Insert(0, "0", 12).ToString());

            // Send command.
            var command = "serialTxMAC";
            var commandString = string.Format("{0} {1}", command, tempMac);
            // The same value is written to both the transmit and the receive MAC.
            CommandBus.Execute(new SimpleHmiSetCommand(commandString));

            command = "serialRxMAC";
            commandString = string.Format("{0} {1}", command, tempMac);
            CommandBus.Execute(new SimpleHmiSetCommand(commandString));
        }

        private static int GetBridgeIndex(int bridge)
        {
            // Inverse of GetBridgeValue for device values other than 1.
            return bridge == 0 ? 0 : bridge - 1;
        }

        private static int GetBridgeValue(int index)
        {
            return index == 0 ? 0 : index + 1;
        }

        #endregion
    }
}
