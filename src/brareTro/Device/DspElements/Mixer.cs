using System;
using System.Windows;
using System.Runtime.CompilerServices;


using brareTro.Development;
using brareTro.Infrastructure;

namespace brareTro.Device.DspElements
{
    // Represents a single mixer.
    public class Mixer : Common 
    {
        private int mDeviceID = 2;

        private readonly int elementNumber; // Each mixer has a number, used when encoding its controls.

		public dsp_var hold_count;
		public dsp_var input_1_output_1_send;
		public dsp_var input_2_output_1_send;

		public dsp_var output_clip;


		public dsp_var ramp;

        private bool mNoSend = false;


        public Mixer(int controlIndex)
        {
            elementNumber = controlIndex;
            SetDefaults();
        }

        #region Input properties (DataBinding updates these)
        public virtual double posA { get; set; }
        public virtual double posB { get; set; }
        public virtual double posMix { get; set; }
        public virtual bool muteA { get; set; }
        public virtual bool muteB { get; set; }
        public virtual bool muteMix { get; set; }
        public virtual bool soloA { get; set; }
        public virtual bool soloB { get; set; }
        #endregion

        private void SetDefaults()
        {
            posA = -100;
            posB = -100;
            posMix = -88;

            muteA = false;
            muteB = false;
            muteMix = false;
            soloA = false;
            soloB = false;
        }

        /// <summary>
        /// Writes two entries starting at loc and returns the next free index; dspDump needs room
        /// for loc+1.
        /// </summary>
        public int DumpDSPData(ref long[] dspDump, int loc)
        {
        	// Gains are recalculated first so the dump holds values for the current fader, mute
        	// and solo settings.
        	CrunchAll();
        	
        	// Add address portion...
        	int hmiAddress;
        	hmiAddress = GetHmiAddress(input_1_output_1_send.offset, input_1_output_1_send.mode);
			dspDump[loc++] = ByteSwapCombine(hmiAddress, input_1_output_1_send.val);
        	
        	hmiAddress = GetHmiAddress(input_2_output_1_send.offset, input_2_output_1_send.mode);
			dspDump[loc++] = ByteSwapCombine(hmiAddress, input_2_output_1_send.val);
        	return loc;
        }

        public int EncodeControls(ref string[] dspControls, int idx)
        {
            string line;

            // The line starts with the device ID and element number joined with no separator, e.g.
            // 2 and 5 give "25".
            line = mDeviceID + "" + elementNumber;
            line += "MUT1" + (muteA ? 1 : 0) + "\u0009";
            line += "MUT2" + (muteB ? 1 : 0) + "\u0009";
            line += "MUT3" + (muteMix ? 1 : 0) + "\u0009";
            line += "SLO1" + (soloA ? 1 : 0) + "\u0009";
            line += "SLO2" + (soloB ? 1 : 0) + "\u0009";
            // Casting to int drops any fraction of the fader position, so -88.7 is written as -88.
            line += "SLR1" + (int)posA + "\u0009";
            line += "SLR2" + (int)posB + "\u0009";
            line += "SLR3" + (int)posMix + "\u0009";
            
            // Each field ends in a tab and the whole line ends in a backspace character.
            dspControls[idx] = line + "\u0008";
            idx++;
            
            return idx;
        }

		private void CrunchAll() {
            // mNoSend (false) is the send flag, so dumping only recomputes the sends.
            Update(MixerParameter.Input1, mNoSend);
            Update(MixerParameter.Input2, mNoSend);
            Update(MixerParameter.Mix, mNoSend);
		
		}

        private int BoolToMixerInt(bool value)
        {
            // The result is inverted: true gives 0 and false gives 1.
            return value ? 0 : 1;
        }

        private int BoolToSoloInt(bool value)
        {
            return value ? 1 : 0;
        }

        private int GetOutGain1(double position)
        {
			Cruncher c = Cruncher.GetInstance();

			// Mute if other side is the only one soloed...	
			//Pre-solo = When NO channel (in bank/matrix) is in Solo mode:
			// When this is true, mixer outputs are routed from either A or B buses
			//       (turned on/off based on the channel’s MUTE button)

			// Post-solo = When one or more channel is in Solo mode:
			// When any one channel is in solo mode, consider the mixer post-solo - mixer output 
			// no longer controlled by MUTE but is tied to its SOLO button...
			int onoff1;
			// If only B is soloed, input 1 stays silent even when A is unmuted; this rule takes
			// precedence over all the others.
			if (soloB && !soloA) onoff1 = 0;	// only our b is soloed, so silence ours..
			else if (muteMix) onoff1 = 0;	// if we're muted, be sure we stay that way

			else if (soloA) onoff1 = 1;	// we have solo, so be sure we are on...	
			else if (!soloA && !muteA) onoff1 = 1;	// not solo, but not muted, so be sure we are on...

			else onoff1 = 0;

			return onoff1 * c.CRUNCHER_Gain(position);
        }


        private int GetOutGain2(double position)
        {
			Cruncher c = Cruncher.GetInstance();

			int onoff2;
			if (soloA && !soloB) onoff2 = 0;		// only our a is soloed, so silence ours..
			else if (muteMix) onoff2 = 0;	// if we're muted, be sure we stay that way
			else if (soloB) onoff2 = 1;
			else if (!soloB && !muteB) onoff2 = 1;	// not solo, but not muted, so be sure we are on...
			else onoff2 = 0;

			return onoff2 * c.CRUNCHER_Gain(position);
        }

		public void Update(MixerParameter parameter, bool sendToDevice)
		{
			// Move Slider position line to allow top (-12dB) as full output: 
			//add 12dB to position value from Slider, so that 12db = 0dB. Then solve for Mix and Gain seperated to get dB.
			// Gain = posMix + posAB
			// Lost 12dB in translation so - 100 for not hearing when offline

			double gainA = (posA * -1 - 100);
			double gainB = (posB * -1 - 100);
			// The +12 shifts the mix fader so its top (-12) counts as 0 dB, e.g. posMix -88 gives
			// 88+12-100 = 0.
			double gainMix = (posMix * -1 + 12 - 100);

			// Will end up as a positive number! Go back to -dB
			double gain1 = gainA + gainMix; 
			// Faders are negative, so flipping the sign and subtracting 100 gives gain counted
			// down from 0; at defaults gainA is 0 and gain1 is 0 + 0 = 0.
			double gain2 = gainB + gainMix; 

			int gainOut1, gainOut2;
			gainOut1 = GetOutGain1(gain1);
			gainOut2 = GetOutGain2(gain2);
			
			switch (parameter)
			{
				case MixerParameter.Input1:
					input_1_output_1_send.val = gainOut1;
					if (sendToDevice == true)
						SendDSPCommand(input_1_output_1_send.offset, input_1_output_1_send.mode, input_1_output_1_send.val);
					break;
				case MixerParameter.Input2:
					input_2_output_1_send.val = gainOut2;
					if (sendToDevice == true)
						SendDSPCommand(input_2_output_1_send.offset, input_2_output_1_send.mode, input_2_output_1_send.val);
					break;
				case MixerParameter.Mix:
					// A change to Mix affects both inputs, so both sends are recalculated and
					// sent.
					input_1_output_1_send.val = gainOut1;
					input_2_output_1_send.val = gainOut2;
					if (sendToDevice == true)
					{
						SendDSPCommand(input_1_output_1_send.offset, input_1_output_1_send.mode, input_1_output_1_send.val);
						SendDSPCommand(input_2_output_1_send.offset, input_2_output_1_send.mode, input_2_output_1_send.val);
					}
					break;
			}
		}

		private void SendDSPCommand(int offset, string mode, int value) 
		{
			string command_string = string.Format("{0} {1} {2}", GetMode(mode), offset, value);
			CommandBus.Execute(new Commands.SimpleHmiSetCommand(command_string));
		}

		string GetMode(string mode)
		{
			// Any mode other than "rw", compared without regard to case, is sent as a read-only
			// control.
			if (mode.ToLowerInvariant() == "rw") return "controlRWValue";
			return "controlROValue";
		}
    }
}
