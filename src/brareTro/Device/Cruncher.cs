using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using brareTro.Device.DspElements;

namespace brareTro.Device
{
    /// <summary>
    /// Finds where each DSP coefficient lives on the device, from DspConfig.xml, and turns user
    /// settings (dB, ms, Hz, ratio, octaves) into the fixed-point integers the device's 24-bit
    /// processor takes.
    /// </summary>
    public class Cruncher
    {
        #region Fields

        private static Cruncher mInstance;
        private readonly DSP_Config_Info mConfig;

        #endregion //Fields

        #region Selectors

        public readonly int C_THRESHOLD = 0;
        public readonly int C_RATIO = 1;
        public readonly int C_ATTACK = 2;
        public readonly int C_RELEASE = 3;

        public readonly int DUCKER_THRESHOLD = 0;
        public readonly int DUCKER_DEPTH = 1;
        public readonly int DUCKER_ATTACK = 2;
        public readonly int DUCKER_RELEASE = 3;
        public readonly int DUCKER_HOLDTIME = 4;

        public readonly int SINEWAVE_GAIN = 0;
        public readonly int SINEWAVE_FREQ = 1;

        /// <summary>
        /// Filter coefficients: the selector divided by 3 is the biquad section, the remainder
        /// picks A, B or C; K is the overall gain.
        /// </summary>
        public readonly int A_1 = 0;
        public readonly int B_1 = 1;
        public readonly int C_1 = 2;
        public readonly int A_2 = 3;
        public readonly int B_2 = 4;
        public readonly int C_2 = 5;
        public readonly int K = 6;

        /// <summary>
        /// The filter order of a 24 dB/octave slope.
        /// </summary>
        public readonly int BUTTERWORTH_ORDER_24db = 4;

        #endregion //Selectors

        #region Ctor

        /// <summary>
        /// Reads DspConfig.xml: a root element carrying the configuration info as attributes,
        /// holding device elements that hold coefficient elements.
        /// </summary>
        private Cruncher()
        {
            var root = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DspConfig.xml")).Root;

            mConfig = new DSP_Config_Info
            {
                ctl_image_length = (int)root.Attribute("ctl_image_length"),
                ctl_image_start = (int)root.Attribute("ctl_image_start"),
                date_time = (string)root.Attribute("date_time"),
                project_name = (string)root.Attribute("project_name"),
                signature = (string)root.Attribute("signature"),
                devices = root.Elements("device").Select(d => new DSP_Config_Device
                {
                    id = (string)d.Attribute("id"),
                    path = (string)d.Attribute("path"),
                    title = (string)d.Attribute("title"),
                    type = (string)d.Attribute("type"),
                    coefficients = d.Elements("coefficient").Select(c => new DSP_Config_Coefficient
                    {
                        fractBits = (string)c.Attribute("fractBits"),
                        mode = (string)c.Attribute("mode"),
                        name = (string)c.Attribute("name"),
                        offset = (string)c.Attribute("offset"),
                        oid = (string)c.Attribute("oid"),
                        signed = (string)c.Attribute("signed")
                    }).ToList()
                }).ToList()
            };
        }

        #endregion //Ctor

        #region Methods

        public static Cruncher GetInstance()
        {
            lock (typeof(Cruncher))
            {
                return mInstance ?? (mInstance = new Cruncher());
            }
        }

        /// <summary>
        /// The offset text of the named coefficient of the device at path; null when either is
        /// unknown.
        /// </summary>
        public string CRUNCHER_FindDeviceParameterOffset(string path, string name)
        {
            return FindCoefficient(path, name)?.offset;
        }

        /// <summary>
        /// The mode text ("RW" or "RO") of the named coefficient; null when it is unknown.
        /// </summary>
        public string CRUNCHER_FindDeviceParameterMode(string path, string name)
        {
            return FindCoefficient(path, name)?.mode;
        }

        private DSP_Config_Coefficient? FindCoefficient(string path, string name)
        {
            return mConfig.devices
                .Where(d => d.path == path)
                .SelectMany(d => d.coefficients)
                .Where(c => c.name == name)
                .Select(c => (DSP_Config_Coefficient?)c)
                .FirstOrDefault();
        }

        /// <summary>
        /// 10^(dB/20) in Q19, so gains up to +24 dB fit; -100 dB or less gives 0 (silence).
        /// </summary>
        public int CRUNCHER_Gain(double gainDb)
        {
            if (gainDb <= -100)
                return 0;
            return Math.Pow(10, gainDb / 20).ToCobraNet(19);
        }

        /// <summary>
        /// The inverse of CRUNCHER_Gain; 0 or less gives -100 dB.
        /// </summary>
        public double UNCRUNCH_Gain(int value)
        {
            if (value <= 0)
                return -100;
            return 20 * Math.Log10(value.FromCobraNet(19));
        }

        /// <summary>
        /// Threshold in dB as a gain, ratio r as 1 - 1/r in Q23, attack and release in ms as time
        /// constants.
        /// </summary>
        public int CRUNCHER_Compressor(int selector, double value)
        {
            if (selector == C_THRESHOLD)
                return CRUNCHER_Gain(value);
            if (selector == C_RATIO)
                return (1 - 1 / value).ToCobraNet(23);
            return TimeConstant(value);
        }

        /// <summary>
        /// Threshold and depth in dB as gains, attack and release in ms as time constants, hold
        /// time in ms as a whole number of blocks.
        /// </summary>
        public int CRUNCHER_Ducker(int selector, double value)
        {
            if (selector == DUCKER_THRESHOLD || selector == DUCKER_DEPTH)
                return CRUNCHER_Gain(value);
            if (selector == DUCKER_HOLDTIME)
                return (int)Math.Round(value / 1000 * Common.SampleRate / Common.BlockSize);
            return TimeConstant(value);
        }

        /// <summary>
        /// Gain in dB as a gain; frequency in Hz as omega, the fraction of the Nyquist frequency,
        /// in Q23.
        /// </summary>
        public int CRUNCHER_SineWaveGenerator(int selector, double value)
        {
            if (selector == SINEWAVE_GAIN)
                return CRUNCHER_Gain(value);
            return (2 * value / Common.SampleRate).ToCobraNet(23);
        }

        /// <summary>
        /// One Regalia-Mitra band: coefficient 0 is the all-pass a (Q23), 1 is b = -cos(w0) (Q23),
        /// 2 is g = (K - 1)/2 (Q19), so the response at the centre frequency is K.
        /// </summary>
        public int CRUNCHER_ParaEQ(int coefficient, double bandwidth, double frequency, double gainDb)
        {
            double w0 = 2 * Math.PI * frequency / Common.SampleRate;
            double t = Math.Tan(w0 * (Math.Pow(2, bandwidth / 2) - Math.Pow(2, -bandwidth / 2)) / 2);
            double k = Math.Pow(10, gainDb / 20);

            switch (coefficient)
            {
                case 0:
                    return (k >= 1 ? (1 - t) / (1 + t) : (k - t) / (k + t)).ToCobraNet(23);
                case 1:
                    return (-Math.Cos(w0)).ToCobraNet(23);
                default:
                    return ((k - 1) / 2).ToCobraNet(19);
            }
        }

        /// <summary>
        /// A Butterworth high- or low-pass of the given order as biquads 1 + A z^-1 + B z^-2 with
        /// numerators (1 + C/2 z^-1)^2 (A, B and C in Q22) and the overall gain K in Q23. Bypass
        /// leaves only the gain.
        /// </summary>
        public int CRUNCHER_HP_LP_Filter(int selector, int order, double frequency, double gainDb, bool isHighPass, bool bypass)
        {
            var settings = new BandPassSettings(frequency, gainDb, isHighPass, order, bypass);
            double gain = Math.Pow(10, settings.gain / 20);
            double w = 2 * Math.PI * settings.frequency / settings.sample_rate;

            if (settings.bypass)
                return selector == K ? gain.ToCobraNet(23) : 0;

            if (selector == K)
            {
                for (var section = 0; section < settings.slope / 2; section++)
                {
                    double cos = settings.low_pass == 1 ? -Math.Cos(w) : Math.Cos(w);
                    gain *= (1 + cos) / 2 / (1 + Alpha(settings, w, section));
                }
                return gain.ToCobraNet(23);
            }

            double alpha = Alpha(settings, w, selector / 3);
            switch (selector % 3)
            {
                case 0:
                    return (-2 * Math.Cos(w) / (1 + alpha)).ToCobraNet(22);
                case 1:
                    return ((1 - alpha) / (1 + alpha)).ToCobraNet(22);
                default:
                    return (settings.low_pass == 1 ? 2.0 : -2.0).ToCobraNet(22);
            }
        }

        /// <summary>
        /// sin(w)/(2Q) for the section's Butterworth Q = 1/(2 cos((2i + 1) pi / 2n)).
        /// </summary>
        private static double Alpha(BandPassSettings settings, double w, int section)
        {
            double q = 1 / (2 * Math.Cos((2 * section + 1) * Math.PI / (2 * settings.slope)));
            return Math.Sin(w) / (2 * q);
        }

        /// <summary>
        /// The per-block smoothing coefficient of a time constant in ms, in Q23.
        /// </summary>
        private static int TimeConstant(double milliseconds)
        {
            return (1 - Math.Exp(-Common.BlockSize / (Common.SampleRate * milliseconds / 1000))).ToCobraNet(23);
        }

        #endregion //Methods
    }
}
