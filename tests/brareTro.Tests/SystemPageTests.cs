/*
 * Feeds device replies into a SystemPage model and checks the fields they fill, then drives the
 * page's update methods and checks the exact commands sent. HMI replies go through
 * DeviceLinkTests.Hmi, while Ethernet replies arrive as AuxillaryResponse text whose first four
 * characters, 9000 or 9001, pick the IP or the MAC field.
 */
using AmpMonitor.Device.Responses;
using Xunit;
using SystemModel = brareTro.Features.SystemPage.Model;

namespace brareTro.Tests
{
    public class SystemPageTests
    {
        [Fact]
        public void RepliesFillTheSystemPage()
        {
            RecordingConnection.Install();
            var page = new SystemModel();

            DeviceLinkTests.Hmi("rs485Bridge", "2");
            DeviceLinkTests.Hmi("rs485Address", "97");
            DeviceLinkTests.Hmi("rs485Master", "1");
            // Single-digit MAC parts are expected back zero-padded and upper-cased, so a:1:2:b:c:d
            // reads 0A:01:02:0B:0C:0D.
            DeviceLinkTests.Hmi("serialTxMAC", "a:1:2:b:c:d");
            DeviceLinkTests.Hmi("firmwareMajorVersion", "1");
            DeviceLinkTests.Hmi("firmwareMinorVersion", "5");
            // The firmware text puts the protocol version first, then major and minor, so 2, 1 and
            // 5 read 2.1.5.
            DeviceLinkTests.Hmi("firmwareProtocolVersion", "2");
            DeviceLinkTests.Hmi("firmwareHardwarePlatform", "ARM");
            DeviceLinkTests.Hmi("ipMonCurrentIP", "10.0.0.7");
            new AuxillaryResponse(new ResponseData("9000192.168.1.5"));
            new AuxillaryResponse(new ResponseData("9001aa:bb:cc:dd:ee:ff"));

            Assert.Equal(1, page.Rs485Data.BridgeStatus.Value);
            Assert.Equal("97", page.Rs485Data.Address.Value);
            Assert.Equal(1, page.Rs485Data.PortMode.Value);
            Assert.Equal("0A:01:02:0B:0C:0D", page.Rs485Data.MacAddress.Value);
            Assert.Equal("Firmware Version : 2.1.5   Processor : ARM", page.CobraNetData.FirmwareInfo.Value);
            Assert.Equal("10.0.0.7", page.CobraNetData.IpAddress.Value);
            Assert.Equal("192.168.1.5", page.EthernetData.IpAddress.Value);
            Assert.Equal("AA:BB:CC:DD:EE:FF", page.EthernetData.MacAddress.Value);
        }

        [Fact]
        public void AddressUpdateInvalidAddressesAndStandbySendTheirCommands()
        {
            var connection = RecordingConnection.Install();
            var page = new SystemModel();
            // Creating the page may send commands of its own, so the list is cleared to leave only
            // those caused by the calls below.
            connection.Sent.Clear();

            page.Rs485Data.Address.UpdateValue = "96";
            page.Rs485Data.UpdateAddress();
            page.EthernetData.IpAddress.UpdateValue = "300.1.1.1";
            page.EthernetData.UpdateIpAddress();
            page.StandByMode.UpdateValue = true;
            page.SetStandbyMode();
            page.StandByMode.UpdateValue = false;
            page.SetStandbyMode();
            page.Rs485Data.MacAddress.UpdateValue = "AA:BB:CC";
            // A three-part MAC sends no serialTxMAC set; the only serialTxMAC entry expected is
            // the read 10serialTxMAC at the end.
            page.Rs485Data.UpdateMacAddress();

            Assert.Equal(new[] { "11rs485Address 96", "10rs485Address", "90000", "90001", "8151000", "8151001", "10serialTxMAC" }, connection.Sent);
        }
    }
}
