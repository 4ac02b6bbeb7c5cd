/*
 * Each subclass fixes a preset number, and PresetRecallCommand writes "4" plus that number as
 * decimal text, so Preset3RecallCommand sends "43\n".
 */
using System.Collections.Generic;

namespace brareTro.Device.Commands
{
    /// <summary>
    /// Recalls a stored preset: "4" followed by the preset number.
    /// </summary>
    public abstract class PresetRecallCommand : DeviceCommandBase
    {
        readonly int mPreset;

        /// <summary>
        /// Protected, so a number is chosen only through a subclass.
        /// </summary>
        protected PresetRecallCommand(int preset)
        {
            mPreset = preset;
        }

        public override IEnumerable<byte> CommandData
        {
            get { return EncodeCommand("4" + mPreset); }
        }
    }

    public class Preset1RecallCommand : PresetRecallCommand
    {
        public Preset1RecallCommand() : base(1) { }
    }

    public class Preset2RecallCommand : PresetRecallCommand
    {
        public Preset2RecallCommand() : base(2) { }
    }

    public class Preset3RecallCommand : PresetRecallCommand
    {
        public Preset3RecallCommand() : base(3) { }
    }

    public class Preset4RecallCommand : PresetRecallCommand
    {
        public Preset4RecallCommand() : base(4) { }
    }
}
