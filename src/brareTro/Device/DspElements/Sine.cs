/*
 * A sine-wave DSP element that holds a gain and a frequency and turns them through the Cruncher
 * singleton into raw values stored in gen. DumpDSPData crunches both values and writes two
 * combined address/value words into a dump array. CrunchGain and CrunchFrequency each crunch one
 * value and send it as an HMI set command through CommandBus. EncodeControls writes a text record
 * of the current settings.
 */
using System;
using brareTro.Development;
using brareTro.Device.Commands;
using brareTro.Infrastructure;

namespace brareTro.Device.DspElements
{
	public class Sine : Common
	{
		public Sine()
		{
			SetDefaults();
		}

		private void SetDefaults()
		{
			Gain = -20.0;
			Freq = 1000.0;
		}

		public virtual double Gain { get; set; }

		public virtual double Freq { get; set; }

		/// <summary>
		/// Writes gain at loc and frequency at loc+1, then returns the next free index so further
		/// elements can continue from it; the array needs two free slots from loc.
		/// </summary>
		public int DumpDSPData(ref long[] dspDump, int loc)
		{
			// Refreshes both gen values from the current Gain and Freq before they are dumped.
			CrunchAll();
			var gainOffset = GetHmiAddress(gen.gain.offset, gen.gain.mode);
			dspDump[loc++] = ByteSwapCombine(gainOffset, gen.gain.val);

			var freqOffset = GetHmiAddress(gen.omega.offset, gen.omega.mode);
			dspDump[loc++] = ByteSwapCombine(freqOffset, gen.omega.val);
			return loc;
		}

		int mDeviceID = 5;

		/// <summary>
		/// With the defaults, the record is "51GAI-20\tFRQ1000\t\b"; it fills one slot and returns
		/// idx+1.
		/// </summary>
		public int EncodeControls(ref string[] dspControls, int idx)
		{
			string t1 = mDeviceID + "1";
			String t = t1 + "GAI" + Gain + "\t";
			t += ("FRQ" + Freq + "\t");
			t += ("\b");
			dspControls[idx] = t;

			idx++;

			return idx;
		}

		private void CrunchAll()
		{
			var crunch = Cruncher.GetInstance();

			gen.gain.val = crunch.CRUNCHER_SineWaveGenerator(crunch.SINEWAVE_GAIN, Gain);
			gen.omega.val= crunch.CRUNCHER_SineWaveGenerator(crunch.SINEWAVE_FREQ, Freq);
			
		}

		public void CrunchGain()
		{
			var crunch = Cruncher.GetInstance();

			gen.gain.val= crunch.CRUNCHER_SineWaveGenerator(crunch.SINEWAVE_GAIN, Gain);
			SendDSPCommand(gen.gain.offset, gen.gain.mode, gen.gain.val);
		}

		public void CrunchFrequency()
		{
			var crunch = Cruncher.GetInstance();
			gen.omega.val = crunch.CRUNCHER_SineWaveGenerator(crunch.SINEWAVE_FREQ, Freq);
			SendDSPCommand(gen.omega.offset, gen.omega.mode, gen.omega.val);
		}

		private void SendDSPCommand(int offset, string mode, int value)
		{
			// The command text is the HMI mode name, then the offset, then the crunched value,
			// separated by spaces.
			var command = string.Format("{0} {1} {2}", GetMode(mode), offset, value);

			CommandBus.Execute(new SimpleHmiSetCommand(command));
		}

		private string GetMode(string mode)
		{
			// "rw" in any letter case selects the read-write command; any other mode string
			// selects the read-only one.
			if (mode.ToLowerInvariant() == "rw")
				return "controlRWValue";
			return "controlROValue";
		}

		/// <summary>
		/// Holds the offset, mode and last crunched value for gain and omega; the dump path and the
		/// send paths both read it.
		/// </summary>
		public generator_t gen;

	}
}
