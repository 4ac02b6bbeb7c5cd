/*
 * Runs the main DSP page: it repeatedly reads the output meters of eight compressor channels in
 * the background and opens the feature dialogs. An ActionPoller calls ReadValues, which starts a
 * task that reads each channel in turn. The poller is set to skip while a dialog call runs and is
 * closed when the presenter is disposed.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DspProcessor = brareTro.Device.DspElements.DspProcessor;
using Mixer = brareTro.Device.DspElements.Mixer;
using Params = brareTro.Device.DspElements.MixerParameter;

//maindsp presenter

namespace brareTro.Features.MainDspPage
{
    public class Presenter : brareTro.Infrastructure.AbstractPresenter<Model, View>
    {
        /// <summary>
        /// Compressors are read at indices 0 to 7, while the dialog methods pass the channels as 1
        /// to 8.
        /// </summary>
        private const int NumberOfChannels = 8;

        /// <summary>
        /// Upper bound in milliseconds on the pause after each read, so one pass over eight
        /// channels can take about 880 ms.
        /// </summary>
        private const int ReadWaitTime = 110;

        private readonly brareTro.Infrastructure.ActionPoller mPoller;
        private readonly AutoResetEvent mReadWait;

        public Presenter()
        {
            mReadWait = new AutoResetEvent(false);
            Model = new Model();
            mPoller = new brareTro.Infrastructure.ActionPoller(ReadValues, 1000);
            mPoller.SetStateToExecute();
            // Closing the poller on Disposed stops meter reads once the presenter is gone.
            Disposed += () => mPoller.SetStateToClose();

        }

        private void ReadValues()
        {
            var dspProcessor = DspProcessor.GetInstance();

            // ReadValues returns at once; the reads and waits run on a separate task, so the
            // caller is not held for the whole pass.
            new Task(() =>
            {
               foreach (var x in Enumerable.Range(0, NumberOfChannels))
               {
                  dspProcessor.Compressor[x].ReadOutputMeters();
                  mReadWait.WaitOne(ReadWaitTime);
               }

            }).Start();          
        }


       private void ProtectedPresenterShow(string viewToShow)
       {
          // Polling is set to skip before the dialog call and back to execute after it returns.
          mPoller.SetStateToSkip();
          brareTro.Infrastructure.Presenters.ShowDialog(viewToShow);
          mPoller.SetStateToExecute();
       }

       private void ProtectedPresenterShow(string viewToShow, int channel)
       {
          mPoller.SetStateToSkip();
          brareTro.Infrastructure.Presenters.ShowDialog(viewToShow, channel);
          mPoller.SetStateToExecute();
       }

       public void OnShowSine()
       {
          ProtectedPresenterShow("TestTone");
       }

       public void OnShowRouter()
       {
          ProtectedPresenterShow("MatrixRouter");
       }

       public void OnShowChannel1()
       {
          ProtectedPresenterShow("DspChannel", 1);
       }

       public void OnShowChannel2()
       {
          ProtectedPresenterShow("DspChannel", 2);
       }

       public void OnShowChannel3()
       {
          ProtectedPresenterShow("DspChannel", 3);
       }

       public void OnShowChannel4()
       {
          ProtectedPresenterShow("DspChannel", 4);
       }

       public void OnShowChannel5()
       {
          ProtectedPresenterShow("DspChannel", 5);
       }

       public void OnShowChannel6()
       {
          ProtectedPresenterShow("DspChannel", 6);
       }

       public void OnShowChannel7()
       {
          ProtectedPresenterShow("DspChannel", 7);
       }

       public void OnShowChannel8()
       {
          ProtectedPresenterShow("DspChannel", 8);
       }
    }
}
