/*
 * Implements IConnectionManager without a device: every call returns at once, and IsConnected
 * always reports true.
 */
using brareTro.Device.Commands;

namespace brareTro.Device
{
    public class MockConnectionManager : IConnectionManager
    {
        public void ConnectToDevice(string host, int port)
        {
        }

        public void DisconnectFromDevice()
        {
        }

        public void SendCommand(IDeviceCommand commandToSend)
        {
        }

        public bool IsConnected { get { return true; } }

        public void SendNowCommand(IDeviceCommand commandToSendNow)
        {
        }
    }
}
