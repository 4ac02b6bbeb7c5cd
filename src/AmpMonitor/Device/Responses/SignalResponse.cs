/*
 * Parses a signal response from its raw string and sends one ModuleSignalMessage per active module
 * on DeviceMessageBus.
 */
using brareTro.Events;
using brareTro.Infrastructure;
using brareTro.Model;

namespace AmpMonitor.Device.Responses
{
    public class SignalResponse : ParseBase
    {
        private int mDataPosition = 5; // 5th byte 
        private int mLengthPosition = 3; // 3rd byte
        private int mLengthSize = 2; // 3rd and 4th byte
        public SignalResponse(ResponseData response)
        {
            // The two characters at index 3 give the payload length, and the payload starts at
            // index 5. Both are taken as substrings of RawData.
            int length = ConvertFrom(response.RawData.Substring(mLengthPosition, mLengthSize));
            ParseSignalResponse(response.RawData.Substring(mDataPosition, length));
        }

        private void ParseSignalResponse(string signalResponse)
        {
            // Swap the bytes
            string data = SwapBytes(signalResponse);
            var activeModules = new ActiveModules(ConvertFrom(data.Substring(0, 2)));

            // Runs module indices from 0 up to the active count. Each message receives the whole
            // swapped data and the ActiveModules set.
            for (int i = 0; i < activeModules.GetTotalActiveModules(); i++ )
            {
                var message = new ModuleSignalMessage(data, (Module)i, activeModules);
                DeviceMessageBus.Send(message);
            }
        }
    }
}
