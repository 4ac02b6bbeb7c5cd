using System.Collections.Generic;

namespace brareTro.Device.Commands
{
    /// <summary>
    /// Tells the device to close the connection.
    /// </summary>
    public class DisconnectCommand : DeviceCommandBase
    {
        public override IEnumerable<byte> CommandData
        {
            get { return EncodeCommand("0"); }
        }
    }
}
