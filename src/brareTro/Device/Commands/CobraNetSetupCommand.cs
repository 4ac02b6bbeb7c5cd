using System.Collections.Generic;

namespace brareTro.Device.Commands
{
    /// <summary>
    /// Asks for one group of CobraNet settings: 3 network, 2 transmitters, 1 receivers, 0 status.
    /// </summary>
    public class CobraNetSetupCommand : DeviceCommandBase
    {
        readonly int mSetup;

        public CobraNetSetupCommand(int setup)
        {
            mSetup = setup;
        }

        public override IEnumerable<byte> CommandData
        {
            get { return EncodeCommand("2" + mSetup); }
        }
    }
}
