/*
 * Holds the view-side settings for one transmitter, identified by the index passed to the
 * constructor, and keeps them in step with the device. Incoming HmiMessage echoes from
 * DeviceMessageBus are matched on command and transmitter index and parsed to integers. The
 * results are written into ViewProperty values through UpdateValue and mirrored into the shared
 * DspProcessor instance's per-transmitter arrays. In the other direction, each ViewProperty is
 * built with a Set method that formats a text command and executes it on CommandBus. Several of
 * these also send a get command, so the device's echo flows back through Handle.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using brareTro.Device.Commands;
using brareTro.Device.DspElements;
using brareTro.Events;
using brareTro.Infrastructure;
using brareTro.Model;

namespace brareTro.Features.CobraNetPage
{
    public class TransmitterDataView
    {
        /// <summary>
        /// Indexed as [resolution, sample rate index, latency index] with sizes 3, 2 and 3.
        /// UpdateSubFormat lists the same words grouped by the first index, so a word chosen here
        /// maps back to the resolution that chose it; edit both together.
        /// </summary>
        private readonly int[,,] TxSubFormatTable = new int[,,]
                                                      {
                                                          {
                                                              {266240, 270336, 278528},
                                                              {1318912, 1327104, 1343488}
                                                          },
                                                          {
                                                              {331776, 335872, 344064},
                                                              {1384448, 1392640, 1409024}
                                                          },
                                                          {
                                                              {397312, 401408, 409600},
                                                              {1449984, 1458176, 1474560}
                                                          }
                                                      };

        public TransmitterDataView(int index)
        {
            Transmitter = index;

            BundleNumber = new ViewProperty<int>(SetBundleNumber);
            Priority = new ViewProperty<int>(SetPriority);

            Active = new ViewProperty<TriStateEnum>();

            UnicastMode = new ViewProperty<int>(SetUnicastMode);
            MaxUnicastMode = new ViewProperty<int>(SetMaxUnicast);

            SubChannel1 = new ViewProperty<int>(SetSubChannel1);
            SubChannel2 = new ViewProperty<int>(SetSubChannel2);
            SubChannel3 = new ViewProperty<int>(SetSubChannel3);
            SubChannel4 = new ViewProperty<int>(SetSubChannel4);
            SubChannel5 = new ViewProperty<int>(SetSubChannel5);
            SubChannel6 = new ViewProperty<int>(SetSubChannel6);
            SubChannel7 = new ViewProperty<int>(SetSubChannel7);
            SubChannel8 = new ViewProperty<int>(SetSubChannel8);

            Resolution = new ViewProperty<int>(SetResolution);
            TxSubCount = new ViewProperty<int>(SetTxSubCount);

            // Every instance receives every HmiMessage on the bus, which is why Handle checks the
            // transmitter index before acting.
            DeviceMessageBus
                .AsObservable<HmiMessage>()
                .Do(i => Handle(i))
                .Subscribe();
        }

        /// <summary>
        /// Compared as a decimal string with each message's FirstArgument, and used as the first
        /// index into the DspProcessor arrays.
        /// </summary>
        public int Transmitter { get; private set; }

        //bundle number

        public virtual ViewProperty<int> BundleNumber { get; private set; }
        public virtual ViewProperty<int> Priority { get; private set; }

        public virtual ViewProperty<TriStateEnum> Active { get; private set; }

        public virtual ViewProperty<int> UnicastMode { get; private set; }
        public virtual ViewProperty<int> MaxUnicastMode { get; private set; }

        public virtual ViewProperty<int> SubChannel1 { get; private set; }
        public virtual ViewProperty<int> SubChannel2 { get; private set; }
        public virtual ViewProperty<int> SubChannel3 { get; private set; }
        public virtual ViewProperty<int> SubChannel4 { get; private set; }
        public virtual ViewProperty<int> SubChannel5 { get; private set; }
        public virtual ViewProperty<int> SubChannel6 { get; private set; }
        public virtual ViewProperty<int> SubChannel7 { get; private set; }
        public virtual ViewProperty<int> SubChannel8 { get; private set; }

        public virtual ViewProperty<int> Resolution { get; private set; }
        public virtual ViewProperty<int> TxSubCount { get; private set; }

        /// <summary>
        /// These two are not sent when changed; SetResolution reads them as the second and third
        /// table indexes, so they must be in 0..1 and 0..2 before Resolution changes.
        /// </summary>
        public int SampleRate { get; set; }
        public int Latency { get; set; }

        private void Handle(HmiMessage info)
        {
            // Commands not listed here are ignored, and every handled case returns without effect
            // when the message names another transmitter.
            switch (info.CommandEcho)
            {
                case TxCommands.TRANSMIT_BUNDLE_NUMBER:
                    if (!info.FirstArgument.Equals(Transmitter.ToString()))
                    {
                        return;
                    }
                    BundleNumber.UpdateValue = UpdateBundle(info.Data);
                    break;
                case TxCommands.TRANSMIT_PRIORITY:
                    if (!info.FirstArgument.Equals(Transmitter.ToString()))
                    {
                        return;
                    }

                    Priority.UpdateValue = UpdatePriority(info.Data);
                    break;
                case TxCommands.TRANSMIT_SUBCHANNEL_MAP:
                    if (!info.FirstArgument.Equals(Transmitter.ToString()))
                    {
                        return;
                    }

                    // SecondArgument 0..7 selects SubChannel1..8; any other number matches no
                    // case, so neither the view nor the DspProcessor map is updated.
                    int subChannel = Convert.ToInt32(info.SecondArgument);
                    switch (subChannel)
                    {
                        case 0:
                            SubChannel1.UpdateValue = UpdateSubMap(subChannel, info.Data);
                            break;
                        case 1:
                            SubChannel2.UpdateValue = UpdateSubMap(subChannel, info.Data);
                            break;
                        case 2:
                            SubChannel3.UpdateValue = UpdateSubMap(subChannel, info.Data);
                            break;
                        case 3:
                            SubChannel4.UpdateValue = UpdateSubMap(subChannel, info.Data);
                            break;
                        case 4:
                            SubChannel5.UpdateValue = UpdateSubMap(subChannel, info.Data);
                            break;
                        case 5:
                            SubChannel6.UpdateValue = UpdateSubMap(subChannel, info.Data);
                            break;
                        case 6:
                            SubChannel7.UpdateValue = UpdateSubMap(subChannel, info.Data);
                            break;
                        case 7:
                            SubChannel8.UpdateValue = UpdateSubMap(subChannel, info.Data);
                            break;
                    }

                    break;

                case TxCommands.TRANSMIT_UNICAST_MODE:
                    if (!info.FirstArgument.Equals(Transmitter.ToString()))
                    {
                        return;
                    }

                    UnicastMode.UpdateValue = UpdateUnicastMode(info.Data);
                    break;
                case TxCommands.TRANSMIT_MAX_UNICAST:
                    if (!info.FirstArgument.Equals(Transmitter.ToString()))
                    {
                        return;
                    }

                    MaxUnicastMode.UpdateValue = UpdateMaxUnicastMode(info.Data);
                    break;
                case TxCommands.TRANSMIT_SUBFORMAT:
                    if (!info.FirstArgument.Equals(Transmitter.ToString()))
                    {
                        return;
                    }
                    // Only the resolution row is recovered from the echoed word; SampleRate and
                    // Latency are left as they were, while the raw word goes to the shared cache.
                    UpdateSubFormat(ConvertToInt(info.Data));
                    DspProcessor.GetInstance().TxSubFormatValue[Transmitter] = ConvertToInt(info.Data);
                    break;
                case TxCommands.TRANSMIT_SUBCOUNT:
                    if (!info.FirstArgument.Equals(Transmitter.ToString()))
                    {
                        return;
                    }

                    UpdateSubCount(ConvertToInt(info.Data));
                    break;
                case TxCommands.TRANSMIT_RECEIVERS:
                    // Ensure that this message only addresses this transmitter then handle it
                    if (!info.FirstArgument.Equals(Transmitter.ToString()))
                    {
                        return;
                    }
                    // The receivers reply only drives the Active indicator; no count is stored.
                    SetActiveState(info.Data);
                    break;
               
            }
        }

        private int UpdateUnicastMode(string value)
        {
            int uValue = ConvertToInt(value);
            DspProcessor.GetInstance().TxUnicastValue[Transmitter] = uValue;
            return uValue;
        }

        private int UpdateMaxUnicastMode(string value)
        {
            // The device counts the maximum from 1 while the view is 0-based: a device value of 4
            // is cached as 4 but shown as 3, and SetMaxUnicast adds the 1 back.
            int muValue = ConvertToInt(value);
            DspProcessor.GetInstance().TxMaxUnicastValue[Transmitter] = muValue;
            return muValue - 1;
        }

        private int UpdateBundle(string value)
        {
            int nValue = ConvertToInt(value);
            DspProcessor.GetInstance().TxBundleValue[Transmitter] = nValue;

            return nValue;
        }

        private int UpdatePriority(string value)
        {
            int pValue = ConvertToInt(value);
            DspProcessor.GetInstance().TxPriorityValue[Transmitter] = pValue;

            return pValue;
        }

        private int UpdateSubMap(int subChannel, string value)
        {
            int sValue = ConvertToInt(value);
            // This cache is two-dimensional, indexed [transmitter, subchannel 0..7].
            DspProcessor.GetInstance().TxSubMapValue[Transmitter, subChannel] = sValue;
            return sValue;
        }

        /// <summary>
        /// Sets the active state.
        /// </summary>
        /// <param name="value">The value.</param>
        private void SetActiveState(string value)
        {
            int activeState = ConvertToInt(value);

            // Any positive value lights Green; zero or negative shows Off, so this indicator never
            // shows Yellow or Red.
            if (activeState > 0)
            {
                Active.UpdateValue = TriStateEnum.Green;
            }
            else
            {
                Active.UpdateValue = TriStateEnum.Off;
            }
        }

        private void UpdateSubCount(int value)
        {
            // Shared by the echo path and SetTxSubCount, so the view value and the cache are
            // updated the same way from both directions.
            TxSubCount.UpdateValue = value;
            DspProcessor.GetInstance().TxSubCountValue[Transmitter] = value;
        }

        /// <summary>
        /// Maps a sub-format word back to its row in TxSubFormatTable. Unknown words fall back to
        /// resolution 0 rather than raising an error.
        /// </summary>
        private void UpdateSubFormat(int value)
        {
            int resolution = 0;

            // For example, 335872 sits in the middle group and yields resolution 1, the row
            // SetSubFormat read it from.
            switch (value)
            {
                case 266240:
                case 270336:
                case 278528:
                case 1318912:
                case 1327104:
                case 1343488:
                    resolution = 0;
                    break;

                case 331776:
                case 335872:
                case 344064:
                case 1384448:
                case 1392640:
                case 1409024:
                    resolution = 1;
                    break;

                case 397312:
                case 401408:
                case 409600:
                case 1449984:
                case 1458176:
                case 1474560:
                    resolution = 2;
                    break;

                default:
                    resolution = 0;
                    break;
            }

            Resolution.UpdateValue = resolution;
        }

        private int ConvertToInt(string value)
        {
            // Convert.ToInt32 returns 0 for a null string and throws on non-numeric or
            // out-of-range text; such exceptions propagate out of Handle.
            return Convert.ToInt32(value);
        }

        private void SetResolution()
        {
            // Runs when Resolution is set from the view and resends the sub-format using the
            // stored SampleRate and Latency indexes.
            SetSubFormat(SampleRate, Latency);
        }

        public void SetSubFormat(int sampleRateIndex, int latencyIndex)
        {
            // Bits Per Sample determination
            var subFormat = TxSubFormatTable[Resolution.Value, sampleRateIndex, latencyIndex];

            string command = TxCommands.TRANSMIT_SUBFORMAT;
            // Must send to 0-7 channel subchannels
            foreach (int subChannel in Enumerable.Range(0, 8))
            {
                // Each subchannel gets the same word, so one call issues eight set commands of the
                // form command, transmitter, subchannel, word.
                string txCommandSub = string.Format("{0} {1} {2} {3}", command, Transmitter, subChannel, subFormat);

                CommandBus.Execute(new SimpleHmiSetCommand(txCommandSub));
            }
            
            // No get follows, so the cache is updated here from the value that was sent rather
            // than from an echo.
            DspProcessor.GetInstance().TxSubFormatValue[Transmitter] = subFormat;
        }

        private void SetTxSubCount()
        {
            // The cache and view are updated before sending, not from a device echo.
            UpdateSubCount(TxSubCount.Value);

            string command = TxCommands.TRANSMIT_SUBCOUNT;
            string txCommand = string.Format("{0} {1} {2}", command, Transmitter, TxSubCount.Value);

            CommandBus.Execute(new SimpleHmiSetCommand(txCommand));
        }

        private void SetUnicastMode()
        {
            // Unicast mode 0 sends 8388607, mode 1 sends the maximum as the device counts it (the
            // 0-based view value plus 1, as SetMaxUnicast sends), and any other mode sends 0.
            int unicast = 0;
            if (UnicastMode.Value == 0)
            {
                unicast = 8388607;
            }
            if (UnicastMode.Value == 1)
            {
                unicast = MaxUnicastMode.Value + 1;
            }

            string command = TxCommands.TRANSMIT_UNICAST_MODE;
            string txCommand = string.Format("{0} {1} {2}", command, Transmitter, unicast);

            CommandBus.Execute(new SimpleHmiSetCommand(txCommand));
            // The cache holds the value actually sent, for example 8388607 in mode 0, not the
            // view's mode number.
            DspProcessor.GetInstance().TxUnicastValue[Transmitter] = unicast;
        }

        private void SetMaxUnicast()
        {
            // Converts the 0-based view value back to the device's count.
            int maxUnicast = MaxUnicastMode.Value + 1; 

            string command = TxCommands.TRANSMIT_MAX_UNICAST;
            string txCommand = string.Format("{0} {1} {2}", command, Transmitter, maxUnicast);

            CommandBus.Execute(new SimpleHmiSetCommand(txCommand));
            DspProcessor.GetInstance().TxMaxUnicastValue[Transmitter] = maxUnicast;

            // Resending the unicast mode matters when mode 1 is selected, because that mode sends
            // the maximum and must carry the new value.
            SetUnicastMode();
        }

        private void SetBundleNumber()
        {
            // Which command to get
            string command = TxCommands.TRANSMIT_BUNDLE_NUMBER;
            string txCommand = string.Format("{0} {1} {2}", command, Transmitter, BundleNumber.Value);
            // The get carries no value; the device's reply arrives as a TRANSMIT_BUNDLE_NUMBER
            // echo that Handle writes into BundleNumber and the cache.
            string txCommandGet = string.Format("{0} {1}", command, Transmitter);

            // Set the bundle number: off = 0, anything else = bundle number
            CommandBus.Execute(new SimpleHmiSetCommand(txCommand));

            // Must GET the information to update
            CommandBus.Execute(new SimpleHmiGetCommand(txCommandGet));
        }

        /// <summary>
        /// Uses the same set-then-get pattern, so the confirmed value reaches Priority and
        /// TxPriorityValue only through the echo.
        /// </summary>
        private void SetPriority()
        {
            string command = TxCommands.TRANSMIT_PRIORITY;
            string txCommand = string.Format("{0} {1} {2}", command, Transmitter, Priority.Value);
            string txCommandGet = string.Format("{0} {1}", command, Transmitter);

            CommandBus.Execute(new SimpleHmiSetCommand(txCommand));

            CommandBus.Execute(new SimpleHmiGetCommand(txCommandGet));
        }

        private void SetSubChannel(int subChannel, int value)
        {
            string command = TxCommands.TRANSMIT_SUBCHANNEL_MAP;
            string txCommand = string.Format("{0} {1} {2} {3}", command, Transmitter, subChannel, value);
            // The get includes the subchannel, so the echo's SecondArgument routes the reply to
            // the matching SubChannel property in Handle.
            string txCommandGet = string.Format("{0} {1} {2}", command, Transmitter, subChannel);

            CommandBus.Execute(new SimpleHmiSetCommand(txCommand));

            CommandBus.Execute(new SimpleHmiGetCommand(txCommandGet));
        }

        /// <summary>
        /// These eight wrappers bind SubChannel1..8 to indexes 0..7, which must match the case
        /// numbers in Handle's subchannel switch.
        /// </summary>
        private void SetSubChannel1()
        {
            SetSubChannel(0, SubChannel1.Value);
        }

        private void SetSubChannel2()
        {
            SetSubChannel(1, SubChannel2.Value);
        }

        private void SetSubChannel3()
        {
            SetSubChannel(2, SubChannel3.Value);
        }

        private void SetSubChannel4()
        {
            SetSubChannel(3, SubChannel4.Value);
        }

        private void SetSubChannel5()
        {
            SetSubChannel(4, SubChannel5.Value);
        }

        private void SetSubChannel6()
        {
            SetSubChannel(5, SubChannel6.Value);
        }

        private void SetSubChannel7()
        {
            SetSubChannel(6, SubChannel7.Value);
        }

        private void SetSubChannel8()
        {
            SetSubChannel(7, SubChannel8.Value);
        }
    }
} 
