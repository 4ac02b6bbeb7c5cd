/*
 * Drives the shared DspProcessor singleton and its feature models against a RecordingConnection.
 * The tests check the exact command text each setting produces, that meter replies reach the lamp
 * values, and that a preset image round-trips. Each test installs a fresh recording connection
 * first, so its Sent list holds only that test's commands. The DSP objects themselves are shared,
 * so values one test sets are still there when another runs. Expected commands are built with Set,
 * which looks up each coefficient's offset, so only the crunched values are written out in the
 * tests.
 */
using AmpMonitor.Device.Responses;
using brareTro.Device;
using brareTro.Device.DspElements;
using brareTro.Model;
using Xunit;

namespace brareTro.Tests
{
    /// <summary>
    /// DSP settings going out as HMI sets, meter replies coming in, and presets both ways.
    /// </summary>
    public class DspChannelTests
    {
        /// <summary>
        /// One instance serves every test, so fields written here outlive the test that wrote them.
        /// </summary>
        private readonly DspProcessor mDsp = DspProcessor.GetInstance();

        /// <summary>
        /// The set command for a coefficient, at its offset in DspConfig.xml.
        /// </summary>
        private static string Set(string path, string name, int value)
        {
            // Builds the text in the same form RecordingConnection records it: prefix 11, the
            // command name, then the offset and the value separated by spaces, so a threshold of
            // 165794 becomes 11controlRWValue, its offset, then 165794.
            return string.Format("11controlRWValue {0} {1}", Cruncher.GetInstance().CRUNCHER_FindDeviceParameterOffset(path, name), value);
        }

        [Fact]
        public void ChannelSettingsSendTheirCrunchedValues()
        {
            var sent = RecordingConnection.Install().Sent;
            // Index 1 matches the names ending in 2 (Compressor 2, Ducker 2, Mixer 2), and band
            // index 2 of this equalizer matches Parametric 2 3.
            var compressor = mDsp.Compressor[1];
            var ducker = mDsp.Ducker[1];
            var mixer = mDsp.Mixer[1];
            var peq = mDsp.Peq[1];

            compressor.EThreshold = -10;
            compressor.Update(CompressorParameter.Threshold);
            ducker.eDepth = -20;
            ducker.Update(DuckerParameter.Depth);
            mixer.posA = mixer.posB = -100;
            mixer.posMix = -88;
            mixer.muteMix = true;
            // Updating the mix with mute set sends 0 to both input sends; clearing mute and
            // updating again sends 524288 to both, the second pair in the expected list.
            mixer.Update(MixerParameter.Mix, true);
            mixer.muteMix = false;
            mixer.Update(MixerParameter.Mix, true);
            peq.eBW[2] = 1;
            peq.eFreq[2] = 1000;
            peq.eGain[2] = 6;
            // One Gain update on a band sends all three of its coefficients, a, b and g, in that
            // order.
            peq.Update(ParametricParameter.Gain, 2, true);
            peq.eFreq[8] = 80;
            peq.eGain[8] = 0;
            peq.eByp[0] = false;
            // One HP update sends seven values: k, then a, b and c for each of two stages.
            peq.Update(FilterParameter.HP, true);

            const string Mix = "Ducking/Mixer 2", Band = "EQ/Parametric 2 3", Hp = "EQ/HP 2";
            Assert.Equal(new[]
            {
                Set("Compressor/Compressor 2/Compressor", "threshold", 165794),
                Set("Ducking/Ducker 2/Ducker", "dsp_depth", 52428),
                Set(Mix, "input_1_output_1_send", 0), Set(Mix, "input_2_output_1_send", 0),
                Set(Mix, "input_1_output_1_send", 524288), Set(Mix, "input_2_output_1_send", 524288),
                Set(Band, "a", 7645995), Set(Band, "b", -8316842), Set(Band, "g", 260902),
                Set(Hp, "k", 8274613), Set(Hp, "a_1", -8307773), Set(Hp, "b_1", 4113924), Set(Hp, "c_1", -8388608),
                Set(Hp, "a_2", -8354667), Set(Hp, "b_2", 4160821), Set(Hp, "c_2", -8388608)
            }, sent);
        }

        [Fact]
        public void TestToneSendsOmegaAndGain()
        {
            var sent = RecordingConnection.Install().Sent;
            var sine = mDsp.SineGen;

            sine.Freq = 1000;
            sine.CrunchFrequency();
            sine.Gain = -6;
            sine.CrunchGain();

            // 2 x 1000 / 48000 in Q23, and -6 dB in Q19.
            Assert.Equal(new[] { Set("Sine", "omega", 349525), Set("Sine", "gain", 262766) }, sent);
        }

        [Fact]
        public void MatrixRouterSetsAnOutput()
        {
            var sent = RecordingConnection.Install().Sent;
            var model = new Features.MatrixRouter.Model();

            // Sets output 5 to input 3, which sends a single output_select_5 command and also
            // stores 3 for GetOutputValue to read back.
            model.SetOutput(5, 3);

            Assert.Equal(new[] { Set("25x32 Router", "output_select_5", 3) }, sent);
            Assert.Equal(3, model.GetOutputValue(5));
        }

        [Fact]
        public void MeterRepliesLightTheLamps()
        {
            RecordingConnection.Install();
            var cruncher = Cruncher.GetInstance();
            var main = new Features.MainDspPage.Model();
            var channel = new Features.DspChannel.Model(2);

            // With the 13.5 dB meter offset, -30 dB reads -16.5 (Green) and -20 dB reads -6.5 (Yellow).
            MeterReply(mDsp.Compressor[2].OutputMeter.offset, cruncher.CRUNCHER_Gain(-30));
            // Each reply is built as the device would send it and handled by HmiResponse, which
            // the assertions expect to reach the page and channel models created above.
            MeterReply(mDsp.Ducker[1].meter_input.offset, cruncher.CRUNCHER_Gain(-20));
            // A region reading of 2 is expected to light Above only, leaving Knee and Below off.
            MeterReply(mDsp.Compressor[1].Region.offset, 2);

            Assert.Equal(TriStateEnum.Green, main.ChannelLed[2].Value);
            Assert.Equal(TriStateEnum.Yellow, channel.Ducker.InputMeter.Value);
            Assert.Equal(new[] { TriStateEnum.Green, TriStateEnum.Off, TriStateEnum.Off },
                new[] { channel.Compressor.Above.Value, channel.Compressor.Knee.Value, channel.Compressor.Below.Value });
        }

        /// <summary>
        /// The device's answer to "10controlROValue offset": name, one argument, length, data.
        /// </summary>
        private static void MeterReply(int offset, int reading)
        {
            // The reply uses fixed-width fields: the name padded to 24 characters, the argument
            // count 1, the offset padded to 20, then a three-digit length of 50 plus the reading's
            // digit count, so a reading of 12345 gives 055, then a space and the reading.
            var data = reading.ToString();
            new HmiResponse(new ResponseData("1" + "controlROValue".PadRight(24) + "1" + offset.ToString().PadRight(20) + (50 + data.Length).ToString("000") + " " + data));
        }

        [Fact]
        public void PresetImageCarriesItsSizesAndItsControlsRestoreTheSettings()
        {
            RecordingConnection.Install();
            new Features.Preset.Model();
            SetPresetFields(-12, 250, true, 1200, 4, 440);

            // The returned image is text whose first 4 characters hold the DSP word count and the
            // next 4 the length of the control block.
            var image = mDsp.SendDspPreset(0, PresetSendType.SendToSocket);
            int dspWords = int.Parse(image.Substring(0, 4)), controlLength = int.Parse(image.Substring(4, 4));
            // Controls follow a 256-character header and the DSP words at 16 characters each,
            // rounded up to a whole 256 block: 442 words give 7072, which rounds up to 7168, so
            // the controls start at 7424.
            var controls = image.Substring(256 + (dspWords * 16 + 255) / 256 * 256, controlLength);
            // Overwriting every field before replaying the controls shows the checked values come
            // back from the image, not from leftover state.
            SetPresetFields(0, 100, false, 1000, 1, 1000);
            // The 401 prefix hands the control block to DspResponse as a reply, which is expected
            // to restore the values written before SendDspPreset.
            new DspResponse(new ResponseData("401" + controls));

            // Router 32 words, 8 channels of 2 mixer, 5 compressor, 6 ducker and 38 EQ words, sine 2; 166 amp records.
            Assert.Equal((442, 166, "preset", 0), (dspWords, int.Parse(image.Substring(8, 4)), image.Substring(12, 6), image.Length % 256));
            Assert.Equal((-12.0, 250.0, true, 1200.0, true, 4, 440.0),
                (mDsp.Compressor[2].EThreshold, mDsp.Ducker[2].eHoldTime, mDsp.Mixer[2].muteB, mDsp.Peq[2].eFreq[3], mDsp.Peq[2].eByp[1], mDsp.MatrixRouter.output_select[6].val, mDsp.SineGen.Freq));
        }

        /// <summary>
        /// Writes the seven fields the preset test checks; mute sets both the mixer's muteB and the
        /// equalizer's bypass flag at index 1.
        /// </summary>
        private void SetPresetFields(double threshold, double holdTime, bool mute, double frequency, int input, double toneFrequency)
        {
            mDsp.Compressor[2].EThreshold = threshold;
            mDsp.Ducker[2].eHoldTime = holdTime;
            mDsp.Mixer[2].muteB = mute;
            mDsp.Peq[2].eFreq[3] = frequency;
            mDsp.Peq[2].eByp[1] = mute;
            mDsp.MatrixRouter.output_select[6].val = input;
            mDsp.SineGen.Freq = toneFrequency;
        }
    }
}
