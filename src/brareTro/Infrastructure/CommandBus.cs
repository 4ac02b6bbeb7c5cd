/*
 * Static entry point for device traffic. Each call resolves the IConnectionManager from IoC afresh
 * and forwards the connect, disconnect or send to it.
 */
using brareTro.Device;
using brareTro.Device.Commands;

namespace brareTro.Infrastructure
{
    public class CommandBus
    {
        public static void SetConnection(string host, int port)
        {
            IoC.Resolve<IConnectionManager>().ConnectToDevice(host, port);
        }

        public static void ClearConnection()
        {
            IoC.Resolve<IConnectionManager>().DisconnectFromDevice();
        }

        public static void Execute(IDeviceCommand commandToSend)
        {
            IoC.Resolve<IConnectionManager>().SendCommand(commandToSend);
        }

        public static void Execute(params IDeviceCommand[] commandsToSend)
        {
            // Sends the commands one at a time, in array order, through the single-command
            // overload.
            System.Array.ForEach(commandsToSend, Execute);
        }
    }
}
