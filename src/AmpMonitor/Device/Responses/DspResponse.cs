/*
 * Splits a raw DSP reply into segments ended by '\b' and turns each tab-ended entry inside them
 * into a DspMessage sent on DeviceMessageBus. The constructor reads each segment's element type
 * and channel from its first two characters and passes the rest to the Process method for that
 * type. That method cuts every entry into a three-character parameter, an optional fixed-width
 * index and a value, and sends one message per entry in the order they appear.
 */
using System;
using brareTro.Device;
using brareTro.Events;
using brareTro.Infrastructure;

namespace AmpMonitor.Device.Responses
{
    /// <summary>
    /// Parses a DSP response and publishes a message for each parameter it holds.
    /// </summary>
    public class DspResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DspResponse"/> class.
        /// </summary>
        /// <param name="response">The response.</param>
        public DspResponse(ResponseData response)
        {
            // Skips the first three characters; raw data shorter than three characters makes
            // Substring throw.
            var remaining = response.RawData.Substring(3);
            // With fewer than five characters left, the reply is ignored and nothing is sent.
            if (remaining.Length < 5)
            {
                return;
            }

            // Remove never yields null, so the loop ends only through the return below.
            while (remaining != null)
            {
                var terminator = remaining.IndexOf('\b');
                // A result of -1 means no '\b' is left, and 0 or 1 means the segment is shorter
                // than its two header characters. Either way parsing stops and any trailing text
                // is dropped.
                if (terminator <= 1)
                {
                    return;
                }

                // E.g. "41GAI3-2.5\t\b" gives type 4, channel 1 and element data "GAI3-2.5\t".
                // Convert.ToInt32 throws FormatException if a header character is not a digit.
                var channel = Convert.ToInt32(remaining.Substring(1, 1));
                var elementType = Convert.ToInt32(remaining.Substring(0, 1));
                var elementData = remaining.Substring(0, terminator).Remove(0, 2);
                // Drops the segment and its '\b', so the next pass starts at the next type digit.
                remaining = remaining.Remove(0, terminator + 1);

                // Types other than 0 to 5 match no case and send nothing; the router and sine
                // cases ignore the channel.
                switch (elementType)
                {
                    case 0:
                        ProcessDucker(channel, elementData);
                        break;
                    case 1:
                        ProcessCompressor(channel, elementData);
                        break;
                    case 2:
                        ProcessMixer(channel, elementData);
                        break;
                    case 3:
                        ProcessRouter(elementData);
                        break;
                    case 4:
                        ProcessParaEQ(channel, elementData);
                        break;
                    case 5:
                        ProcessSine(elementData);
                        break;
                }
            }
        }

        /// <summary>
        /// Processes the sine generator data.
        /// </summary>
        /// <param name="sineData">The sine data.</param>
        private void ProcessSine(string sineData)
        {
            var separator = sineData.IndexOf('\t');
            // The loop stops at a tab found at index 0, so an empty entry drops the rest, and text
            // after the last tab is never sent. Every Process method uses this same loop.
            while (separator > 0)
            {
                // E.g. "FRQ1000" gives Parameter "FRQ" and Value "1000"; an entry under three
                // characters makes Substring throw.
                var entry = sineData.Substring(0, separator);
                var message = new DspMessage(DSPType.Sine)
                    {
                        Parameter = entry.Substring(0, 3),
                        Value = entry.Substring(3, separator - 3)
                    };
                DeviceMessageBus.Send(message);
                // Removes the entry and its tab so IndexOf finds the next separator.
                sineData = sineData.Remove(0, separator + 1);
                separator = sineData.IndexOf('\t');
            }
        }

        /// <summary>
        /// Processes the router data.
        /// </summary>
        /// <param name="routerData">The router data.</param>
        private void ProcessRouter(string routerData)
        {
            var separator = routerData.IndexOf('\t');
            while (separator > 0)
            {
                var entry = routerData.Substring(0, separator);
                // Router entries hold a two-character Number: "SRC0312" gives SRC, 03, 12. Entries
                // under five characters throw.
                var message = new DspMessage(DSPType.Router)
                    {
                        Parameter = entry.Substring(0, 3),
                        Number = entry.Substring(3, 2),
                        Value = entry.Substring(5, separator - 5)
                    };
                DeviceMessageBus.Send(message);
                routerData = routerData.Remove(0, separator + 1);
                separator = routerData.IndexOf('\t');
            }
        }

        /// <summary>
        /// Processes the parametric equaliser data.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="eqData">The equaliser data.</param>
        private void ProcessParaEQ(int channel, string eqData)
        {
            var separator = eqData.IndexOf('\t');
            while (separator > 0)
            {
                var entry = eqData.Substring(0, separator);
                // Single-character band Number: "GAI3-2.5" gives GAI, 3, -2.5. This is the entry
                // layout ParametricEQ.EncodeControls writes, and the element number it writes
                // arrives here as the channel.
                var message = new DspMessage(DSPType.Parametric)
                    {
                        ChannelNumber = channel,
                        Parameter = entry.Substring(0, 3),
                        Number = entry.Substring(3, 1),
                        Value = entry.Substring(4, separator - 4)
                    };
                DeviceMessageBus.Send(message);
                eqData = eqData.Remove(0, separator + 1);
                separator = eqData.IndexOf('\t');
            }
        }

        /// <summary>
        /// Processes the compressor data.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="compressorData">The compressor data.</param>
        private void ProcessCompressor(int channel, string compressorData)
        {
            var separator = compressorData.IndexOf('\t');
            while (separator > 0)
            {
                var entry = compressorData.Substring(0, separator);
                // Compressor and ducker entries carry no Number; the value follows the
                // three-character parameter directly.
                var message = new DspMessage(DSPType.Compressor)
                    {
                        ChannelNumber = channel,
                        Parameter = entry.Substring(0, 3),
                        Value = entry.Substring(3, separator - 3)
                    };
                DeviceMessageBus.Send(message);
                compressorData = compressorData.Remove(0, separator + 1);
                separator = compressorData.IndexOf('\t');
            }
        }

        /// <summary>
        /// Processes the ducker data.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="duckerData">The ducker data.</param>
        private void ProcessDucker(int channel, string duckerData)
        {
            var separator = duckerData.IndexOf('\t');
            while (separator > 0)
            {
                var entry = duckerData.Substring(0, separator);
                // Same split as the compressor, published as DSPType.Ducker.
                var message = new DspMessage(DSPType.Ducker)
                    {
                        ChannelNumber = channel,
                        Parameter = entry.Substring(0, 3),
                        Value = entry.Substring(3, separator - 3)
                    };
                DeviceMessageBus.Send(message);
                duckerData = duckerData.Remove(0, separator + 1);
                separator = duckerData.IndexOf('\t');
            }
        }

        /// <summary>
        /// Processes the mixer data.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="mixerData">The mixer data.</param>
        private void ProcessMixer(int channel, string mixerData)
        {
            var separator = mixerData.IndexOf('\t');
            while (separator > 0)
            {
                var entry = mixerData.Substring(0, separator);
                // Same three-plus-one split as the parametric EQ; entries under four characters
                // throw.
                var message = new DspMessage(DSPType.Mixer)
                    {
                        ChannelNumber = channel,
                        Parameter = entry.Substring(0, 3),
                        Number = entry.Substring(3, 1),
                        Value = entry.Substring(4, separator - 4)
                    };
                DeviceMessageBus.Send(message);
                mixerData = mixerData.Remove(0, separator + 1);
                separator = mixerData.IndexOf('\t');
            }
        }
    }
}
