using System;

namespace AmpMonitor.Device.Responses
{
    public class ResponseData
    {
        public ResponseData(string commandStream)
        {
            // Streams shorter than three characters leave every property null.
            if (commandStream.Length >= 3)
            {
                RawData = commandStream;
                CommandData = commandStream.TrimEnd();
                CommandType = commandStream.Substring(0, 1);
                // Checked again because trimming can drop below three characters. For example, "A1
                // " gives SignalType "A1" but CommandType "A".
                SignalType = CommandData.Length >= 3 ? CommandData.Substring(0, 3) : CommandData;


            }
        }

        public string CommandType { get; private set; }

        public string SignalType { get; private set; }

        public string CommandData { get; private set; }

        public string RawData { get; private set; }
    }

    class NullResponse
    {
        public NullResponse(ResponseData response)
        { }
    }
}
