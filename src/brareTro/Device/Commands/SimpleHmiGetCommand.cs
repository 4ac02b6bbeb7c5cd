/*
 * Builds an HMI get line from a name and any space-separated arguments passed in the same string,
 * so "txBundle 2" gives "10txBundle 2\n".
 */
using System.Collections.Generic;

namespace brareTro.Device.Commands
{
    public class SimpleHmiGetCommand : DeviceCommandBase
    {
        readonly string mCommand;

        public SimpleHmiGetCommand(string command)
        {
            // Every get command text is prefixed with "10".
            mCommand = string.Format("10{0}", command);
        }

        public override IEnumerable<byte> CommandData
        {
            get { return EncodeCommand(mCommand); }
        }
    }
}
