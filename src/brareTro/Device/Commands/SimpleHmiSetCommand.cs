/*
 * Wraps a text HMI set command. The constructor prefixes "11" to the text and logs the checked
 * string, and CommandData re-encodes the stored text each time it is read.
 */
using brareTro.Infrastructure;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace brareTro.Device.Commands
{
    public class SimpleHmiSetCommand : DeviceCommandBase
    {
        readonly string mCommand;

        public SimpleHmiSetCommand(string command)
        {
            mCommand = string.Format("11{0}", command);

            StringEx.Log(StringEx.Check(mCommand));
        }

        public override IEnumerable<byte> CommandData
        {
            get { return EncodeCommand(mCommand); }
        }
    }
}
