using System.Collections.Generic;

namespace brareTro.Device.Commands
{
    /// <summary>
    /// A bus word: "8", the device, the command as two hex digits, then the data.
    /// </summary>
    public class BusCommand : DeviceCommandBase
    {
        readonly string mCommand;

        public BusCommand(int device, int command, string data)
        {
            mCommand = string.Format("8{0}{1:X2}{2}", device, command, data);
        }

        public override IEnumerable<byte> CommandData
        {
            get { return EncodeCommand(mCommand); }
        }
    }
}
