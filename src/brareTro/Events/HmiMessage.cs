/*
 * Message carrying an HMI reply: the echoed command name, its data and up to two arguments.
 * Subscribers filter on CommandEcho, for example "controlROValue" or "rs485Address".
 */
using brareTro.Device;
using brareTro.Device.Commands;
using brareTro.Device.DspElements;

namespace brareTro.Events
{
    public class HmiMessage
    {
        public HmiMessage()
        {
            
        }
        public virtual string CommandEcho { get; set; }

        public virtual string Data { get; set; }

        public virtual int NumberOfArguments { get; set; }

        public virtual string FirstArgument { get; set; }

        public virtual string SecondArgument { get; set; }
    }
}
