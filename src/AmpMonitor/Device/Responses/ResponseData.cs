/*
 * Splits one response string from the device into its parts: the raw text, a copy with trailing
 * whitespace trimmed, a one-character command type, a three-character signal type, and the text
 * between dollar signs.
 */
using System;

namespace AmpMonitor.Device.Responses
{
    public class ResponseData
    {
        public ResponseData(string commandStream)
        {
            // Strings shorter than three characters leave every property null.
            if (commandStream.Length >= 3)
            {
                RawData = commandStream;
                CommandData = commandStream.TrimEnd();
                CommandType = commandStream.Substring(0, 1);
                SignalType = CommandData.Length >= 3 ? CommandData.Substring(0, 3) : CommandData;

                // The encoded values sit between the first and the last '$'.
                var first = commandStream.IndexOf('$');
                var last = commandStream.LastIndexOf('$');
                // With no '$' or only one, first equals last, so ArgumentData stays null; "A$12$"
                // gives "12".
                if (first < last)
                {
                    ArgumentData = commandStream.Substring(first + 1, last - first - 1);
                }


            }
        }

        public string CommandType { get; private set; }

        public string SignalType { get; private set; }

        public string CommandData { get; private set; }

        public string RawData { get; private set; }

        public string ArgumentData { get; private set; }
    }

    class NullResponse
    {
        public NullResponse(ResponseData response)
        { }
    }
}
