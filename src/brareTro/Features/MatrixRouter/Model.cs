/*
 * Reads and sets matrix router output selections on the DspProcessor singleton.
 */
using System;
using System.Reactive.Linq;
using brareTro.Infrastructure;
using brareTro.Device.DspElements;
using brareTro.Events;

namespace brareTro.Features.MatrixRouter
{
    public class Model
    {
        public Model()
        {
            DeviceMessageBus.AsObservable<DspMessage>().Do(Handle).Subscribe();
        }

        private void Handle(DspMessage info)
        {
        }

        public void SetOutput(int output, int input)
        {
            DspProcessor.GetInstance().MatrixRouter.Update(output, input, true);
        }

        public int GetOutputValue(int output)
        {
            // Output numbers start at 1 here, so output 1 reads output_select[0]; SetOutput passes
            // its number on unchanged.
            output--;
            return DspProcessor.GetInstance().MatrixRouter.output_select[output].val;
        }
    }
}
