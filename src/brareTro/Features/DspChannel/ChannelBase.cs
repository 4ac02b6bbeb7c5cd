/*
 * Stores the channel number given to a derived view, and that number minus one as ChannelIndex, so
 * channel 1 indexes element 0 of zero-based arrays.
 */
using brareTro.Device.DspElements;
using brareTro.Infrastructure;

namespace brareTro.Features.DspChannel
{
    public abstract class ChannelBase
    {
        public ChannelBase(int channel)
        {
            ChannelNumber = channel;
            ChannelIndex = channel - 1;
        }

        public int ChannelNumber
        {
            get;
            private set;
        }

        public int ChannelIndex
        {
            get;
            private set;
        }
    }
}
