using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace brareTro.Device
{
    /// <summary>
    /// TCP client with its own receive thread. Connect returns at once; the thread connects, then
    /// raises OnRead once for every read, with the text of that read in ReceivedText.
    /// </summary>
    public class CClientSocket
    {
        private const int BufferSize = 4096;

        private readonly string mHost;
        private readonly int mPort;
        private Socket mSocket;

        #region Constructor

        public CClientSocket(string host, int port)
        {
            mHost = host;
            mPort = port;
        }

        #endregion

        public event Action<Socket> OnConnect;
        public event Action<Socket> OnDisconnect;
        public event Action<Socket> OnRead;
        public event Action<Socket> OnWrite;
        public event Action<string, Socket, int> OnError;

        /// <summary>
        /// The text of the read that raised OnRead.
        /// </summary>
        public string ReceivedText { get; private set; }

        public bool Connected
        {
            get { return mSocket != null && mSocket.Connected; }
        }

        /// <summary>
        /// Starts connecting on a background thread and returns at once.
        /// </summary>
        public void Connect()
        {
            var socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
            mSocket = socket;
            new Thread(() => Run(socket)) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Closes the socket; the receive thread then ends without reporting an error.
        /// </summary>
        public void Disconnect()
        {
            var socket = mSocket;
            mSocket = null;
            if (socket != null)
            {
                socket.Close();
            }
        }

        /// <summary>
        /// Returns true once every byte is sent, false when the send fails.
        /// </summary>
        public bool SendBytes(byte[] data)
        {
            var socket = mSocket;
            try
            {
                socket.Send(data);
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                return false;
            }

            OnWrite?.Invoke(socket);
            return true;
        }

        #region Helper Methods

        private void Run(Socket socket)
        {
            try
            {
                socket.Connect(mHost, mPort);
                OnConnect?.Invoke(socket);

                var buffer = new byte[BufferSize];
                int count;
                while ((count = socket.Receive(buffer)) > 0)
                {
                    ReceivedText = Encoding.UTF8.GetString(buffer, 0, count);
                    try
                    {
                        OnRead?.Invoke(socket);
                    }
                    catch (Exception e)
                    {
                        // A reply the parsers cannot read is reported; the link keeps reading.
                        OnError?.Invoke(e.Message, socket, 0);
                    }
                }

                socket.Close();
                OnDisconnect?.Invoke(socket);
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                socket.Close();
                // A socket closed by Disconnect is no longer current, so its end is no error.
                if (socket == mSocket)
                {
                    OnError?.Invoke(e.Message, socket, (e as SocketException)?.ErrorCode ?? 0);
                }
            }
        }

        #endregion
    }
}
