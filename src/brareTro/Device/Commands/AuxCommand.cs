using System.Collections.Generic;

namespace brareTro.Device.Commands
{
    /// <summary>
    /// The codes match the Command numbers of the aux replies.
    /// </summary>
    public enum EthernetGetCommand
    {
        GetLocalIp = 0,
        GetMacAddress = 1
    }

    public enum EthernetSetCommand
    {
        SetLocalIp = 0
    }

    /// <summary>
    /// Ethernet settings of the unit: "90" + code to get, "91" + code + " " + arguments to set.
    /// </summary>
    public class AuxCommand : DeviceCommandBase
    {
        readonly string mCommand;

        public AuxCommand(EthernetGetCommand command)
        {
            mCommand = string.Format("90{0:000}", (int)command);
        }

        public AuxCommand(EthernetSetCommand command, string arguments)
        {
            mCommand = string.Format("91{0:000} {1}", (int)command, arguments);
        }

        public override IEnumerable<byte> CommandData
        {
            get { return EncodeCommand(mCommand); }
        }
    }
}
