/*
 * Each class fixes one variable name and leaves the wire form to SimpleHmiGetCommand, which
 * prefixes "10"; DeviceCommandBase then adds the newline, so SysDescCommand sends "10sysDescr\n".
 * None of them takes arguments, so each reads a single variable that has no index.
 */
namespace brareTro.Device.Commands
{
    /// <summary>
    /// HMI get commands that read one named variable.
    /// </summary>
    public class SysDescCommand : SimpleHmiGetCommand
    {
        public SysDescCommand() : base("sysDescr") { }
    }

    public class ErrorCodeCommand : SimpleHmiGetCommand
    {
        public ErrorCodeCommand() : base("errorCode") { }
    }

    public class ErrorCountCommand : SimpleHmiGetCommand
    {
        public ErrorCountCommand() : base("errorCount") { }
    }

    public class Rs485BridgeCommand : SimpleHmiGetCommand
    {
        public Rs485BridgeCommand() : base("rs485Bridge") { }
    }

    public class Rs485AddressCommand : SimpleHmiGetCommand
    {
        public Rs485AddressCommand() : base("rs485Address") { }
    }

    public class Rs485MasterCommand : SimpleHmiGetCommand
    {
        public Rs485MasterCommand() : base("rs485Master") { }
    }

    public class SerialTxMacCommand : SimpleHmiGetCommand
    {
        public SerialTxMacCommand() : base("serialTxMAC") { }
    }

    /// <summary>
    /// Each firmware read returns one number, so a full version takes four separate requests.
    /// </summary>
    public class FirmwareMajorVersionCommand : SimpleHmiGetCommand
    {
        public FirmwareMajorVersionCommand() : base("firmwareMajorVersion") { }
    }

    public class FirmwareMinorVersionCommand : SimpleHmiGetCommand
    {
        public FirmwareMinorVersionCommand() : base("firmwareMinorVersion") { }
    }

    public class FirmwareProtocolVersionCommand : SimpleHmiGetCommand
    {
        public FirmwareProtocolVersionCommand() : base("firmwareProtocolVersion") { }
    }

    public class FirmwareHardwarePlatformCommand : SimpleHmiGetCommand
    {
        public FirmwareHardwarePlatformCommand() : base("firmwareHardwarePlatform") { }
    }

    public class IpMonCurrentIPCommand : SimpleHmiGetCommand
    {
        public IpMonCurrentIPCommand() : base("ipMonCurrentIP") { }
    }

    public class IfPhysAddressCommand : SimpleHmiGetCommand
    {
        public IfPhysAddressCommand() : base("ifPhysAddress") { }
    }
}
