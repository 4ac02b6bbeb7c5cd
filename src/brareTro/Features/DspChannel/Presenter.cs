/*
 * Polls one DSP channel's meters. Initialize must run first: it creates the model, fetches the
 * shared DspProcessor and starts a 500 ms poller, which is closed when the presenter is disposed.
 * Each poll starts a task that requests the ducker input and key meters and the compressor region.
 */
using System.Threading;
using System.Threading.Tasks;
using brareTro.Device.DspElements;
using brareTro.Infrastructure;

namespace brareTro.Features.DspChannel
{
    public partial class Presenter : AbstractPresenter<Model, View>
    {
        DspProcessor mDSPProcessor;

        readonly AutoResetEvent mReadWait = new AutoResetEvent(false);
        readonly int mReadWaitTime = 100;

        ActionPoller mPoller;

        public void Initialize(int channel)
        {
            Model = new Model(channel);
            mDSPProcessor = DspProcessor.GetInstance();

            mPoller = new ActionPoller(ReadValues, 500);
            mPoller.SetStateToExecute();
            Disposed += () => mPoller.SetStateToClose();
        }

        void ReadValues()
        {
            new Task(() =>
                         {
                             // Channels are numbered from 1, so channel 1 reads array index 0.
                             int chIdx = Model.ChannelNumber - 1;

                             mDSPProcessor.Ducker[chIdx].ReadInputMeter();
                             mDSPProcessor.Ducker[chIdx].ReadKeyMeter();
                             mDSPProcessor.Compressor[chIdx].ReadRegion();
                         }).Start();
        }

        void Wait()
        {
            // Blocks for up to mReadWaitTime milliseconds, or until mReadWait is signalled.
            mReadWait.WaitOne(mReadWaitTime);
        }
    }
}
