using System.Collections.Generic;
using System.Linq;
using System.Text;
using brareTro.Device;
using brareTro.Device.Commands;
using brareTro.Infrastructure;

namespace brareTro.Tests
{
    /// <summary>
    /// A connection that keeps the text of every command sent through CommandBus.
    /// </summary>
    public class RecordingConnection : IConnectionManager
    {
        public List<string> Sent = new List<string>();

        /// <summary>
        /// Registers a new recording connection as the IConnectionManager and returns it.
        /// </summary>
        public static RecordingConnection Install()
        {
            var connection = new RecordingConnection();
            var resolver = new SimpleDependencyResolver();
            resolver.Register<IConnectionManager>(connection);
            IoC.Initialize(resolver);
            return connection;
        }

        public bool IsConnected
        {
            get { return true; }
        }

        public void ConnectToDevice(string host, int port)
        {
        }

        public void DisconnectFromDevice()
        {
        }

        public void SendCommand(IDeviceCommand commandToSend)
        {
            Sent.Add(Encoding.ASCII.GetString(commandToSend.CommandData.ToArray()).TrimEnd('\n'));
        }
    }
}
