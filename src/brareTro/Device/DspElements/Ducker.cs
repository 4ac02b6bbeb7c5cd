/*
 * Holds a ducker's user-facing settings (the e-prefixed properties) alongside the DSP variables
 * they map to, and moves them to the device in two ways. For a bulk dump, CrunchAll converts every
 * setting through the Cruncher singleton, and DumpDSPData then packs address/value pairs. For a
 * single change, Update converts and sends just that one setting as a set command through
 * CommandBus. EncodeControls writes the settings as a tagged text record, and the two meter
 * methods send read commands for the input and key meters.
 */
using brareTro.Development;
using brareTro.Device.Commands;
using brareTro.Infrastructure;
using System;

namespace brareTro.Device.DspElements
{
    public class Ducker : Common
    {
        public dsp_var dsp_active;
        public dsp_var dsp_attack;
        public dsp_var dsp_bypass;
        public dsp_var dsp_depth;
        public dsp_var dsp_holdtime;
        public dsp_var dsp_release;
        public dsp_var input_disable_1;
        public dsp_var max_rms;
        public meter_var meter_input;
        public meter_var meter_key;
        public dsp_var tc;
        public dsp_var threshold;

        readonly int elementNumber;
        int mDeviceID;

        public Ducker(int controlNumber)
        {
            SetDefaults();
            elementNumber = controlNumber;
        }

        public virtual double eThreshold { get; set; }
        public virtual double eDepth { get; set; }
        public virtual double eRelease { get; set; }
        public virtual double eAttack { get; set; }
        public virtual double eHoldTime { get; set; }
        public virtual bool eBypass { get; set; }

        void SetDefaults()
        {
            eThreshold = 0.0;
            eDepth = -15.0;
            eRelease = 100.0;
            eAttack = 10.0;
            eHoldTime = 100;
            eBypass = false;
        }

        /// <summary>
        /// Writes exactly six entries starting at loc and returns the next free index, so the
        /// caller's array needs room up to loc+6. Each entry has the HMI address in the upper 32
        /// bits and the value in the lower 32; for example, offset 0x10 in mode "RW" becomes
        /// address 0x76010. CrunchAll does not recompute dsp_bypass.val, so it carries whatever
        /// Update(Bypass) or an earlier assignment left there.
        /// </summary>
        public int DumpDSPData(ref long[] dspDump, int loc)
        {
            CrunchAll();

            int tmpAddress = GetHmiAddress(dsp_attack.offset, dsp_attack.mode);
            dspDump[loc++] = ByteSwapCombine(tmpAddress, dsp_attack.val);

            tmpAddress = GetHmiAddress(dsp_bypass.offset, dsp_bypass.mode);
            dspDump[loc++] = ByteSwapCombine(tmpAddress, dsp_bypass.val);

            tmpAddress = GetHmiAddress(dsp_depth.offset, dsp_depth.mode);
            dspDump[loc++] = ByteSwapCombine(tmpAddress, dsp_depth.val);

            tmpAddress = GetHmiAddress(dsp_holdtime.offset, dsp_holdtime.mode);
            dspDump[loc++] = ByteSwapCombine(tmpAddress, dsp_holdtime.val);

            tmpAddress = GetHmiAddress(dsp_release.offset, dsp_release.mode);
            dspDump[loc++] = ByteSwapCombine(tmpAddress, dsp_release.val);

            tmpAddress = GetHmiAddress(threshold.offset, threshold.mode);
            dspDump[loc++] = ByteSwapCombine(tmpAddress, threshold.val);

            return (loc);
        }

        public int EncodeControls(ref string[] dspControls, int idx)
        {
            string tempString;

            // mDeviceID is an int, so + joins its decimal text with the element number; for
            // example, 0 and 3 give "03".
            tempString = mDeviceID + elementNumber.ToString();

            // Each field is a three-letter tag, then the value in current-culture format, then a
            // tab. The defaults give "THR0\tDPT-15\tREL100\tATT10\tHLT100\tBYP0\t", and "\b" ends
            // the record.
            tempString += "THR" + eThreshold + "\t";
            tempString += "DPT" + eDepth + "\t";
            tempString += "REL" + eRelease + "\t";
            tempString += "ATT" + eAttack + "\t";
            tempString += "HLT" + eHoldTime + "\t";
            tempString += "BYP" + (eBypass ? 1 : 0) + "\t";

            dspControls[idx] = tempString + "\b";

            // Returns the next free slot, so callers can chain several elements into one array.
            idx++;
            return (idx);
        }

        /// <summary>
        /// Bypass is not converted here; only Update sets it, as a plain 1 or 0.
        /// </summary>
        void CrunchAll()
        {
            var crunch = Cruncher.GetInstance();

            threshold.val = crunch.CRUNCHER_Ducker(crunch.DUCKER_THRESHOLD, eThreshold);
            dsp_release.val = crunch.CRUNCHER_Ducker(crunch.DUCKER_RELEASE, eRelease);
            dsp_holdtime.val = crunch.CRUNCHER_Ducker(crunch.DUCKER_HOLDTIME, eHoldTime);
            dsp_depth.val = crunch.CRUNCHER_Ducker(crunch.DUCKER_DEPTH, eDepth);
            dsp_attack.val = crunch.CRUNCHER_Ducker(crunch.DUCKER_ATTACK, eAttack);
        }

        /// <summary>
        /// Converts and sends only the named setting, so the matching property must already hold
        /// the new value. A parameter with no matching case does nothing.
        /// </summary>
        public void Update(DuckerParameter parameter)
        {
            var crunch = Cruncher.GetInstance();
            switch (parameter)
            {
                case DuckerParameter.Attack:
                    dsp_attack.val = crunch.CRUNCHER_Ducker(crunch.DUCKER_ATTACK, eAttack);
                    SendDSPCommand(dsp_attack.offset, dsp_attack.mode, dsp_attack.val);
                    break;

                case DuckerParameter.Bypass:
                    dsp_bypass.val = eBypass ? 1 : 0;
                    SendDSPCommand(dsp_bypass.offset, dsp_bypass.mode, dsp_bypass.val);
                    break;

                case DuckerParameter.Depth:
                    dsp_depth.val = crunch.CRUNCHER_Ducker(crunch.DUCKER_DEPTH, eDepth);
                    SendDSPCommand(dsp_depth.offset, dsp_depth.mode, dsp_depth.val);
                    break;

                case DuckerParameter.HoldTime:
                    dsp_holdtime.val = crunch.CRUNCHER_Ducker(crunch.DUCKER_HOLDTIME, eHoldTime);
                    SendDSPCommand(dsp_holdtime.offset, dsp_holdtime.mode, dsp_holdtime.val);
                    break;

                case DuckerParameter.Release:
                    dsp_release.val = crunch.CRUNCHER_Ducker(crunch.DUCKER_RELEASE, eRelease);
                    SendDSPCommand(dsp_release.offset, dsp_release.mode, dsp_release.val);
                    break;

                case DuckerParameter.Threshold:
                    threshold.val = crunch.CRUNCHER_Ducker(crunch.DUCKER_THRESHOLD, eThreshold);
                    SendDSPCommand(threshold.offset, threshold.mode, threshold.val);
                    break;
            };
        }

        /// <summary>
        /// Builds text such as "controlRWValue 12 345", with offset and value in decimal.
        /// SimpleHmiSetCommand then adds its prefix before encoding.
        /// </summary>
        void SendDSPCommand(int offset, string mode, int value)
        {
            var m = string.Format("{0} {1} {2}", GetMode(mode), offset, value);

            CommandBus.Execute(new SimpleHmiSetCommand(m));
        }

        public void ReadInputMeter()
        {
            ReadDSPCommand(meter_input.offset, meter_input.mode);
        }

        public void ReadKeyMeter()
        {
            ReadDSPCommand(meter_key.offset, meter_key.mode);
        }

        /// <summary>
        /// Same form as SendDSPCommand but without a value. The reply is not returned to this
        /// method.
        /// </summary>
        void ReadDSPCommand(int offset, string mode)
        {
            var m = string.Format("{0} {1}", GetMode(mode), offset);

            CommandBus.Execute(new SimpleHmiGetCommand(m));
        }

        string GetMode(string mode)
        {
            // The comparison ignores case, and any mode other than "rw" maps to the read-only
            // form.
            return mode.ToLowerInvariant() == "rw" ? "controlRWValue" : "controlROValue";
        }
    }
}
