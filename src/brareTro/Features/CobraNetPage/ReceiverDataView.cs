/*
 * Tracks one receiver, chosen by index. Each instance listens to every HMI echo on the device bus
 * and keeps only those whose first argument is its own index. From these it updates its bundle,
 * priority, active state and eight sub-channel mappings. Values from echoes and values set from
 * the view are both mirrored into the DspProcessor singleton's receiver arrays. The setter
 * callbacks send a set command and then a get command for the same item, so the device's echo can
 * update the property again.
 */
using System;
using System.Reactive.Linq;
using brareTro.Device.Commands;
using brareTro.Device.DspElements;
using brareTro.Events;
using brareTro.Infrastructure;
using brareTro.Model;

namespace brareTro.Features.CobraNetPage
{
    public class ReceiverDataView
    {
        /// <summary>
        /// The index becomes Receiver, which filters incoming messages and selects the slot in the
        /// DspProcessor arrays.
        /// </summary>
        public ReceiverDataView(int index)
        {
            Receiver = index;
            BundleNumber = new ViewProperty<int>(SetBundleNumber);
            Priority = new ViewProperty<int>(SetPriority);
            Active = new ViewProperty<TriStateEnum>();
            SubChannel1 = new ViewProperty<int>(SetSubChannel1);
            SubChannel2 = new ViewProperty<int>(SetSubChannel2);
            SubChannel3 = new ViewProperty<int>(SetSubChannel3);
            SubChannel4 = new ViewProperty<int>(SetSubChannel4);
            SubChannel5 = new ViewProperty<int>(SetSubChannel5);
            SubChannel6 = new ViewProperty<int>(SetSubChannel6);
            SubChannel7 = new ViewProperty<int>(SetSubChannel7);
            SubChannel8 = new ViewProperty<int>(SetSubChannel8);

            // Every instance subscribes to the whole stream, so each message is examined once per
            // receiver view.
            DeviceMessageBus.AsObservable<HmiMessage>()
                            .Do(i=>Handle(i))
                            .Subscribe();
        }

        public int Receiver { get; private set; }
        public virtual ViewProperty<int> BundleNumber { get; private set; }
        public virtual ViewProperty<int> Priority { get; private set; }
        public virtual ViewProperty<TriStateEnum> Active { get; private set; }
        public virtual ViewProperty<int> SubChannel1 { get; private set; }
        public virtual ViewProperty<int> SubChannel2 { get; private set; }
        public virtual ViewProperty<int> SubChannel3 { get; private set; }
        public virtual ViewProperty<int> SubChannel4 { get; private set; }
        public virtual ViewProperty<int> SubChannel5 { get; private set; }
        public virtual ViewProperty<int> SubChannel6 { get; private set; }
        public virtual ViewProperty<int> SubChannel7 { get; private set; }
        public virtual ViewProperty<int> SubChannel8 { get; private set; }

        private void Handle(HmiMessage info)
        {
            // Other command echoes are ignored, and so are messages for other receivers, which
            // return early.
            switch (info.CommandEcho)
            {
                case "rxBundle":
                    // The index is compared as text, so "3" matches receiver 3 but "03" does not.
                    if (!info.FirstArgument.Equals(Receiver.ToString())) return;
                    BundleNumber.UpdateValue = UpdateBundle(info.Data);
                    break;
                case "rxPriority":
                    if (!info.FirstArgument.Equals(Receiver.ToString())) return;
                    Priority.UpdateValue = UpdatePriority(info.Data);
                    break;
                case "rxStatus":
                    if (!info.FirstArgument.Equals(Receiver.ToString())) return;
                    SetActiveState(info.Data);
                    break;
                case "rxSubMap":
                    if (!info.FirstArgument.Equals(Receiver.ToString())) return;
                    // SecondArgument picks sub-channel 0 to 7, which is stored in SubChannel1 to
                    // SubChannel8. Other numbers are ignored, and non-numeric text throws
                    // FormatException.
                    var index = Convert.ToInt32(info.SecondArgument);
                    switch (index)
                    {
                        case 0:
                            SubChannel1.UpdateValue = UpdateSubMap(index, info.Data);
                            break;
                        case 1:
                            SubChannel2.UpdateValue = UpdateSubMap(index, info.Data);
                            break;
                        case 2:
                            SubChannel3.UpdateValue = UpdateSubMap(index, info.Data);
                            break;
                        case 3:
                            SubChannel4.UpdateValue = UpdateSubMap(index, info.Data);
                            break;
                        case 4:
                            SubChannel5.UpdateValue = UpdateSubMap(index, info.Data);
                            break;
                        case 5:
                            SubChannel6.UpdateValue = UpdateSubMap(index, info.Data);
                            break;
                        case 6:
                            SubChannel7.UpdateValue = UpdateSubMap(index, info.Data);
                            break;
                        case 7:
                            SubChannel8.UpdateValue = UpdateSubMap(index, info.Data);
                            break;
                    }
                    break;

            }
        }

        private int UpdateBundle(string value)
        {
            // Parses the value, stores it in this receiver's slot of RxBundleValue and returns it.
            // It serves both device echoes and local sets.
            var val = Convert.ToInt32(value);
            DspProcessor.GetInstance().RxBundleValue[Receiver] = val;
            return val;
        }

        private int UpdatePriority(string value)
        {
            var val = Convert.ToInt32(value);
            DspProcessor.GetInstance().RxPriorityValue[Receiver] = val;
            return val;
        }

        private int UpdateSubMap( int subChannel, string value)
        {
            var val = Convert.ToInt32(value);
            // The shared array is indexed by receiver and then sub-channel, so both must lie
            // within its bounds.
            DspProcessor.GetInstance().RxSubMapValue[Receiver,subChannel] = val;
            return val;
        }

        private void SetActiveState(string value)
        {
            var count = Convert.ToInt32(value);
            // Data is a count: any value above zero marks the receiver active, and zero or a
            // negative value turns it Off.
            if (count > 0)
                Active.UpdateValue = TriStateEnum.Green;
            else
                Active.UpdateValue = TriStateEnum.Off;
        }

        private void SetBundleNumber()
        {
            var command = "rxBundle";
            var receiver = Receiver.ToString();
            var value = BundleNumber.Value.ToString();
            // For receiver 2 with bundle 5 this sends "rxBundle 2 5" and then "rxBundle 2"; the
            // set is queued before the get, so the read-back follows the change.
            var set = string.Format("{0} {1} {2}", command, receiver, value);
            var get = string.Format("{0} {1}", command, receiver);
            CommandBus.Execute(new SimpleHmiSetCommand(set));
            CommandBus.Execute(new SimpleHmiGetCommand(get));
            // The local DspProcessor copy is updated at once, without waiting for the echo.
            UpdateBundle(value);
        }

        private void SetPriority()
        {
            var command = "rxPriority";
            var receiver = Receiver.ToString();
            var value = Priority.Value.ToString();
            var set = string.Format("{0} {1} {2}", command, receiver, value);
            var get = string.Format("{0} {1}", command, Receiver);
            CommandBus.Execute(new SimpleHmiSetCommand(set));
            CommandBus.Execute(new SimpleHmiGetCommand(get));
            UpdatePriority(value);
        }

        private void SetSubChannel(int subChannel, int value)
        {
            var command = "rxSubMap";
            var receiver = Receiver.ToString();
            var subChannelValue = value.ToString();
            // For example, receiver 1, sub-channel 3 and value 12 give "rxSubMap 1 3 12" and the
            // read-back "rxSubMap 1 3".
            var set = string.Format("{0} {1} {2} {3}", command, receiver,subChannel, subChannelValue);
            var get = string.Format("{0} {1} {2}", command, Receiver, subChannel);
            CommandBus.Execute(new SimpleHmiSetCommand(set));
            CommandBus.Execute(new SimpleHmiGetCommand(get));
            UpdateSubMap(subChannel, subChannelValue);
        }

        private void SetSubChannel1()
        {
            // Each wrapper maps the one-based property to the zero-based sub-channel index that
            // the commands and the echo handler use.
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
