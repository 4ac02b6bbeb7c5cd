/*
 * Shows the device's network IP address, MAC address and firmware text, and sends an edited IP
 * address back. GetValues sends six request commands. HmiMessage events on DeviceMessageBus reach
 * Handle, which routes them by CommandEcho: it stores the IP and MAC directly and collects the
 * four firmware parts in mFirmwareData. UpdateIpAddress validates the edited address, packs it
 * into a 64-bit number and sends it as both the static and the current IP.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using brareTro.Infrastructure;
using brareTro.Device.Commands;
using brareTro.Events;

namespace brareTro.Features.SystemPage
{
    public class CobraNetDataView
    {
        private readonly bool mInitialized;
        /// <summary>
        /// The slots hold, in order, major, minor, protocol version and hardware platform;
        /// SetFirmwareInfo prints them in a different order.
        /// </summary>
        private readonly string[] mFirmwareData = new string[4];

        public CobraNetDataView()
        {
            IpAddress = new ViewProperty<string>();
            MacAddress = new ViewProperty<string>();
            FirmwareInfo = new ViewProperty<string>();

            mInitialized = true;
            DeviceMessageBus.AsObservable<HmiMessage>().Do(Handle).Subscribe();
        }

        public virtual ViewProperty<string> IpAddress
        {
            get;
            private set;
        }

        public virtual ViewProperty<string> MacAddress
        {
            get;
            private set;
        }

        public virtual ViewProperty<string> FirmwareInfo
        {
            get;
            private set;
        }

        private void Handle(HmiMessage info)
        {
            switch (info.CommandEcho)
            {
                case "ipMonCurrentIP": 
                    IpAddress.UpdateValue = info.Data;
                    break;
                case "ifPhysAddress": 
                    // Upper-cased with the invariant culture, so the hex letters display the same
                    // under any locale.
                    MacAddress.UpdateValue = info.Data.ToUpperInvariant();
                    break;
                case "firmwareMajorVersion":
                    mFirmwareData[0] = info.Data;
                    break;
                case "firmwareMinorVersion":
                    mFirmwareData[1] = info.Data;
                    break;
                case "firmwareProtocolVersion":
                    mFirmwareData[2] = info.Data;
                    break;
                case "firmwareHardwarePlatform":
                    mFirmwareData[3] = info.Data;
                    break;                
            }

            // Runs after every message, including echoes that no case matches, so FirmwareInfo is
            // rebuilt each time. Slots not yet received are null, and String.Format prints them as
            // empty text.
            SetFirmwareInfo();
        }

        private void SetFirmwareInfo()
        {
            // The protocol version comes first: protocol 2, major 1 and minor 5 give "Firmware
            // Version : 2.1.5".
            var firmwareMsg = String.Format("Firmware Version : {0}.{1}.{2}   Processor : {3}", mFirmwareData[2],
                                             mFirmwareData[0], mFirmwareData[1],
                                             mFirmwareData[3]);

            FirmwareInfo.UpdateValue = firmwareMsg;
        }

        public void GetValues()
        {
            if (!mInitialized)
            {
                return;
            }

            // In order to get most of these resposnes back we need to request them from the device.
            CommandBus.Execute(new FirmwareMajorVersionCommand());
            CommandBus.Execute(new FirmwareMinorVersionCommand());
            CommandBus.Execute(new FirmwareProtocolVersionCommand());
            CommandBus.Execute(new FirmwareHardwarePlatformCommand());

            CommandBus.Execute(new IpMonCurrentIPCommand());
            CommandBus.Execute(new IfPhysAddressCommand());
        }

        public void UpdateIpAddress()
        {
            var split = IpAddress.Value.Split('.');
            // Text without exactly four parts returns here without re-requesting the device
            // values, unlike the invalid-octet case below.
            if (split.Length != 4)
            {
                return;
            }

            if (!ValidateIpAddress(split))
            {
                // restore the IP Address
                CommandBus.Execute(new IpMonCurrentIPCommand());
                CommandBus.Execute(new IfPhysAddressCommand());
                return;
            }

            // Convert.ToByte throws on text it cannot parse; ValidateOctet has already checked
            // each part.
            var ipOctets = new byte[]
                               {
                                   Convert.ToByte(split[0]), Convert.ToByte(split[1]), Convert.ToByte(split[2]),
                                   Convert.ToByte(split[3]), 0x00, 0x00, 0x00, 0x00
                               };
            // BitConverter.ToInt64 needs eight bytes, so four zero bytes pad the octets. On a
            // little-endian machine a.b.c.d gives a + b*256 + c*65536 + d*16777216, which always
            // lies between 0 and 2^32-1.
            var i64 = BitConverter.ToInt64(ipOctets, 0);

            // The command text is the setting name, a space, and i64 in decimal; the same number
            // is sent as both the static IP and the current IP.
            var cmdBase = String.Format("{0} {1}", "ipMonStaticIP", i64);
            CommandBus.Execute(new SimpleHmiSetCommand(cmdBase));

            cmdBase = String.Format("{0} {1}", "ipMonCurrentIP", i64);
            CommandBus.Execute(new SimpleHmiSetCommand(cmdBase));          
        }

        private static bool ValidateOctet(string octet)
        {
            const short Min = 0;
            const short Max = 255;

            short value;
            // Accepts "0" through "255"; empty text, letters, "256" and "-1" fail.
            if (short.TryParse(octet, out value) && (value >= Min && value <= Max))
            {
                return true;
            }

            return false;
        }

        private static bool ValidateIpAddress(string[] ipaddress)
        {
            if (ipaddress.Length != 4)
            {
                return false;
            }

            if (ValidateOctet(ipaddress[0]) && ValidateOctet(ipaddress[1]) && ValidateOctet(ipaddress[2]) && ValidateOctet(ipaddress[3]))
            {
                return true;
            }

            return false;
        }        

    }
}
