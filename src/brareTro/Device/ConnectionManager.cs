/*
 * Talks to the device over a CClientSocket: it sends command bytes and turns the received text
 * into response objects. ConnectToDevice builds a fresh socket and wires its events. OnRead pushes
 * the received text into a byte queue, SocketRead cuts the queue into '\n'-terminated lines, and
 * ProcessCommand builds a response for each line from its command and signal types. The queue
 * carries any partial line between reads and is replaced on every connect. SendCommand keeps
 * retrying while the socket refuses the bytes and the connection is up.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using brareTro.Device.Commands;
using brareTro.Infrastructure;
using AmpMonitor.Device.Responses;

namespace brareTro.Device
{
    public class ConnectionManager : IConnectionManager
    {
        private CClientSocket mClientSocket;

        /// <summary>
        /// Holds received bytes until a '\n' completes a line; bytes after the last '\n' wait here
        /// for the next read.
        /// </summary>
        private ConcurrentQueue<byte> mDataQueue = new ConcurrentQueue<byte>();

        private readonly object mSocketLock = new object();

        private readonly AutoResetEvent mWait = new AutoResetEvent(false);

        #region Contructor

        public ConnectionManager()
        {
            Initialize();
        }

        #endregion

        public void ConnectToDevice(string host, int port)
        {
            // A new queue drops any partial line left over from an earlier connection.
            mDataQueue = new ConcurrentQueue<byte>();

            if (mClientSocket != null)
            {
                // Events are unwired before the old socket disconnects, so its disconnect and
                // error callbacks no longer reach this manager.
                UnWireEvents();
                mClientSocket.Disconnect();
                mClientSocket = null;
            }

            mClientSocket = new CClientSocket(host, port);
            // Events are wired before Connect so that the connect and first read callbacks are not
            // missed.
            WireEvents();
            mClientSocket.Connect();
        }

        public bool IsConnected
        {
            // False until the first connect has made a socket.
            get { return mClientSocket != null && mClientSocket.Connected; }
        }

        public void DisconnectFromDevice()
        {
            // The disconnect command goes out first, while the link may still be up. If there is
            // no connection, SendCommand returns without sending anything.
            SendCommand(new DisconnectCommand());
            if (mClientSocket == null) { return; }
            // The socket object is kept, so IsConnected then follows its Connected flag.
            mClientSocket.Disconnect();
            UnWireEvents();
        }

        public void SendCommand(IDeviceCommand commandToSend)
        {
            // A null command is ignored.
            if (commandToSend == null) { return; }

            // Retries every 5 ms until SendBytes accepts the data. If the connection drops, the
            // loop ends and the command is not sent.
            while (IsConnected && !mClientSocket.SendBytes(commandToSend.CommandData.ToArray()))
            {
                Thread.Sleep(5);
            }
        }

        #region Helper Methods

        /// <summary>
        /// Static, so it runs the application's default-wait setup on every construction and
        /// touches no instance state.
        /// </summary>
        private static void Initialize()
        {
            SetDefaultWait();
            
        }

        private void WireEvents()
        {
            mClientSocket.OnConnect += OnConnected;
            mClientSocket.OnDisconnect += OnDisconnected;
            mClientSocket.OnError += OnError;
            mClientSocket.OnRead += OnRead;
            mClientSocket.OnWrite += OnWrite;
        }

        private void UnWireEvents()
        {
            mClientSocket.OnConnect -= OnConnected;
            mClientSocket.OnDisconnect -= OnDisconnected;
            mClientSocket.OnError -= OnError;
            mClientSocket.OnRead -= OnRead;
            mClientSocket.OnWrite -= OnWrite;
        }

        private static void OnConnected(Socket soc) { }

        private static void OnDisconnected(Socket soc) { }

        private static void OnError(string errorMessage, Socket soc, int errorCode) { }

        private void OnRead(Socket soc)
        {
            // The socket's received text is re-encoded as UTF-8 bytes before it is queued.
            SocketRead(Encoding.UTF8.GetBytes(mClientSocket.ReceivedText));
        }

        private static void OnWrite(Socket soc) { }

        private static void SetDefaultWait()
        {
            App.SetDefaultWaitTime();
        }

        private void SocketRead(IEnumerable<byte> socketData)
        {
            foreach (var b in socketData)
            {
                mDataQueue.Enqueue(b);
            }

            var lineToParse = new List<byte>();
            // Each pass checks the whole queue for a '\n'. For example, reading "A\nB" parses
            // "A\n" and leaves "B" queued; a later read of "C\n" then completes "BC\n".
            while (mDataQueue.Any(b => b == '\n'))
            {
                byte newByte;
                if (mDataQueue.TryDequeue(out newByte))
                {
                    lineToParse.Add(newByte);
                    if (newByte == '\n')
                    {
                        // Zero bytes are dropped before decoding, and each call gets exactly one
                        // line, ending in its '\n'.
                        ParseDecodedData(DecodeData(lineToParse.Where(x => x != 0)));
                        lineToParse.Clear();
                    }
                }
            }
        }

        private static string DecodeData(IEnumerable<byte> dataToDecode)
        {
            return Encoding.UTF8.GetString(dataToDecode.ToArray(), 0, dataToDecode.Count());
        }

        private static void ParseDecodedData(string decodedData)
        {
            var index = decodedData.IndexOf('\n');
            // A line made only of '\n' gives index 0, so no response is built for it.
            while (0 < index)
            {
                var message = decodedData.Substring(0, index);
                // Removes the message and its '\n'. Any text that remains is searched again for
                // the next line.
                decodedData = decodedData.Remove(0, (index + 1));

                ProcessCommand(new ResponseData(message));

                if (decodedData != string.Empty)
                {
                    index = decodedData.IndexOf('\n');
                }
                else
                {
                    index = -1;
                }
            }
        }

        private static void ProcessCommand(ResponseData dataToProcess)
        {
            // Both switches run on every line, so one line can produce a response from each
            // switch. Types that match no case produce nothing. The responses are constructed here
            // and not kept.
            switch (dataToProcess.CommandType)
            {
                case "1":
                    {
                        new AmpMonitor.Device.Responses.HmiResponse(dataToProcess);
                        break;
                    }
                case "4":
                    {
                        new DspResponse(dataToProcess);
                        break;
                    }
                case "9":
                    {
                        new AuxillaryResponse(dataToProcess);
                        break;
                    }
            }
            
            switch (dataToProcess.SignalType)
            {
                case "8 1":
                    {
                        // A signal response is only built when the character at position 5 of the
                        // raw data is not a space.
                        if (dataToProcess.RawData[5] != ' ')
                        {
                            new SignalResponse(dataToProcess);
                        }

                        break;
                    }
                case "8 2":
                    {
                        // A device status response is only built when the character at position 3
                        // of the raw data is not a space.
                        if (dataToProcess.RawData[3] != ' ')
                        {
                            new DeviceStatusResponse(dataToProcess);
                        }

                        break;
                    }
                case "8 3":
                    {
                        new AttenuationResponse(dataToProcess);
                        break;
                    }
                case "8 9":
                    {
                        new NullResponse(dataToProcess);
                        break;
                    }
            }
        }
        
        private void WriteStream(IEnumerable<byte> dataToWrite)
        {
            try
            {
                while (!mClientSocket.SendBytes(dataToWrite.ToArray()) && (mClientSocket != null && mClientSocket.Connected))
                {
                    Thread.Sleep(5);
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
