using System.Collections.Generic;
using System.Text;

namespace brareTro.Device.Commands
{
    /// <summary>
    /// Base of every command sent to the device: one ASCII text line ended by a newline.
    /// </summary>
    public abstract class DeviceCommandBase : IDeviceCommand
    {
        public abstract IEnumerable<byte> CommandData { get; }

        /// <summary>
        /// Returns the ASCII bytes of the text followed by '\n'.
        /// </summary>
        protected IEnumerable<byte> EncodeCommand(string command)
        {
            return Encoding.ASCII.GetBytes(command + "\n");
        }
    }
}
