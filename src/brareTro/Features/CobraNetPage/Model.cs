/*
 * Backs the CobraNet page: it builds one view per transmitter and receiver, listens for HMI echoes
 * on the device message bus, and turns them into sample-rate, latency and bridge indicators. A
 * single modeRateControl code holds both the sample rate and the latency. An incoming code is
 * split into the two properties. SetModeRateControl, the callback given to both properties,
 * recombines them through ModeRateControlTable, mirrors the result into the DspProcessor singleton
 * and sends it back as a set command. GetUpdatedValues is the polling entry point that requests
 * fresh receiver, transmitter, bridge and error state and then recomputes the link indicators.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using brareTro.Device.Commands;
using brareTro.Device.DspElements;
using brareTro.Events;
using brareTro.Infrastructure;
using brareTro.Model;

namespace brareTro.Features.CobraNetPage
{
    public class Model
    {
        /// <summary>
        /// Rows are indexed by SampleRate (0 or 1) and columns by Latency (0 to 2); for example,
        /// SampleRate 1 with Latency 2 gives 1793. UpdateSampleRate and UpdateLatency invert this
        /// table, so each of its six codes round-trips.
        /// </summary>
        private readonly int[,] ModeRateControlTable = new[,] { { 1024, 1280, 1536 }, { 1281, 1537, 1793 } };
        private readonly int totalReceivers;
        private readonly int totalTransmitters;

        public Model(int transmitterCount, int receiverCount)
        {
            totalTransmitters = transmitterCount;
            totalReceivers = receiverCount;
            CobraNetStatusData = new CobraNetStatusDataView();
            TransmitterData = new ObservableCollection<TransmitterDataView>();
            ReceiverData = new ObservableCollection<ReceiverDataView>();
            Latency = new ViewProperty<int>(SetModeRateControl);
            SampleRate = new ViewProperty<int>(SetModeRateControl);
            TxLink = new ViewProperty<TriStateEnum>();
            RxLink = new ViewProperty<TriStateEnum>();
            Local = new ViewProperty<TriStateEnum>();
            Bridged = new ViewProperty<TriStateEnum>();

            for (var i = 0; i < transmitterCount; ++i)
            {
                TransmitterData.Add(new TransmitterDataView(i));
            }

            for (var i = 0; i < receiverCount; ++i)
            {
                ReceiverData.Add(new ReceiverDataView(i));
            }

            // The subscription is not stored, so it is never disposed and stays active as long as
            // the bus delivers messages.
            DeviceMessageBus.AsObservable<HmiMessage>()
               .Do(i => Handle(i))
               .Subscribe();

            // This is issued last, after the collections and the subscription exist, so an echo
            // arriving on the bus can already be handled.
            CommandBus.Execute(new CobraNetSetupCommand(3));
        }

        public virtual ViewProperty<int> Latency { get; private set; }
        public virtual ViewProperty<int> SampleRate { get; private set; }
        public virtual ObservableCollection<TransmitterDataView> TransmitterData { get; private set; }
        public virtual ObservableCollection<ReceiverDataView> ReceiverData { get; private set; }
        public virtual CobraNetStatusDataView CobraNetStatusData { get; private set; }
        public virtual ViewProperty<TriStateEnum> TxLink { get; private set; }
        public virtual ViewProperty<TriStateEnum> RxLink { get; private set; }
        public virtual ViewProperty<TriStateEnum> Local { get; private set; }
        public virtual ViewProperty<TriStateEnum> Bridged { get; private set; }

        private void Handle(HmiMessage info)
        {
            int value;
            // Only modeRateControl and rs485Bridge echoes are acted on; every other command falls
            // through untouched.
            switch (info.CommandEcho)
            {
                case "modeRateControl":
                    // One code feeds both indicators and is also stored as the DSP mode rate; for
                    // example, 1537 gives SampleRate 1 and Latency 1.
                    value = ConvertToInt(info.Data);
                    UpdateSampleRate(value);
                    UpdateLatency(value);
                    SetModeRate(value);
                    break;
                case "rs485Bridge":
                    value = ConvertToInt(info.Data);
                    UpdateBridgeState(value);
                    break;
            }
        }

        private int ConvertToInt(string value)
        {
            // Convert.ToInt32 returns 0 for null and throws FormatException for non-numeric text.
            return Convert.ToInt32(value);
        }

        private void UpdateBridgeState(int value)
        {
            // A value of 0 lights Local, 2 lights Bridged, and any other value, such as 1, turns
            // both off.
            if (value == 0)
                SetBridgeStateToLocal();
            else if (value == 2)
                SetBridgeStateToBridged();
            else
                SetBridgeStateToOff();
        }

        private void SetBridgeStateToLocal()
        {
            Bridged.UpdateValue = TriStateEnum.Off;
            Local.UpdateValue = TriStateEnum.Green;
        }

        private void SetBridgeStateToBridged()
        {
            Bridged.UpdateValue = TriStateEnum.Green;
            Local.UpdateValue = TriStateEnum.Off;
        }

        private void SetBridgeStateToOff()
        {
            Bridged.UpdateValue = TriStateEnum.Off;
            Local.UpdateValue = TriStateEnum.Off;
        }

        private void UpdateSampleRate(int value)
        {
            var sampleRate = 0;
            // Codes from the second table row (1281, 1537, 1793) give 1; the first row and any
            // unknown code give 0.
            switch (value)
            {
                case 1024:
                    sampleRate = 0;
                    break;
                case 1280:
                    sampleRate = 0;
                    break;
                case 1281:
                    sampleRate = 1;
                    break;
                case 1536:
                    sampleRate = 0;
                    break;
                case 1537:
                    sampleRate = 1;
                    break;
                case 1793:
                    sampleRate = 1;
                    break;
                default:
                    sampleRate = 0;
                    break;
            }
            SampleRate.UpdateValue = sampleRate;
            // Copies both current values to every transmitter. It runs again after UpdateLatency,
            // so the latency is refreshed on that second pass.
            UpdateTransmitterSampleRateInformation();
        }

        private void UpdateLatency(int value)
        {
            var latency = 0;
            // The result is the column within the table row: 1024 and 1281 give 0, 1280 and 1537
            // give 1, 1536 and 1793 give 2. An unknown code gives 0, which together with sample
            // rate 0 maps back to 1024.
            switch (value)
            {
                case 1024:
                    latency = 0;
                    break;
                case 1280:
                    latency = 1;
                    break;
                case 1281:
                    latency = 0;
                    break;
                case 1536:
                    latency = 2;
                    break;
                case 1537:
                    latency = 1;
                    break;
                case 1793:
                    latency = 2;
                    break;
                default:
                    latency = 0;
                    break;
            }
            Latency.UpdateValue = latency;
            UpdateTransmitterSampleRateInformation();
        }

        private void UpdateTransmitterSampleRateInformation()
        {
            for (int i = 0; i < totalTransmitters; ++i)
            {
                TransmitterData[i].SampleRate = SampleRate.Value;
                TransmitterData[i].Latency = Latency.Value;
            }
        }

        private void SetModeRate(int value)
        {
            // Only the shared DspProcessor copy changes here; no command is sent.
            DspProcessor.GetInstance().ModeRateControlValue = value;
        }

        private void SetModeRateControl()
        {
            // Both values index the table directly, so SampleRate must stay at 0 or 1 and Latency
            // from 0 to 2, or the lookup throws IndexOutOfRangeException.
            var value = ModeRateControlTable[SampleRate.Value, Latency.Value];
            SetModeRate(value);
            // This touches transmitters 0 to 3, so TransmitterData must hold at least four
            // entries.
            foreach (var i in Enumerable.Range(0, 4))
            {
                TransmitterData[i].SetSubFormat(SampleRate.Value, Latency.Value);
            }
            const string command = "modeRateControl";
            // For example, SampleRate 0 with Latency 1 sends "modeRateControl 1280".
            var set = string.Format("{0} {1}", command, value);
            CommandBus.Execute(new SimpleHmiSetCommand(set));
        }

        public void GetUpdatedValues()
        {
            // Queues get commands for receivers 0 to 7 and transmitters 0 to 3, whatever counts
            // were passed to the constructor.
            foreach (var i in Enumerable.Range(0, 8))
            {
                var get = string.Format("rxStatus {0}", i);
                CommandBus.Execute(new SimpleHmiGetCommand(get));
            }
            foreach (var i in Enumerable.Range(0, 4))
            {
                var get = string.Format("txReceivers {0}", i);
                CommandBus.Execute(new SimpleHmiGetCommand(get));
            }
            CommandBus.Execute(new Rs485BridgeCommand());
            CobraNetStatusData.GetErrors();
            CommandBus.Execute(new CobraNetSetupCommand(0));
            // The link indicators are computed from the Active values held at this moment, which
            // include replies to the requests above only if those have already been applied.
            UpdateTxLink();
            UpdateRxLink();
        }

        private void UpdateTxLink()
        {
            var isLinked = TransmitterData.Any(f => f.Active.Value == TriStateEnum.Green);
            SetLinkState(TxLink, isLinked);
        }

        private void UpdateRxLink()
        {
            var isLinked = ReceiverData.Any(f => f.Active.Value == TriStateEnum.Green);
            SetLinkState(RxLink, isLinked);
        }

        /// <summary>
        /// True lights the indicator Green and false turns it Off, so a collection with no active
        /// entry, including an empty one, shows Off.
        /// </summary>
        private void SetLinkState(ViewProperty<TriStateEnum> property, bool state)
        {
            if (state)
                property.UpdateValue = TriStateEnum.Green;
            else property.UpdateValue = TriStateEnum.Off;
        }
    }
}
