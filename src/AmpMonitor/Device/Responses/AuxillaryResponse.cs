/*
 * Turns an auxiliary reply into an AuxillaryMessage and sends it on DeviceMessageBus.
 */
using System;
using brareTro.Events;
using brareTro.Infrastructure;

namespace AmpMonitor.Device.Responses
{
    public class AuxillaryResponse
    {
        public AuxillaryResponse(ResponseData response)
        {
            var message = new AuxillaryMessage
                              {
                                  Command = Convert.ToInt32(response.RawData.Substring(1, 3)),
                                  Data = response.RawData.Substring(4, response.RawData.Length - 4).TrimEnd()
                              };

            DeviceMessageBus.Send(message);

        }
    }
}
