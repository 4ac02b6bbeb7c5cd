using System.Collections.Generic;

namespace brareTro.Device.Commands
{
    /// <summary>
    /// Sends one preset page exactly as the preset presenter built it.
    /// </summary>
    public class PresetCommand : DeviceCommandBase
    {
        readonly string mMessage;

        public PresetCommand(string message)
        {
            mMessage = message;
        }

        public override IEnumerable<byte> CommandData
        {
            get { return EncodeCommand(mMessage); }
        }
    }
}
