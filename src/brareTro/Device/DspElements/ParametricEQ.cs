/*
 * Holds the settings of one parametric equaliser element, eight peaking bands plus a high-pass and
 * a low-pass filter, and turns them into device coefficients. Gain, frequency, bandwidth and
 * bypass live in the public arrays. The matching Update overload reads them from there, so they
 * must be set before it runs. Update recomputes coefficients through the Cruncher singleton and
 * can send each one to the device as an HMI set command. EncodeControls writes the settings as one
 * text line, and DumpDSPData writes the coefficients as address/value entries.
 */
using System;
using System.Linq;
using brareTro.Device.Commands;
using brareTro.Development;
using brareTro.Infrastructure;
using brareTro.Model;

namespace brareTro.Device.DspElements {
    /// <summary>
    /// All arrays share one index scheme: 0 to 7 are the bands (eq, eBW), 8 is the high-pass and 9
    /// the low-pass in eGain and eFreq, and eByp holds only the filters, 0 for high-pass and 1 for
    /// low-pass. Update(FilterParameter) hard-codes slots 8, 9, 0 and 1, and DumpDSPData builds a
    /// two-entry filter array, so changing NUM_PEQS, NUM_HPFS or NUM_LPFS needs those changed too.
    /// </summary>
    public class ParametricEQ : Common {
        /// <summary>
        /// Device Num
        /// </summary>
        private const int DeviceNumber = 4;

        #region Public Fields (3)

        /// <summary>
        /// The parametric bands
        /// </summary>
        public par_eq[] eq;

        /// <summary>
        /// The high pass filter
        /// </summary>
        public filter highPass;

        /// <summary>
        /// The low pass filter
        /// </summary>
        public filter lowPass;

        #endregion Public Fields

        #region Private Fields (3) 

        /// <summary>
        /// The element number
        /// </summary>
        private readonly int elementNumber;

        /// <summary>
        /// The m default frequencies
        /// </summary>
        private readonly double[] mDefaultFrequencies = new[]
            {
                60.0, 120.0, 500.0, 1000.0, 2500.0, 4000.0, 6000.0, 10000.0, 40.0, 16000.0
            };

        /// <summary>
        /// The m no send
        /// </summary>
        private bool mNoSend;

        /// <summary>
        /// The m device ID
        /// </summary>
        private int mDeviceID = DeviceNumber;

        /// <summary>
        /// The filter and band counts
        /// </summary>
        private int NUM_HPFS = 1, NUM_LPFS = 1, NUM_PEQS = 8;

        #endregion Private Fields

        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the <see cref="ParametricEQ" /> class.
        /// </summary>
        /// <param name="controlIndex">Index of the control.</param>
        public ParametricEQ(int controlIndex) {
            // elementNumber becomes the second character of the line EncodeControls writes.
            elementNumber = controlIndex;
            // Every array must exist before SetDefaults, which fills them and then computes
            // coefficients from them. eBW is sized for the bands only, since the filter branches
            // never read a bandwidth; eGain and eFreq get 10 slots and eByp 2.
            eq = new par_eq[NUM_PEQS];
            eBW = new double[NUM_PEQS];
            eGain = new double[NUM_PEQS + NUM_HPFS + NUM_LPFS];
            eFreq = new double[NUM_PEQS + NUM_HPFS + NUM_LPFS];
            eByp = new bool[NUM_HPFS + NUM_LPFS];

            SetDefaults();
        }

        #endregion Constructors

        #region Public Properties (4) 

        /// <summary>
        /// Gets the e bw.
        /// </summary>
        /// <value>The e bw.</value>
        public virtual double[] eBW { get; private set; }

        /// <summary>
        /// Gets the e by p.
        /// </summary>
        /// <value>The e by p.</value>
        public virtual bool[] eByp { get; private set; }

        /// <summary>
        /// Gets the e freq.
        /// </summary>
        /// <value>The e freq.</value>
        public virtual double[] eFreq { get; private set; }

        /// <summary>
        /// Gets the e gain.
        /// </summary>
        /// <value>The e gain.</value>
        public virtual double[] eGain { get; private set; }

        #endregion Public Properties

        #region Public Methods (5) 

        /// <summary>
        /// Dumps the DSP data.
        /// </summary>
        /// <param name="dspDump">The DSP dump.</param>
        /// <param name="loc">The loc.</param>
        /// <returns>System.Int32.</returns>
        public int DumpDSPData(ref long[] dspDump, int loc) {
            // High-pass first, then low-pass; the loop bound NUM_HPFS + NUM_LPFS indexes this
            // fixed two-entry array.
            var filters = new[] {highPass, lowPass};

            // Coefficients are recomputed first so the dump matches the current gain, frequency,
            // bandwidth and bypass. mNoSend (false) is the send flag, so nothing is sent, as in
            // the other elements' dumps.
            CrunchAll();

            // Each filter writes seven entries in the order a_1, a_2, b_1, b_2, c_1, c_2, k, which
            // is neither the order Update computes them in nor the order it sends them. Each entry
            // joins the HMI address from the coefficient's offset and mode with its value through
            // ByteSwapCombine.
            for (var i = 0; i < NUM_HPFS + NUM_LPFS; i++) {
                var address = GetHmiAddress(filters[i].a_1.offset, filters[i].a_1.mode);
                dspDump[loc++] = ByteSwapCombine(address, filters[i].a_1.val);

                address = GetHmiAddress(filters[i].a_2.offset, filters[i].a_2.mode);
                dspDump[loc++] = ByteSwapCombine(address, filters[i].a_2.val);

                address = GetHmiAddress(filters[i].b_1.offset, filters[i].b_1.mode);
                dspDump[loc++] = ByteSwapCombine(address, filters[i].b_1.val);

                address = GetHmiAddress(filters[i].b_2.offset, filters[i].b_2.mode);
                dspDump[loc++] = ByteSwapCombine(address, filters[i].b_2.val);

                address = GetHmiAddress(filters[i].c_1.offset, filters[i].c_1.mode);
                dspDump[loc++] = ByteSwapCombine(address, filters[i].c_1.val);

                address = GetHmiAddress(filters[i].c_2.offset, filters[i].c_2.mode);
                dspDump[loc++] = ByteSwapCombine(address, filters[i].c_2.val);

                address = GetHmiAddress(filters[i].k.offset, filters[i].k.mode);
                dspDump[loc++] = ByteSwapCombine(address, filters[i].k.val);
            }

            // Then three entries per band, a, b, g, for bands 0 to 7.
            for (var i = 0; i < NUM_PEQS; i++) {
                var address = GetHmiAddress(eq[i].a.offset, eq[i].a.mode);
                dspDump[loc++] = ByteSwapCombine(address, eq[i].a.val);

                address = GetHmiAddress(eq[i].b.offset, eq[i].b.mode);
                dspDump[loc++] = ByteSwapCombine(address, eq[i].b.val);

                address = GetHmiAddress(eq[i].g.offset, eq[i].g.mode);
                dspDump[loc++] = ByteSwapCombine(address, eq[i].g.val);
            }

            // Returns the next free index: 14 filter entries plus 24 band entries, so loc 10
            // returns 48. dspDump needs at least loc + 38 slots, or a write throws
            // IndexOutOfRangeException.
            return loc;
        }

        /// <summary>
        /// Encodes the controls.
        /// </summary>
        /// <param name="dspControls">The DSP controls.</param>
        /// <param name="idx">The idx.</param>
        /// <returns>System.Int32.</returns>
        public int EncodeControls(ref string[] dspControls, int idx) {
            // The header is mDeviceID followed by elementNumber, e.g. "42" for element 2.
            // DspResponse reads these as element type 4 and channel 2.
            var encodedCommand = string.Concat(mDeviceID, elementNumber);
            int size, i;

            for (size = 0; size < this.NUM_PEQS; size++) {
                // Bandwidth is fixed to two decimals, while gain and frequency use default double
                // formatting; all three follow the current culture. The defaults give band 0 as
                // "BWT01.00\tGAI00\tFRQ060\t".
                encodedCommand = string.Concat(encodedCommand, "BWT", size, eBW[size].ToString("0.00"), "\t");
                encodedCommand = string.Concat(encodedCommand, "GAI", size, eGain[size], "\t");
                encodedCommand = string.Concat(encodedCommand, "FRQ", size, eFreq[size], "\t");
            }

            for (i = 0; i < this.NUM_HPFS + this.NUM_LPFS; i++) {
                // Filters continue the numbering at NUM_PEQS, so the high-pass is 8 and the
                // low-pass 9. They write a bypass flag as 1 or 0 where the bands write a
                // bandwidth.
                encodedCommand = string.Concat(encodedCommand, "BYP", this.NUM_PEQS + i, eByp[i] ? 1 : 0, "\t");
                encodedCommand = string.Concat(encodedCommand, "GAI", this.NUM_PEQS + i, eGain[this.NUM_PEQS + i], "\t");
                encodedCommand = string.Concat(encodedCommand, "FRQ", this.NUM_PEQS + i, eFreq[this.NUM_PEQS + i], "\t");
            }

            // The '\b' closes the element and is the terminator DspResponse splits on. Only one
            // slot is filled, so idx + 1 is returned.
            dspControls[idx] = encodedCommand + "\b";
            idx++;

            return idx;
        }

        /// <summary>
        /// Updates the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="num">The num.</param>
        /// <param name="sendToDevice"></param>
        public void Update(ParametricParameter parameter, int num, bool sendToDevice) {
            var cruncherInstance = Cruncher.GetInstance();
            // Bandwidth, frequency and gain all recompute the same three coefficients, because
            // each cruncher call takes the band's eBW, eFreq and eGain together. Any other enum
            // value does nothing. num must be 0 to 7, or the array reads throw.
            switch (parameter) {
                case ParametricParameter.Bandwidth:
                case ParametricParameter.Frequency:
                case ParametricParameter.Gain:

                    // The first argument picks the coefficient: 0 for a, 1 for b, 2 for g.
                    this.eq[num].a.val = cruncherInstance.CRUNCHER_ParaEQ(0, eBW[num], eFreq[num], eGain[num]);
                    this.eq[num].b.val = cruncherInstance.CRUNCHER_ParaEQ(1, eBW[num], eFreq[num], eGain[num]);
                    this.eq[num].g.val = cruncherInstance.CRUNCHER_ParaEQ(2, eBW[num], eFreq[num], eGain[num]);

                    // When false, only the stored values change; CrunchAll passes false this way.
                    if (sendToDevice) {
                        this.SendDSPCommand(eq[num].a.offset, eq[num].a.mode, eq[num].a.val);
                        this.SendDSPCommand(eq[num].b.offset, eq[num].b.mode, eq[num].b.val);
                        this.SendDSPCommand(eq[num].g.offset, eq[num].g.mode, eq[num].g.val);
                    }

                    break;
            }
        }

        /// <summary>
        /// Updates the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="send"></param>
        public void Update(FilterParameter parameter, bool send) {
            var cruncherInstance = Cruncher.GetInstance();
            // Only HP and LP are handled; any other FilterParameter value changes nothing.
            switch (parameter) {
                case FilterParameter.HP:

                    // The high-pass reads slot 8 of eFreq and eGain and eByp[0]. Its fifth
                    // argument, true, is the only other input that differs from the low-pass
                    // branch, which passes false. The first argument selects which of the seven
                    // coefficients the cruncher returns, and every call passes
                    // BUTTERWORTH_ORDER_24db.
                    highPass.a_1.val = cruncherInstance.CRUNCHER_HP_LP_Filter(
                        cruncherInstance.A_1,
                        cruncherInstance.BUTTERWORTH_ORDER_24db,
                        eFreq[8],
                        eGain[8],
                        true,
                        eByp[0]);
                    highPass.b_1.val = cruncherInstance.CRUNCHER_HP_LP_Filter(
                        cruncherInstance.B_1,
                        cruncherInstance.BUTTERWORTH_ORDER_24db,
                        eFreq[8],
                        eGain[8],
                        true,
                        eByp[0]);
                    highPass.c_1.val = cruncherInstance.CRUNCHER_HP_LP_Filter(
                        cruncherInstance.C_1,
                        cruncherInstance.BUTTERWORTH_ORDER_24db,
                        eFreq[8],
                        eGain[8],
                        true,
                        eByp[0]);
                    highPass.a_2.val = cruncherInstance.CRUNCHER_HP_LP_Filter(
                        cruncherInstance.A_2,
                        cruncherInstance.BUTTERWORTH_ORDER_24db,
                        eFreq[8],
                        eGain[8],
                        true,
                        eByp[0]);
                    highPass.b_2.val = cruncherInstance.CRUNCHER_HP_LP_Filter(
                        cruncherInstance.B_2,
                        cruncherInstance.BUTTERWORTH_ORDER_24db,
                        eFreq[8],
                        eGain[8],
                        true,
                        eByp[0]);
                    highPass.c_2.val = cruncherInstance.CRUNCHER_HP_LP_Filter(
                        cruncherInstance.C_2,
                        cruncherInstance.BUTTERWORTH_ORDER_24db,
                        eFreq[8],
                        eGain[8],
                        true,
                        eByp[0]);
                    highPass.k.val = cruncherInstance.CRUNCHER_HP_LP_Filter(
                        cruncherInstance.K,
                        cruncherInstance.BUTTERWORTH_ORDER_24db,
                        eFreq[8],
                        eGain[8],
                        true,
                        eByp[0]);

                    if (send) {
                        // Sending starts with k, then a_1, b_1, c_1, a_2, b_2, c_2, each as its
                        // own HMI set command.
                        this.SendDSPCommand(highPass.k.offset, highPass.k.mode, highPass.k.val);
                        this.SendDSPCommand(highPass.a_1.offset, highPass.a_1.mode, highPass.a_1.val);
                        this.SendDSPCommand(highPass.b_1.offset, highPass.b_1.mode, highPass.b_1.val);
                        this.SendDSPCommand(highPass.c_1.offset, highPass.c_1.mode, highPass.c_1.val);
                        this.SendDSPCommand(highPass.a_2.offset, highPass.a_2.mode, highPass.a_2.val);
                        this.SendDSPCommand(highPass.b_2.offset, highPass.b_2.mode, highPass.b_2.val);
                        this.SendDSPCommand(highPass.c_2.offset, highPass.c_2.mode, highPass.c_2.val);
                    }

                    break;
                case FilterParameter.LP:

                    // Same computation as the high-pass, but for slot 9 and eByp[1], with false as
                    // the fifth argument.
                    this.lowPass.a_1.val = cruncherInstance.CRUNCHER_HP_LP_Filter(
                        cruncherInstance.A_1,
                        cruncherInstance.BUTTERWORTH_ORDER_24db,
                        this.eFreq[9],
                        this.eGain[9],
                        false,
                        this.eByp[1]);
                    this.lowPass.b_1.val = cruncherInstance.CRUNCHER_HP_LP_Filter(
                        cruncherInstance.B_1,
                        cruncherInstance.BUTTERWORTH_ORDER_24db,
                        this.eFreq[9],
                        this.eGain[9],
                        false,
                        this.eByp[1]);
                    this.lowPass.c_1.val = cruncherInstance.CRUNCHER_HP_LP_Filter(
                        cruncherInstance.C_1,
                        cruncherInstance.BUTTERWORTH_ORDER_24db,
                        this.eFreq[9],
                        this.eGain[9],
                        false,
                        this.eByp[1]);
                    this.lowPass.a_2.val = cruncherInstance.CRUNCHER_HP_LP_Filter(
                        cruncherInstance.A_2,
                        cruncherInstance.BUTTERWORTH_ORDER_24db,
                        this.eFreq[9],
                        this.eGain[9],
                        false,
                        this.eByp[1]);
                    this.lowPass.b_2.val = cruncherInstance.CRUNCHER_HP_LP_Filter(
                        cruncherInstance.B_2,
                        cruncherInstance.BUTTERWORTH_ORDER_24db,
                        this.eFreq[9],
                        this.eGain[9],
                        false,
                        this.eByp[1]);
                    this.lowPass.c_2.val = cruncherInstance.CRUNCHER_HP_LP_Filter(
                        cruncherInstance.C_2,
                        cruncherInstance.BUTTERWORTH_ORDER_24db,
                        this.eFreq[9],
                        this.eGain[9],
                        false,
                        this.eByp[1]);
                    this.lowPass.k.val = cruncherInstance.CRUNCHER_HP_LP_Filter(
                        cruncherInstance.K,
                        cruncherInstance.BUTTERWORTH_ORDER_24db,
                        this.eFreq[9],
                        this.eGain[9],
                        false,
                        this.eByp[1]);

                    if (send) {
                        // Same send order as the high-pass, k first.
                        this.SendDSPCommand(lowPass.k.offset, lowPass.k.mode, lowPass.k.val);
                        this.SendDSPCommand(lowPass.a_1.offset, lowPass.a_1.mode, lowPass.a_1.val);
                        this.SendDSPCommand(lowPass.b_1.offset, lowPass.b_1.mode, lowPass.b_1.val);
                        this.SendDSPCommand(lowPass.c_1.offset, lowPass.c_1.mode, lowPass.c_1.val);
                        this.SendDSPCommand(lowPass.a_2.offset, lowPass.a_2.mode, lowPass.a_2.val);
                        this.SendDSPCommand(lowPass.b_2.offset, lowPass.b_2.mode, lowPass.b_2.val);
                        this.SendDSPCommand(lowPass.c_2.offset, lowPass.c_2.mode, lowPass.c_2.val);
                    }

                    break;
            }
        }

        #endregion Public Methods

        /// <summary>
        /// Logs the parametric.
        /// </summary>
        /// <param name="eq">The eq.</param>
        private void LogParametric(par_eq eq) {
        }

        /// <summary>
        /// Logs the filter.
        /// </summary>
        /// <param name="filterToDisplay">The filter to display.</param>
        private void LogFilter(filter filterToDisplay) {
        }

        /// <summary>
        /// Crunches all.
        /// </summary>
        private void CrunchAll() {
            // Any of the three band parameters triggers the full recompute, so Bandwidth serves
            // for each band 0 to 7.
            for (var i = 0; i < NUM_PEQS; i++) {
                Update(ParametricParameter.Bandwidth, i, mNoSend);
            }

            // The filters are independent of the bands, since each Update reads only its own
            // slots, so this order does not change the results.
            Update(FilterParameter.HP, mNoSend);
            Update(FilterParameter.LP, mNoSend);
        }

        /// <summary>
        /// Sends the DSP command.
        /// </summary>
        /// <param name="offset">The offset.</param>
        /// <param name="mode">The mode.</param>
        /// <param name="value">The value.</param>
        private void SendDSPCommand(int offset, string mode, int value) {
            // Builds "<mode word> <offset> <value>": mode "RW", offset 120 and value 5 give
            // "controlRWValue 120 5", which CommandBus then executes.
            var command = string.Format("{0} {1} {2}", GetMode(mode), offset, value);
            CommandBus.Execute(new SimpleHmiSetCommand(command));
        }

        private string GetMode(string mode) {
            // The comparison ignores case, so "RW" and "rw" both select controlRWValue. Every
            // other mode, including empty, selects controlROValue, and a null mode throws
            // NullReferenceException.
            return mode.ToLowerInvariant() == "rw" ? "controlRWValue" : "controlROValue";
        }

        /// <summary>
        /// Sets the defaults.
        /// </summary>
        private void SetDefaults() {
            // Each band gets a fresh par_eq with starting b and g values and a bandwidth of 1.0.
            foreach (var i in Enumerable.Range(0, NUM_PEQS)) {
                this.eq[i] = new par_eq();
                this.eq[i].b.val = 1;
                this.eq[i].g.val = 0;
                this.eBW[i] = 1.0;
            }

            // Gains start at 0, and frequencies come from mDefaultFrequencies in the shared index
            // scheme: 60 to 10000 for bands 0 to 7, 40 for the high-pass at 8 and 16000 for the
            // low-pass at 9. That table needs at least NUM_PEQS + NUM_HPFS + NUM_LPFS entries.
            foreach (var i in Enumerable.Range(0, NUM_PEQS + NUM_HPFS + NUM_LPFS)) {
                this.eGain[i] = 0.0;
                this.eFreq[i] = mDefaultFrequencies[i];
            }

            // Both filter bypass flags start false, and EncodeControls writes them as 0.
            foreach (var i in Enumerable.Range(0, NUM_HPFS + NUM_LPFS)) {
                this.eByp[i] = false;
            }

            // This runs inside the constructor; mNoSend (false) is the send flag, so the defaults
            // are only computed, not sent.
            CrunchAll();
        }
    }
}
