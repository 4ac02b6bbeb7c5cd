/*
 * Backs the test-tone feature. The model connects its Frequency and Gain view properties to the
 * sine generator held by the DspProcessor singleton. On construction it copies the generator's
 * current frequency and gain into the view. When a view value changes, its callback writes the
 * value back to the generator and calls the matching Crunch method.
 */
using brareTro.Device.DspElements;
using brareTro.Infrastructure;

namespace brareTro.Features.TestTone
{
    public class Presenter : AbstractPresenter<Model, View>
    {
        public Presenter()
        {
            Model = new Model();
        }
    }

    public class Model
    {
        public Model()
        {
            Frequency = new ViewProperty<double>(SetFrequency);
            Gain = new ViewProperty<double>(SetGain);
            // LoadValues must run after both properties are created, or it dereferences null.
            LoadValues();
        }

        public virtual ViewProperty<double> Frequency { get; private set; }

        public virtual ViewProperty<double> Gain { get; private set; }

        void LoadValues()
        {
            Sine sine = DspProcessor.GetInstance().SineGen;
            Frequency.UpdateValue = sine.Freq;
            Gain.UpdateValue = sine.Gain;
        }

        /// <summary>
        /// The sine generator is fetched again on each call, so the callback always acts on the
        /// singleton's current SineGen.
        /// </summary>
        void SetFrequency()
        {
            Sine sine = DspProcessor.GetInstance().SineGen;
            sine.Freq = Frequency.Value;
            sine.CrunchFrequency();
        }

        void SetGain()
        {
            Sine sine = DspProcessor.GetInstance().SineGen;
            sine.Gain = Gain.Value;
            sine.CrunchGain();
        }
    }
}
