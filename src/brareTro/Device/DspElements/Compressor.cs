using System;
using brareTro.Device.Commands;
using brareTro.Development;
using brareTro.Infrastructure;

namespace brareTro.Device.DspElements
{
    /// <summary>
    /// One compressor element. The E* properties hold user-facing settings, and the dsp_var fields
    /// hold the device address, mode and converted value for each one.
    /// </summary>
    public class Compressor : Common
    {
        #region Control Elements

        const int DeviceID = 1;
        readonly int mElementNumber;

        /// <summary>
        /// Threshold value at which the signal should start attenuating.
        /// </summary>
        public virtual double EThreshold { get; set; }

        /// <summary>
        /// Defines the attenuation ratio of the dynamics processor.
        /// </summary>
        public virtual double ERatio { get; set; }

        /// <summary>
        /// The amount of time until the attenuator should return back to its original gain value.
        /// </summary>
        public virtual double ERelease { get; set; }

        /// <summary>
        /// The amount of time wave the gain reduction start taking place after it's tripped.
        /// </summary>
        public virtual double EAttack { get; set; }

        /// <summary>
        /// Flag indicating whether or not the signal will be attenuated by this module.
        /// </summary>
        public virtual bool EBypass { get; set; }

        /// <summary>
        /// Called from the constructor, so a new element starts at threshold 0, ratio 2, release
        /// 100, attack 10 and not bypassed.
        /// </summary>
        void SetDefaults()
        {
            EThreshold = 0.0;
            ERatio = 2.0;
            ERelease = 100.0;
            EAttack = 10.0;
            EBypass = false;
        }

        #endregion

        public dsp_var DspActive, DspAttack, DspBypass, DspHoldTime, DspRatio, DspRelease, InputDisable1, MaxRms, Region, SoftKnee, Tc, Threshold;

        public meter_var OutputMeter;

        public Compressor(int controlIndex)
        {
            mElementNumber = controlIndex;
            SetDefaults();
        }

        /// <summary>
        /// Writes exactly five entries starting at loc, in the order attack, bypass, threshold,
        /// release, ratio, and returns the next free index. The array needs room through loc + 4.
        /// The E* values are crunched first so the dump reflects the current settings.
        /// </summary>
        public int DumpDspData(ref long[] dspDump, int loc)
        {
            // take everything in the description structure and crunch it to set the value in the data structure
            CrunchAll();

            // fill variables in the data structure
            int temp = GetHmiAddress(DspAttack.offset, DspAttack.mode);
            dspDump[loc++] = ByteSwapCombine(temp, DspAttack.val);

            temp = GetHmiAddress(DspBypass.offset, DspBypass.mode);
            dspDump[loc++] = ByteSwapCombine(temp, DspBypass.val);

            temp = GetHmiAddress(Threshold.offset, Threshold.mode);
            dspDump[loc++] = ByteSwapCombine(temp, Threshold.val);

            temp = GetHmiAddress(DspRelease.offset, DspRelease.mode);
            dspDump[loc++] = ByteSwapCombine(temp, DspRelease.val);

            temp = GetHmiAddress(DspRatio.offset, DspRatio.mode);
            dspDump[loc++] = ByteSwapCombine(temp, DspRatio.val);

            return loc;
        }

        public int EncodeControls(ref string[] dspControls, int idx)
        {
            // The line starts with DeviceID followed by the element number, so element 3 gives
            // "13THR0\tRTO2\tREL100\tATT10\tBYP0\t" and then a backspace character. The doubles
            // are concatenated with the current culture's formatting.
            dspControls[idx] = DeviceID + mElementNumber.ToString() +
                               "THR" + EThreshold + "\t" +
                               "RTO" + ERatio + "\t" +
                               "REL" + ERelease + "\t" +
                               "ATT" + EAttack + "\t" +
                               "BYP" + (EBypass ? 1 : 0) + "\t" + "\x0008";
            idx++;
            return idx;
        }

        /// <summary>
        /// Converts each E* setting into its device integer. Bypass needs no cruncher and maps
        /// straight to 1 or 0.
        /// </summary>
        void CrunchAll()
        {
            Cruncher cruncher = Cruncher.GetInstance();
            Threshold.val = cruncher.CRUNCHER_Compressor(cruncher.C_THRESHOLD, EThreshold);
            DspRelease.val = cruncher.CRUNCHER_Compressor(cruncher.C_RELEASE, ERelease);
            DspRatio.val = cruncher.CRUNCHER_Compressor(cruncher.C_RATIO, ERatio);
            DspAttack.val = cruncher.CRUNCHER_Compressor(cruncher.C_ATTACK, EAttack);
            DspBypass.val = (EBypass ? 1 : 0);
        }

        /// <summary>
        /// Updates the specified parameter on the device. Defaults to sending the command
        /// to the device.
        /// </summary>
        /// <param name="parameter"></param>
        public void Update(CompressorParameter parameter)
        {
            Update(parameter, true);
        }

        /// <summary>
        /// Updates the specified parameter on the device, optionally sending the updated
        /// value to the device.
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="send"></param>
        public void Update(CompressorParameter parameter, bool send)
        {
            Cruncher cruncher = Cruncher.GetInstance();
            switch (parameter)
            {
                case CompressorParameter.Release:
                    DspRelease.val = cruncher.CRUNCHER_Compressor(cruncher.C_RELEASE, ERelease);
                    if (send)
                    {
                        SendDspCommand(DspRelease.offset, DspRelease.mode, DspRelease.val);
                    }
                    break;
                case CompressorParameter.Attack:
                    DspAttack.val = cruncher.CRUNCHER_Compressor(cruncher.C_ATTACK, EAttack);
                    if (send)
                    {
                        SendDspCommand(DspAttack.offset, DspAttack.mode, DspAttack.val);
                    }
                    break;
                case CompressorParameter.Threshold:
                    Threshold.val = cruncher.CRUNCHER_Compressor(cruncher.C_THRESHOLD, EThreshold);
                    if (send)
                    {
                        SendDspCommand(Threshold.offset, Threshold.mode, Threshold.val);
                    }
                    break;
                case CompressorParameter.Ratio:
                    DspRatio.val = cruncher.CRUNCHER_Compressor(cruncher.C_RATIO, ERatio);
                    if (send)
                    {
                        SendDspCommand(DspRatio.offset, DspRatio.mode, DspRatio.val);
                    }
                    break;
                case CompressorParameter.Bypass:
                    DspBypass.val = (EBypass ? 1 : 0);
                    if (send)
                    {
                        SendDspCommand(DspBypass.offset, DspBypass.mode, DspBypass.val);
                    }
                    break;
            }
        }

        static void SendDspCommand(int offset, string mode, int value)
        {
            // Sends "<mode> <offset> <value>", for example "controlRWValue 12 345".
            var cmdline = string.Format("{0} {1} {2}", GetMode(mode), offset, value);

            CommandBus.Execute(new SimpleHmiSetCommand(cmdline));
        }

        /// <summary>
        /// Sends a message to the device to retrieve the meter reading.
        /// </summary>
        public void ReadOutputMeters()
        {
            ReadDspCommand(OutputMeter.offset, OutputMeter.mode);
        }

        public void ReadRegion()
        {
            ReadDspCommand(Region.offset, Region.mode);
        }

        static void ReadDspCommand(int offset, string mode)
        {
            // Same form as a set command but without a value.
            var cmdline = string.Format("{0} {1}", GetMode(mode), offset);
            CommandBus.Execute(new SimpleHmiGetCommand(cmdline));
        }

        static string GetMode(string mode)
        {
            // Any mode other than "rw", in any letter case, is treated as read-only. A null mode
            // throws.
            return mode.ToLowerInvariant() == "rw" ? "controlRWValue" : "controlROValue";
        }
    }
}
