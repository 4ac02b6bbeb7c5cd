using brareTro.Device.Commands;
using brareTro.Infrastructure;
using brareTro.Model;
using System.Globalization;

namespace brareTro.Device
{
    /// <summary>
    /// Defaults for one crossover band; the numbers are kept as strings and parsed when the class
    /// loads.
    /// </summary>
    public class BandPassSettings
    {
        private static string pScale_factor = "1";
        /// <summary>
        /// Scales both the block size and the sample rate.
        /// </summary>
        public static float scale_factor = float.Parse(pScale_factor);

        private static string pSample_rate = "48000";
        private static string pBlock_size = "16";
        private static string pRamp_time_constant = ".075";
        private static string pClip_hold_time = "1";
        private static string pMax_order = "4";

        public bool bypass;
        public float block_size = float.Parse(pBlock_size) * BandPassSettings.scale_factor; //Ramped control message block size
        public float clip_hold_time = float.Parse(pClip_hold_time);// Delay before clear clip indicator, in seconds
        public double frequency;
        public double gain;// Gain in dB
        public int low_pass; // 1 for low-pass, 0 for high-pass
        public int max_order = int.Parse(pMax_order); // Maximum filter order supported
        public double q_factor = 0.707; // Assume filter will be its default BUTTERWORTH and set Q to this   
        /// <summary>
        /// Only this value is parsed with the invariant culture; the others are whole numbers, so a
        /// decimal comma cannot change them.
        /// </summary>
        public float ramp_time_constant = float.Parse(pRamp_time_constant, CultureInfo.InvariantCulture); // Ramp-time constant, in seconds
        public float sample_rate = float.Parse(pSample_rate) * BandPassSettings.scale_factor; // Sample rate, in Hz




        public int slope; // Crossover filter order  
        public int type = 1;


        public BandPassSettings(double freq, double g, bool isHighPass, int order, bool b)
        {
            frequency = freq;
            gain = g;
            // The flag is stored inverted: high-pass gives 0 and low-pass gives 1.
            low_pass = isHighPass ? 0 : 1;
            slope = order;
            bypass = b;
        }
    }

}
