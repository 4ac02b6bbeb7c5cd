/*
 * Checks the cruncher's fixed-point coefficients by turning them back into values or frequency
 * responses and comparing them with the settings that produced them. Gain and dynamics are
 * compared with hand-worked constants. The parametric band and the high- and low-pass filters are
 * evaluated on the unit circle at a 48 kHz sample rate with System.Numerics.Complex. A last test
 * walks every DSP element the processor holds and checks that each variable gets an offset and
 * that no two resolved ones collide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Reflection;
using brareTro.Development;
using brareTro.Device;
using brareTro.Device.DspElements;
using Xunit;

namespace brareTro.Tests
{
    /// <summary>
    /// The cruncher's arithmetic, checked through the responses its coefficients give, and the
    /// offsets the processor resolves from DspConfig.xml.
    /// </summary>
    public class CruncherTests
    {
        private readonly Cruncher mCruncher = Cruncher.GetInstance();

        [Fact]
        public void GainIsQ19AndRoundTripsDownToTheMinus100Floor()
        {
            // 0 dB is unity, 2^19 in Q19; -100 dB gives 0, and 0 gives back -100, so the floor
            // round-trips.
            Assert.Equal(524288, mCruncher.CRUNCHER_Gain(0));
            Assert.Equal(-20, mCruncher.UNCRUNCH_Gain(mCruncher.CRUNCHER_Gain(-20)), 3);
            Assert.Equal(12, mCruncher.UNCRUNCH_Gain(mCruncher.CRUNCHER_Gain(12)), 3);
            Assert.Equal(0, mCruncher.CRUNCHER_Gain(-100));
            Assert.Equal(-100, mCruncher.UNCRUNCH_Gain(0));
        }

        [Fact]
        public void DynamicsBecomeRatioTimeConstantsAndHoldBlocks()
        {
            // 1 - 1/4 in Q23; 1 - exp(-16 / 480) and 1 - exp(-16 / 4800) in Q23; 100 ms is 300 blocks of 16.
            Assert.Equal(6291456, mCruncher.CRUNCHER_Compressor(mCruncher.C_RATIO, 4));
            Assert.Equal(275011, mCruncher.CRUNCHER_Compressor(mCruncher.C_ATTACK, 10));
            Assert.Equal(27915, mCruncher.CRUNCHER_Ducker(mCruncher.DUCKER_RELEASE, 100));
            Assert.Equal(300, mCruncher.CRUNCHER_Ducker(mCruncher.DUCKER_HOLDTIME, 100));
        }

        [Theory]
        [InlineData(1000, 1, 6)]
        [InlineData(4000, 0.5, -9)]
        public void ParametricBandHasItsGainAtItsCentre(double frequency, double bandwidth, double gainDb)
        {
            // Selectors 0 and 1 give the all-pass coefficients a and b, converted with 23 bits,
            // and selector 2 gives the band gain g, converted with 19 as in the Q19 gain scale.
            double a = mCruncher.CRUNCHER_ParaEQ(0, bandwidth, frequency, gainDb).FromCobraNet(23);
            double b = mCruncher.CRUNCHER_ParaEQ(1, bandwidth, frequency, gainDb).FromCobraNet(23);
            double g = mCruncher.CRUNCHER_ParaEQ(2, bandwidth, frequency, gainDb).FromCobraNet(19);
            // z1 is z^-1 on the unit circle for this frequency at 48 kHz.
            var z1 = Complex.Exp(new Complex(0, -2 * Math.PI * frequency / 48000));

            // The band is 1 + g(1 - A) around this second-order all-pass A, so where A is -1 the
            // response is 1 + 2g: +6 dB needs g near 0.498 and -9 dB needs g near -0.323.
            var allPass = (a + b * (1 + a) * z1 + z1 * z1) / (1 + b * (1 + a) * z1 + a * z1 * z1);

            Assert.Equal(gainDb, 20 * Math.Log10((1 + g * (1 - allPass)).Magnitude), 2);
        }

        [Fact]
        public void FiltersPassTheirBandAtTheSetGainAndBypassIsFlat()
        {
            // Low-pass passes DC at the set -6 dB and high-pass passes 24 kHz, the Nyquist point
            // where z1 is -1. At 4 kHz both read -9.01 dB, the set gain plus the 3.01 dB corner
            // drop.
            Assert.Equal(-6, Response(false, false, 0), 2);
            Assert.Equal(-6, Response(true, false, 24000), 2);
            // A 24 dB/octave Butterworth is 3 dB down at its corner.
            Assert.Equal(-9.01, Response(false, false, 4000), 2);
            Assert.Equal(-9.01, Response(true, false, 4000), 2);
            // With bypass set, the high-pass reads -6 dB at every frequency tried, from DC to
            // Nyquist.
            foreach (var frequency in new[] { 0, 4000, 12000, 24000 })
            {
                Assert.Equal(-6, Response(true, true, frequency), 2);
            }
        }

        /// <summary>
        /// The response in dB at the given frequency of a 4 kHz filter set to -6 dB, from its seven
        /// coefficients.
        /// </summary>
        private double Response(bool highPass, bool bypass, double frequency)
        {
            // c converts the coefficient at one selector with the given bit count, recomputing the
            // whole filter for each call.
            Func<int, int, double> c = (selector, bits) => mCruncher.CRUNCHER_HP_LP_Filter(
                selector, mCruncher.BUTTERWORTH_ORDER_24db, 4000, -6, highPass, bypass).FromCobraNet(bits);
            var z1 = Complex.Exp(new Complex(0, -2 * Math.PI * frequency / 48000));

            // K scales the whole response. Each of the two sections multiplies in (1 + C/2·z1)²
            // over 1 + A·z1 + B·z1², with A, B and C converted with 22 bits.
            Complex h = c(mCruncher.K, 23);
            foreach (var s in new[] { new[] { mCruncher.A_1, mCruncher.B_1, mCruncher.C_1 }, new[] { mCruncher.A_2, mCruncher.B_2, mCruncher.C_2 } })
            {
                h *= Complex.Pow(1 + c(s[2], 22) / 2 * z1, 2) / (1 + c(s[0], 22) * z1 + c(s[1], 22) * z1 * z1);
            }
            return 20 * Math.Log10(h.Magnitude);
        }

        [Fact]
        public void ProcessorResolvesEveryCoefficientAndNamesTheOutputMeters()
        {
            RecordingConnection.Install();
            var dsp = DspProcessor.GetInstance();
            var elements = new object[] { dsp.MatrixRouter, dsp.SineGen }.Concat(dsp.Mixer).Concat(dsp.Compressor).Concat(dsp.Ducker).Concat(dsp.Peq);

            // all holds every dsp_var and meter_var reached, and resolved keeps only those with a
            // mode.
            var all = elements.SelectMany(Vars).ToList();
            var resolved = all.Where(v => v.Mode != null).ToList();

            // No variable may keep offset -1, resolved or not. The 787 resolved (mode, offset)
            // pairs must all differ, since value tuples compare by both fields.
            Assert.DoesNotContain(all, v => v.Offset == -1);
            Assert.Equal(787, resolved.Count);
            Assert.Equal(resolved.Count, resolved.Distinct().Count());
            for (var i = 0; i < 8; i++)
            {
                // Compressor i's output meter offset must name output_meter_(i+1), so compressor 0
                // maps to output_meter_1.
                Assert.Equal("output_meter_" + (i + 1), dsp.GetOffsetName(dsp.Compressor[i].OutputMeter.offset));
            }
            // An unknown offset gives a message string, and unknown device or parameter names give
            // null.
            Assert.Equal("Offset 9999 was not found", dsp.GetOffsetName(9999));
            Assert.Null(mCruncher.CRUNCHER_FindDeviceParameterOffset("Sine", "phase"));
            Assert.Null(mCruncher.CRUNCHER_FindDeviceParameterMode("Sine 2", "gain"));
        }

        /// <summary>
        /// Every dsp_var and meter_var an element holds, in its fields, arrays and structs.
        /// </summary>
        private static IEnumerable<(string Mode, int Offset)> Vars(object o)
        {
            // dsp_var and meter_var are matched first and returned, so their own fields are not
            // walked.
            if (o is dsp_var v)
                return new[] { (v.mode, v.offset) };
            if (o is meter_var m)
                return new[] { (m.mode, m.offset) };
            // Arrays are walked item by item, with struct items coming in boxed.
            if (o is Array a)
                return a.Cast<object>().SelectMany(Vars);
            // Other objects are walked through their public instance fields whose type, or array
            // element type, lies in brareTro.Development. This keeps the walk off ints, strings
            // and other library types.
            return o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
                .Where(f => (f.FieldType.GetElementType() ?? f.FieldType).Namespace == "brareTro.Development")
                .SelectMany(f => Vars(f.GetValue(o)));
        }
    }
}
