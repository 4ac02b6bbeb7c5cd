// A plain stand-in for the amplifier, not the device. It listens on TCP, serves one program at a
// time and answers the program's wire protocol from a little state of its own, so the program has
// something to connect to. It knows nothing of the program's code and encodes its own replies.
//
// Start: dotnet run --project stubs/DeviceStandIn [-- address port]   (default 127.0.0.1 49152)

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DeviceStandIn
{
    /// <summary>
    /// Plays the amplifier: HMI variables, bus words (levels, mutes, standby, signals, status),
    /// the Ethernet settings and the presets' control text.
    /// </summary>
    public class Program
    {
        #region Constants

        private const int DefaultPort = 49152;
        private const int PresetPageSize = 256;
        private const int Transmitters = 4;
        private const int Receivers = 8;
        private const int SubChannels = 8;

        // DspConfig.xml's eight compressors keep their regions at read-only offsets 40 to 47.
        private const int FirstRegion = 40;
        private const int Compressors = 8;

        #endregion

        #region Fields

        private readonly Dictionary<string, string> mVariables = new Dictionary<string, string>();
        private readonly List<string> mTxKeys = new List<string>();
        private readonly List<string> mRxKeys = new List<string>();
        private readonly Dictionary<int, SortedDictionary<int, string>> mPresetPages = new Dictionary<int, SortedDictionary<int, string>>();
        private readonly int[] mModuleMutes = new int[4];
        private readonly object mWriteLock = new object();
        private string mLevelWord = "0FFCFCFCFCFCFCFCFC";
        private bool mRunning = true;
        private string mEthernetIp;
        private string mEthernetMac = "02:00:00:00:00:01";

        #endregion

        #region Constructor

        /// <summary>
        /// Fills the variable table with plausible starting values. Every level starts at 0 dB, no
        /// channel is muted and the amplifier runs.
        /// </summary>
        private Program(string address)
        {
            mEthernetIp = address;

            mVariables["sysDescr"] = "Amplifier stand-in, 4 modules, 8 channels";
            mVariables["firmwareMajorVersion"] = "1";
            mVariables["firmwareMinorVersion"] = "0";
            mVariables["firmwareProtocolVersion"] = "2";
            mVariables["firmwareHardwarePlatform"] = "1";
            mVariables["ipMonCurrentIP"] = address;
            mVariables["ifPhysAddress"] = "02:00:00:00:00:02";
            mVariables["rs485Bridge"] = "0";
            mVariables["rs485Address"] = "96";
            mVariables["rs485Master"] = "1";
            mVariables["serialTxMAC"] = "02:00:00:00:00:03";
            mVariables["modeRateControl"] = "1280";
            mVariables["conductorPriority"] = "1";
            mVariables["conductorStatus"] = "1";
            mVariables["linkStatus"] = "1";
            mVariables["errorCode"] = "0";
            mVariables["errorCount"] = "0";

            // The tx and rx variables the program's settings dump lists, in its order.
            for (var t = 0; t < Transmitters; t++)
            {
                AddVariable(mTxKeys, "txBundle " + t, (t + 1).ToString());
                AddVariable(mTxKeys, "txPriority " + t, "1");
                AddVariable(mTxKeys, "txUnicastMode " + t, "8388607");
                AddVariable(mTxKeys, "txMaxUnicast " + t, "1");
                AddVariable(mTxKeys, "txSubCount " + t, "8");
            }

            for (var t = 0; t < Transmitters; t++)
            {
                for (var s = 0; s < SubChannels; s++)
                {
                    // 270336: 20 bits, the sample rate and latency of modeRateControl 1280.
                    AddVariable(mTxKeys, "txSubFormat " + t + " " + s, "270336");
                    AddVariable(mTxKeys, "txSubMap " + t + " " + s, "0");
                }
            }

            for (var r = 0; r < Receivers; r++)
            {
                AddVariable(mRxKeys, "rxBundle " + r, "0");
                AddVariable(mRxKeys, "rxPriority " + r, "0");
                for (var s = 0; s < SubChannels; s++)
                {
                    AddVariable(mRxKeys, "rxSubMap " + r + " " + s, "0");
                }
            }

            for (var t = 0; t < Transmitters; t++)
            {
                mVariables["txReceivers " + t] = t == 0 ? "1" : "0";
            }
        }

        #endregion

        #region Start and connection

        public static void Main(string[] args)
        {
            var address = IPAddress.Parse(args.Length > 0 ? args[0] : "127.0.0.1");
            var port = args.Length > 1 ? int.Parse(args[1]) : DefaultPort;

            Console.WriteLine("DeviceStandIn: a plain stand-in for the amplifier, not the device.");
            Console.WriteLine("Listening on {0}:{1}, one program at a time. Ctrl+C ends it.", address, port);
            new Program(address.ToString()).Run(address, port);
        }

        private void Run(IPAddress address, int port)
        {
            var listener = new TcpListener(address, port);
            listener.Start();

            while (true)
            {
                using (var client = listener.AcceptTcpClient())
                {
                    Console.WriteLine("Program connected from {0}.", client.Client.RemoteEndPoint);
                    Serve(client);
                    Console.WriteLine("Program disconnected.");
                }
            }
        }

        /// <summary>
        /// Answers the program's lines until it sends "0" or goes away, and pushes a signal, a
        /// status and a level line about once a second meanwhile. A line it cannot read is skipped.
        /// </summary>
        private void Serve(TcpClient client)
        {
            var stream = client.GetStream();
            var reader = new StreamReader(stream, Encoding.ASCII);
            var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true };

            using (new Timer(_ => { Send(writer, SignalLine()); Send(writer, StatusLine()); Send(writer, "8 3" + mLevelWord); }, null, 1000, 1000))
            {
                try
                {
                    string line;
                    while ((line = reader.ReadLine()) != null && line != "0")
                    {
                        try
                        {
                            if (line.Length > 0)
                            {
                                Handle(line, writer);
                            }
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("Skipped a line it cannot read: {0} ({1})", line, e.Message);
                        }
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// Writes one line ended by "\n". A line to a program that has gone is dropped.
        /// </summary>
        private void Send(StreamWriter writer, string line)
        {
            lock (mWriteLock)
            {
                try
                {
                    writer.Write(line + "\n");
                }
                catch (IOException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        #endregion

        #region Commands

        private void Handle(string line, StreamWriter writer)
        {
            switch (line[0])
            {
                case '1':
                    // "10name args" gets, "11name args value" sets.
                    var text = line.Substring(2);
                    if (line[1] == '0')
                    {
                        Send(writer, HmiReply(text));
                    }
                    else
                    {
                        var split = text.LastIndexOf(' ');
                        var name = text.Substring(0, split);
                        mVariables[name] = DeviceForm(name, text.Substring(split + 1));
                    }

                    break;
                case '2':
                    foreach (var key in SetupGroup(line.Substring(1)))
                    {
                        Send(writer, HmiReply(key));
                    }

                    break;
                case '3':
                    StorePresetPages(line);
                    break;
                case '4':
                    Send(writer, "40" + line.Substring(1) + ControlText(int.Parse(line.Substring(1))));
                    break;
                case '8':
                    HandleBus(line.Substring(2, 2), line.Substring(4), writer);
                    break;
                case '9':
                    HandleAux(line, writer);
                    break;
            }
        }

        /// <summary>
        /// Column 0 "1", 1-24 the name, 25 the argument count, 26-35 and 36-45 the arguments, 46-48
        /// the line's length, 49 a space, then the data. A meter read gets a fresh reading, a
        /// compressor's region is where a fresh reading of its channel falls, and a receiver is
        /// active while its bundle is not 0.
        /// </summary>
        private string HmiReply(string key)
        {
            var parts = key.Split(' ');
            string data;
            if (parts[0] == "controlROValue")
            {
                // Q19 gain: 10000 to 70000 is about -34 dB to -17 dB. The stand-in's knee is the
                // middle third of that range: a region is 0 below it, 1 in it and 2 above it.
                var meter = Random.Shared.Next(10000, 70000);
                var offset = int.Parse(parts[1]);
                data = (offset >= FirstRegion && offset < FirstRegion + Compressors ? (meter - 10000) / 20000 : meter).ToString();
            }
            else if (parts[0] == "rxStatus")
            {
                data = mVariables["rxBundle " + parts[1]] != "0" ? "1" : "0";
            }
            else if (!mVariables.TryGetValue(key, out data))
            {
                data = "0";
            }

            if (data.Length > 150)
            {
                data = data.Substring(0, 150);
            }

            var arguments = Math.Min(parts.Length - 1, 2);
            return "1" + parts[0].PadRight(24) + arguments
                + (arguments > 0 ? parts[1] : "").PadRight(10)
                + (arguments > 1 ? parts[2] : "").PadRight(10)
                + (50 + data.Length).ToString("000") + " " + data;
        }

        /// <summary>
        /// 3 all network settings, 2 the transmitters, 1 the receivers, 0 the status.
        /// </summary>
        private IEnumerable<string> SetupGroup(string group)
        {
            switch (group)
            {
                case "3":
                    return new[] { "modeRateControl", "rs485Bridge", "conductorPriority" }.Concat(mTxKeys).Concat(mRxKeys);
                case "2":
                    return mTxKeys;
                case "1":
                    return mRxKeys;
                case "0":
                    return new[] { "modeRateControl", "conductorStatus", "linkStatus" };
            }

            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// "3", preset (2 digits), first page (3), page count (3), then the pages of 256 characters.
        /// A transfer starting at page 0 replaces the preset.
        /// </summary>
        private void StorePresetPages(string line)
        {
            var preset = int.Parse(line.Substring(1, 2));
            var offset = int.Parse(line.Substring(3, 3));
            var count = int.Parse(line.Substring(6, 3));
            if (offset == 0 || !mPresetPages.ContainsKey(preset))
            {
                mPresetPages[preset] = new SortedDictionary<int, string>();
            }

            for (var i = 0; i < count; i++)
            {
                mPresetPages[preset][offset + i] = line.Substring(9 + i * PresetPageSize, PresetPageSize);
            }
        }

        /// <summary>
        /// The image is a 256-character header (four digits counting the DSP words, four giving the
        /// control text's length), the DSP words of 16 characters padded to whole pages, then the
        /// control text. Empty for a preset not (or not wholly) stored.
        /// </summary>
        private string ControlText(int preset)
        {
            SortedDictionary<int, string> pages;
            if (!mPresetPages.TryGetValue(preset, out pages))
            {
                return string.Empty;
            }

            var image = string.Concat(pages.Values);
            var dspPages = (int.Parse(image.Substring(0, 4)) * 16 + PresetPageSize - 1) / PresetPageSize;
            var start = PresetPageSize * (1 + dspPages);
            var length = int.Parse(image.Substring(4, 4));
            return image.Length >= start + length ? image.Substring(start, length) : string.Empty;
        }

        /// <summary>
        /// 0x50 stores the level word and echoes it as "8 3". 0x51 is "0", mask, standby, then one
        /// mute digit per module; mask 0 changes only standby. It is answered with a fresh status.
        /// </summary>
        private void HandleBus(string command, string data, StreamWriter writer)
        {
            if (command == "50")
            {
                mLevelWord = data;
                Send(writer, "8 3" + data);
            }
            else if (command == "51")
            {
                mRunning = data[2] != '0';
                for (var module = 0; data[1] != '0' && module < 4 && 3 + module < data.Length; module++)
                {
                    mModuleMutes[module] = Convert.ToInt32(data.Substring(3 + module, 1), 16);
                }

                Send(writer, StatusLine());
            }
        }

        /// <summary>
        /// "90000" gets the IP, "90001" the MAC; "91000 a b c d" sets the IP.
        /// </summary>
        private void HandleAux(string line, StreamWriter writer)
        {
            var command = line.Substring(2, 3);
            if (line[1] == '1')
            {
                if (command == "000")
                {
                    mEthernetIp = line.Substring(6).Replace(' ', '.');
                }
            }
            else if (command == "000")
            {
                Send(writer, "9000" + mEthernetIp);
            }
            else if (command == "001")
            {
                Send(writer, "9001" + mEthernetMac);
            }
        }

        #endregion

        #region Bus lines

        /// <summary>
        /// "8 2", module mask F, six pair-swapped bytes (5 V, 15 V, Vcc, model code 8, spare,
        /// temperature + 10), fault digit, standby digit, then per module its pair-swapped
        /// temperature + 10 and four status digits, the last one its mutes.
        /// </summary>
        private string StatusLine()
        {
            var supply = "8F8F680800" + (45 + Random.Shared.Next(3)).ToString("X2");
            var line = "8 2F" + SwapPairs(supply) + "0" + (mRunning ? "1" : "0");
            for (var module = 0; module < 4; module++)
            {
                line += SwapPairs((50 + Random.Shared.Next(3)).ToString("X2")) + "000" + mModuleMutes[module].ToString("X1");
            }

            return line;
        }

        /// <summary>
        /// "8 1", payload length (2 hex digits), then the pair-swapped payload: active-module byte
        /// F0 and an 18-character block per module.
        /// </summary>
        private string SignalLine()
        {
            var payload = "F0" + string.Concat(Enumerable.Range(0, 4).Select(ModuleBlock));
            return "8 1" + payload.Length.ToString("X2") + SwapPairs(payload);
        }

        /// <summary>
        /// Inputs 1 and 2 before and after the level, output currents 1 and 2, output voltages 1 and
        /// 2, then the two high bits of each output reading. A muted channel or standby gives no
        /// output.
        /// </summary>
        private string ModuleBlock(int module)
        {
            var fields = new int[9];
            var amps = new int[2];
            var volts = new int[2];
            for (var channel = 0; channel < 2; channel++)
            {
                // The level byte is sent with its two digits swapped; 255 is +12 dB, 0 is -51.75 dB.
                var pair = mLevelWord.Substring(2 + 4 * module + 2 * channel, 2);
                var level = Convert.ToInt32(pair.Substring(1) + pair.Substring(0, 1), 16) / 255.0 * 63.75 - 51.75;
                var live = mRunning && (mModuleMutes[module] & (1 << channel)) == 0;
                var pre = -14 + Random.Shared.NextDouble() * 4;
                var post = live ? Math.Max(pre + level, -40) : -40;

                // Outputs are 10-bit readings.
                volts[channel] = live ? Math.Min(1023, (int)(Math.Pow(10, post / 20) * 2000)) : 0;
                amps[channel] = volts[channel] / 4;
                fields[2 * channel] = (int)((pre + 24) * 4) + 0x40;
                fields[2 * channel + 1] = (int)((post + 40) * 4);
            }

            fields[4] = amps[0] & 0xFF;
            fields[5] = amps[1] & 0xFF;
            fields[6] = volts[0] & 0xFF;
            fields[7] = volts[1] & 0xFF;
            fields[8] = (amps[0] >> 8) | ((amps[1] >> 8) << 2) | ((volts[0] >> 8) << 4) | ((volts[1] >> 8) << 6);
            return string.Concat(fields.Select(f => f.ToString("X2")));
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The program writes an IP address as its four octets in one Int64 and a MAC as its bytes
        /// swapped in pairs and twelve zeros; the device keeps them as a dotted address and a
        /// colon-separated MAC, the form it answers in. Other values are kept as written.
        /// </summary>
        private static string DeviceForm(string name, string value)
        {
            switch (name)
            {
                case "ipMonStaticIP":
                case "ipMonCurrentIP":
                    return string.Join(".", BitConverter.GetBytes(long.Parse(value)).Take(4));
                case "serialTxMAC":
                case "serialRxMAC":
                    return string.Join(":", Enumerable.Range(0, 6).Select(i => value.Substring(2 * (i ^ 1), 2).ToUpperInvariant()));
            }

            return value;
        }

        private void AddVariable(List<string> keys, string key, string value)
        {
            keys.Add(key);
            mVariables[key] = value;
        }

        /// <summary>
        /// Swaps each pair of characters: "A501" becomes "5A10".
        /// </summary>
        private static string SwapPairs(string s)
        {
            var a = s.ToCharArray();
            for (var j = 0; j + 1 < a.Length; j += 2)
            {
                (a[j], a[j + 1]) = (a[j + 1], a[j]);
            }

            return new string(a);
        }

        #endregion
    }
}
