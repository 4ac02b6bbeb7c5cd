using System;
using brareTro.Events;
using brareTro.Infrastructure;

namespace AmpMonitor.Device.Responses
{
    /// <summary>
    /// Parses a fixed-position text response and, as a side effect of construction, publishes an
    /// HmiMessage on the device bus.
    /// </summary>
    public class HmiResponse : ParseBase
    {
        /// <summary>
        /// Layout: echo at 1–24, argument count at 25, arguments at 26–45, length field at 46–48,
        /// message text from 50.
        /// </summary>
        private const int ByteSize = 1; // number of bytes for certain array items 
        private const int LengthSize = 3; // number of bytes used when checking message size
        private const int ArgumentLength = 10; // number of bytes in each argument contained in message 

        private const int EchoPosition = 1; // start of command echo in the response message
        private const int EchoLength = 24;// Size of the Echo
        private const int LengthPosition = 46; // Saved in the message, needed to comfirm message size
        private const int NumberOfArgumentsPosition = 25; // number of arguments byte location
        private const int DataPosition = 50; // start of hmi messages
        private const int FirstArgumentPosition = 26; // start of first argument in message
        private const int SecondArgumentPosition = 36; // start of second argument in message

        /// <summary>
        /// An empty TrimEnd array trims trailing whitespace from each field.
        /// </summary>
        public HmiResponse(ResponseData response)
        {
            // Echo of the command sent that must match for proper response
            CommandEcho = response.RawData.Substring(EchoPosition, EchoLength).TrimEnd(new char[]{});

            // Length is as saved in the message.
            Length = Convert.ToInt32(response.RawData.Substring(LengthPosition, LengthSize).TrimEnd(new char[] { }));
            // Lengths below DataPosition would give Substring a negative count, and lengths beyond
            // RawData would overrun it. On return nothing is published and Data and the arguments
            // stay null.
            if (Length > 200 || Length < DataPosition || Length > response.RawData.Length)
                return;

            // Contains number of bytes preciding info of what text is in data, displayed in the message window
            Data = response.RawData.Substring(DataPosition, Length - DataPosition).TrimEnd(new char[] { });

            // Number of arguments contained in the message
            NumberOfArguments = Convert.ToInt32(response.RawData.Substring(NumberOfArgumentsPosition, ByteSize));

            // Store all but the data from the message
            switch (NumberOfArguments)
            {
                // One argument occupies characters 26–35.
                case 1:
                    FirstArgument = response.RawData.Substring(FirstArgumentPosition, ArgumentLength).TrimEnd(new char[] { });                             
                break;
                
                // The second argument sits at 36–45, ending just before the length field.
                case 2:
                    FirstArgument = response.RawData.Substring(FirstArgumentPosition, ArgumentLength).TrimEnd(new char[] { });
                    SecondArgument = response.RawData.Substring(SecondArgumentPosition, ArgumentLength).TrimEnd(new char[] { });
                break;

                // Any other count, including zero, leaves both arguments null.
                default:
                break;
            }

            // Group the pertinant information into a message event that can be sent to the view to be displayed on the topological page
            var hmiMessage = new HmiMessage()
                                {
                                    CommandEcho = CommandEcho,
                                    Data = Data,
                                    NumberOfArguments = NumberOfArguments,
                                    FirstArgument = FirstArgument,
                                    SecondArgument = SecondArgument
                                };

            // Use message bus to send it to a class that handles display.
            DeviceMessageBus.Send(hmiMessage);
        }

        public string CommandEcho { get; private set; }// Saved in the message, needed to comfirm message correctness
        public int Length { get; private set; }// Saved in the message, needed to comfirm message size
        public string Data { get; private set; }// Message displayed
        public int NumberOfArguments { get; private set; }// number of arguments in the message
        public string FirstArgument { get; private set; }// must store up to two arguments
        public string SecondArgument { get; private set; }// must store up to two arguments
    }
}
