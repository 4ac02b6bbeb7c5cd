/*
 * System-page IP and MAC address fields. GetValues asks the device for both values through
 * AuxCommand. Replies arrive as AuxillaryMessage on DeviceMessageBus, where Command 0 fills the IP
 * address and 1 fills the MAC address. UpdateIpAddress checks the edited address and either sends
 * it or re-reads the device's values.
 */
using System;
using System.Reactive.Linq;
using brareTro.Device;
using brareTro.Device.Commands;
using brareTro.Device.DspElements;
using brareTro.Events;
using brareTro.Infrastructure;

namespace brareTro.Features.SystemPage
{
    public class EthernetDataView
    {
        public EthernetDataView()
        {
            IpAddress = new ViewProperty<string>();
            MacAddress = new ViewProperty<string>();
            DeviceMessageBus.AsObservable<AuxillaryMessage>().Do(Handle).Subscribe();
        }

        #region Properties

        public virtual ViewProperty<string> IpAddress { get; private set; }

        public virtual ViewProperty<string> MacAddress { get; private set; }

        #endregion

        #region Public and Private Methods

        private void Handle(AuxillaryMessage info)
        {
            switch (info.Command)
            {
                case 0:
                    {
                        // UpdateValue changes the field without running any action attached to it.
                        IpAddress.UpdateValue = info.Data;
                        break;
                    }
                case 1:
                    {
                        // The MAC is shown in upper case.
                        MacAddress.UpdateValue = info.Data.ToUpperInvariant();
                        break;
                    }
            }
        }

        public void GetValues()
        {
            CommandBus.Execute(new AuxCommand(EthernetGetCommand.GetLocalIp));
            CommandBus.Execute(new AuxCommand(EthernetGetCommand.GetMacAddress));
        }

        public void UpdateIpAddress()
        {
            var tempIp = IpAddress.Value.Split('.');
            if (!ValidateIpAddress(tempIp))
            {
                GetValues();
                return;
            }

            var ethernetString = string.Format("{0} {1} {2} {3}", tempIp[0], tempIp[1], tempIp[2], tempIp[3]);
            CommandBus.Execute(new AuxCommand(EthernetSetCommand.SetLocalIp, ethernetString));
        }

        private static bool ValidateOctet(string octet)
        {
            short val;

            // Each octet must parse as a number from 0 to 255.
            return short.TryParse(octet, out val) && val >= 0 && val <= 255;
        }

        private static bool ValidateIpAddress(string[] ipaddress)
        {
            return ipaddress.Length == 4 && 
                   ValidateOctet(ipaddress[0]) &&
                   ValidateOctet(ipaddress[1]) &&
                   ValidateOctet(ipaddress[2]) &&
                   ValidateOctet(ipaddress[3]);
        }

        #endregion
    }
}
