/*
 * Exercises the device link in pieces: the client socket against a loopback listener, the parsers
 * for status, signal, level and HMI lines, and the encoders for commands and DSP values. Reply
 * lines are built by hand, with Hmi and HmiLine laying out HMI replies and Swap reversing each
 * character pair the way bus payloads arrive. Building a response object is what updates the data
 * views, so views and models are created first and read afterwards. Commands are checked through
 * the recording connection's Sent list after CommandBus.Execute.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using AmpMonitor.Device.Responses;
using brareTro.Device;
using brareTro.Device.Commands;
using brareTro.Device.DspElements;
using brareTro.Features.Main;
using brareTro.Infrastructure;
using brareTro.Model;
using Xunit;
using MainModel = brareTro.Features.Main.Model;

namespace brareTro.Tests
{
    public class DeviceLinkTests
    {
        /// <summary>
        /// An HMI reply as the device lays it out: name, argument count, arguments, length, data.
        /// </summary>
        internal static void Hmi(string name, string data, params string[] args)
        {
            // The response is built and not kept; its construction alone updates whatever is
            // listening.
            new HmiResponse(new ResponseData(HmiLine(name, data, args)));
        }

        internal static string HmiLine(string name, string data, params string[] args)
        {
            // The line is '1', the name padded to 24, the argument count, the first two arguments
            // each padded to 10 (missing ones blank, extras dropped but still counted), a
            // three-digit length, a space, then the data. For names up to 24 characters and fewer
            // than ten arguments, 50 plus the data length equals the whole line length. For
            // example, "Four channel amplifier" has 22 characters, so the field reads 072 and the
            // line is 72 long.
            return "1" + name.PadRight(24) + args.Length + args.Concat(new[] { "", "" }).Take(2)
                .Aggregate("", (s, a) => s + a.PadRight(10)) + (50 + data.Length).ToString("000") + " " + data;
        }

        /// <summary>
        /// Swaps each pair of characters, as the device sends bus payloads.
        /// </summary>
        private static string Swap(string s)
        {
            // An odd trailing character is dropped; "8F8F64" becomes "F8F846".
            return string.Concat(Enumerable.Range(0, s.Length / 2).Select(i => "" + s[2 * i + 1] + s[2 * i]));
        }

        /// <summary>
        /// Adds nothing to Common; it only gives the tests an instance for reaching
        /// CommandDataBuilder and the Read methods.
        /// </summary>
        private class DspElement : Common
        {
        }

        [Fact]
        public void SocketConnectsSendsAndRaisesOnReadForEachRead()
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var socket = new CClientSocket("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            string read = null;
            var readDone = new ManualResetEventSlim();
            // The text is copied before Set, so the waiting test thread sees it once the wait
            // returns.
            socket.OnRead += s => { read = socket.ReceivedText; readDone.Set(); };

            socket.Connect();
            using (var device = listener.AcceptTcpClient())
            {
                // Connected is polled for up to 500 ms rather than read once.
                Assert.True(SpinWait.SpinUntil(() => socket.Connected, 500));
                Assert.True(socket.SendBytes(Encoding.ASCII.GetBytes("10sysDescr\n")));
                var buffer = new byte[64];
                Assert.Equal("10sysDescr\n", Encoding.ASCII.GetString(buffer, 0, device.GetStream().Read(buffer, 0, 64)));

                device.GetStream().Write(Encoding.ASCII.GetBytes("9000127.0.0.1\n"));
                Assert.True(readDone.Wait(2000));
                Assert.Equal("9000127.0.0.1\n", read);

                // The device side sees the connection end, closed or reset (a receive was pending).
                socket.Disconnect();
                device.ReceiveTimeout = 2000;
                var ended = Record.Exception(() => Assert.Equal(0, device.GetStream().Read(buffer, 0, 64)));
                Assert.True(ended == null || (ended.InnerException as SocketException)?.SocketErrorCode == SocketError.ConnectionReset);
            }

            listener.Stop();
        }

        [Fact]
        public void SocketToAPortNobodyListensOnReportsAnErrorAndStaysNotConnected()
        {
            // Starting and then stopping a listener yields a port that was just free and now has
            // no listener, so the connect is refused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var socket = new CClientSocket("127.0.0.1", port);
            var failed = new ManualResetEventSlim();
            socket.OnError += (message, s, code) => failed.Set();

            socket.Connect();

            // The failure must arrive through OnError within 2 s, and Connected stays false
            // afterwards.
            Assert.True(failed.Wait(2000));
            Assert.False(socket.Connected);
        }

        [Fact]
        public void StatusLineSetsPowerSupplyFaultsTemperaturesAndModuleLamps()
        {
            // The views are made before the response is built, so its values reach them.
            var power = new PowerSupplyDataView();
            var faults = new FaultStatusDataView();
            var temperatures = new TemperatureDataView();
            var module3 = new ModuleStatusDataView(Module.Module3);

            // 5 V 0x8F, 15 V 0x8F, Vcc 100 with model 8, temperature 45; faults 9, standby 0;
            // module 3 has DC1+SC1+SC2, Clip2, HPF2+bridged, Mute1.
            new DeviceStatusResponse(new ResponseData("8 2F" + Swap("8F8F6408002D") + "90"
                + Swap("28") + "0000" + Swap("29") + "0000" + Swap("2A") + "D261" + Swap("2B") + "0000"));

            Assert.Equal(new[] { "35", "5", "15", "99" }, new[] { power.Temp.Value, power.V5.Value, power.V15.Value, power.Vcc.Value });
            Assert.Equal(new[] { TriStateEnum.Red, TriStateEnum.Off, TriStateEnum.Off, TriStateEnum.Red, TriStateEnum.Red },
                new[] { faults.OverCurrent.Value, faults.OverVoltage.Value, faults.LocalRemote.Value, faults.Rs485Comm.Value, faults.Standby.Value });
            Assert.Equal(new[] { "30", "31", "32", "33" },
                new[] { temperatures.Module1.Value, temperatures.Module2.Value, temperatures.Module3.Value, temperatures.Module4.Value });
            // Lamps whose bits are set show Green and cleared ones show Off, in the order the
            // module 3 view names them.
            var on = TriStateEnum.Green;
            var off = TriStateEnum.Off;
            Assert.Equal(new[] { on, off, on, on, off, on, off, on, on, off, on },
                new[] { module3.DcFault1.Value, module3.DcFault2.Value, module3.ShortCircuit1.Value, module3.ShortCircuit2.Value,
                        module3.HighPass1.Value, module3.HighPass2.Value, module3.Clip1.Value, module3.Clip2.Value,
                        module3.Mute1.Value, module3.Mute2.Value, module3.BridgeMode.Value });
        }

        [Fact]
        public void StatusLineStandbyGoesIntoTheNextMuteCommand()
        {
            var model = new MainModel(4);
            // "0{0}" is filled with the standby digit before parsing; the four module blocks after
            // it are all zero.
            var status = "8 2F" + Swap("8F8F6408002D") + "0{0}" + string.Concat(Enumerable.Repeat(Swap("28") + "0000", 4));

            new DeviceStatusResponse(new ResponseData(string.Format(status, 0)));
            // DeviceState keeps the standby digit as the third character of the mute value: 0
            // gives '0' and 1 gives '1'.
            Assert.Equal('0', DeviceState.GetInstance().GetMuteValue()[2]);

            new DeviceStatusResponse(new ResponseData(string.Format(status, 1)));
            Assert.Equal('1', DeviceState.GetInstance().GetMuteValue()[2]);
        }

        [Fact]
        public void SignalLineSetsTwoModulesSignalsCurrentsAndVoltages()
        {
            var module1 = new ModuleSignalDataView(Module.Module1);
            var module2 = new ModuleSignalDataView(Module.Module2);

            // Modules 1 and 2 active; module 2's high bits 0x11 add 256 to output 1 current and voltage.
            var data = "C0" + "80406020" + "52A4CDF6" + "00" + "44504860" + "2952297B" + "11";
            // The length is written in hex before the payload is swapped: 38 characters give "26".
            new SignalResponse(new ResponseData("8 1" + data.Length.ToString("X2") + Swap(data)));

            Assert.Equal(new double[] { -8, -24, -16, -32, 2, 5, 4, 6 },
                new[] { module1.Input1PreSignal.Value, module1.Input1PostSignal.Value, module1.Input2PreSignal.Value, module1.Input2PostSignal.Value,
                        module1.Output1Current.Value, module1.Output1Voltage.Value, module1.Output2Current.Value, module1.Output2Voltage.Value });
            Assert.Equal(new double[] { -23, -20, -22, -16, 7, 7, 2, 3 },
                new[] { module2.Input1PreSignal.Value, module2.Input1PostSignal.Value, module2.Input2PreSignal.Value, module2.Input2PostSignal.Value,
                        module2.Output1Current.Value, module2.Output1Voltage.Value, module2.Output2Current.Value, module2.Output2Voltage.Value });
        }

        [Fact]
        public void LevelLineSetsLevelsAndTheDeviceStateReproducesTheWord()
        {
            // Views for all four modules exist before the line arrives, since it carries levels
            // for each of them.
            var modules = Enumerable.Range(0, 4).Select(m => new ModuleSignalDataView((Module)m)).ToArray();
            const string word = "0FA53CFF105AC38118";

            new AttenuationResponse(new ResponseData("8 3" + word));

            Assert.Equal(-29.25, modules[0].Level1.Value, 6);
            Assert.Equal(-3, modules[0].Level2.Value, 6);
            Assert.Equal(12, modules[1].Level1.Value, 6);
            Assert.Equal(-19.5, modules[3].Level2.Value, 6);
            // GetLevelValue must give back the exact 18-character word that was parsed.
            Assert.Equal(word, DeviceState.GetInstance().GetLevelValue());
        }

        [Fact]
        public void SysDescrReplySetsTheDescriptionUnlessItsLengthRunsPastTheLine()
        {
            var model = new MainModel(4);

            Hmi("sysDescr", "Four channel amplifier");
            var line = HmiLine("sysDescr", "Other text");
            // The length field, characters 46 to 48, is rewritten to one past the line's end. That
            // reply must leave no mark, so the description from the first reply stays.
            new HmiResponse(new ResponseData(line.Substring(0, 46) + (line.Length + 1).ToString("000") + line.Substring(49)));

            Assert.Equal("Four channel amplifier", model.SystemDescription.Value);
        }

        [Fact]
        public void DecodingGivesBackWhatCommandDataBuilderEncoded()
        {
            var element = new DspElement();
            // 119 is a byte that encodes above 127.
            var values = new ResponseData(element.CommandDataBuilder("10controlROValue 640", new[] { 1, 70000, 4, 119 }));
            // "AmpL" and "ink\0" are packed as ints in BitConverter byte order; ReadSignatureValue
            // must turn them back into "AmpLink", without the trailing NUL.
            var text = new ResponseData(element.CommandDataBuilder("sig", new[] { "AmpL", "ink\0" }
                .Select(s => BitConverter.ToInt32(Encoding.ASCII.GetBytes(s), 0)).ToArray()));

            // ReadResponseValues returns all four ints in order, and ReadActualValue returns only
            // the first, 1.
            Assert.Equal(new[] { 1, 70000, 4, 119 }, element.ReadResponseValues(values));
            Assert.Equal(1, element.ReadActualValue(values));
            Assert.Equal("AmpLink", element.ReadSignatureValue(text));
        }

        [Fact]
        public void LineWithoutEncodedValuesDecodesToNothing()
        {
            var element = new DspElement();
            var line = new ResponseData("9000127.0.0.1");

            // A line with no encoded arguments gives null ArgumentData, and each reader falls back
            // to an empty array, 0 or an empty string.
            Assert.Null(line.ArgumentData);
            Assert.Empty(element.ReadResponseValues(line));
            Assert.Equal(0, element.ReadActualValue(line));
            Assert.Equal("", element.ReadSignatureValue(line));
        }

        [Fact]
        public void DisconnectPresetRecallAndAuxSetEncodeAsTheProtocolSays()
        {
            var connection = RecordingConnection.Install();

            // Execute takes several commands, and they are recorded in the order given.
            CommandBus.Execute(new DisconnectCommand(), new Preset2RecallCommand(),
                new AuxCommand(EthernetSetCommand.SetLocalIp, "10 0 0 5"), new SysDescCommand());

            // The recorded texts carry no line end, while a command's own data ends with '\n'.
            Assert.Equal(new[] { "0", "42", "91000 10 0 0 5", "10sysDescr" }, connection.Sent);
            Assert.Equal((byte)'\n', new DisconnectCommand().CommandData.Last());
        }
    }
}
