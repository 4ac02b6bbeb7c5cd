/*
 * Parses a device reply that carries attenuation levels for several channels and publishes one
 * AttenuationMessage per channel on DeviceMessageBus. A two-character code at offsets 3 and 4
 * selects the channel count. The data after offset 5 is passed through SwapBytes and then read as
 * two-character fields. Each field is converted into a raw level and a decibel value.
 */
using brareTro.Events;
using brareTro.Infrastructure;

namespace AmpMonitor.Device.Responses
{
    public class AttenuationResponse : ParseBase
    {
        private readonly int responseSize = 5;
        private readonly int byteCount = 2;

        public AttenuationResponse(ResponseData response)
        {
            // A reply shorter than five characters has no channel code, so nothing is published.
            if (response.RawData.Length < responseSize)
            {
                return;
            }

            string channelCountChar = response.RawData.Substring(3,byteCount);
            string rest = response.RawData.Substring(5);
            string swapped = SwapBytes(rest);

            int count = GetChannelCount(channelCountChar);
            // Channel c reads the field at c*2; for example, code "0C" gives 4 channels read from
            // offsets 0, 2, 4 and 6 of swapped.
            for (int c = 0; c < count; c++)
            {
                int attenuation = ConvertFrom(swapped.Substring(c * byteCount, byteCount));
            
                var message = new AttenuationMessage
                          {
                              CurrentModule = ChannelToModule(c),
                              Channel = ChannelToModuleChannel(c),
                              Decible = LevelToDecibles(attenuation),
                              RawValue = attenuation
                          };

                DeviceMessageBus.Send(message);
            }
        }

        /// <summary>
        /// Maps the code to a channel count: 0F→8, 0E→6, 0C→4, 08→2. An empty or unlisted code
        /// gives 0, so the constructor sends no messages.
        /// </summary>
        private int GetChannelCount(string channel)
        {
            int count = 0;
            if (string.IsNullOrEmpty(channel))
            {
                return 0;
            }

            switch (channel)
            {
                case "0F":
                    count = 8;
                    break;
                case "0E":
                    count = 6;
                    break;
                case "0C":
                    count = 4;
                    break;
                case "08":
                    count = 2;
                    break;

            }

            return count;
        }
    }
}
