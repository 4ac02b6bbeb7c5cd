/*
 * Drives eight channel LEDs from output meter readings. It subscribes to HmiMessage and keeps only
 * single-argument controlROValue echoes whose argument parses as an integer HMI index. The
 * DspProcessor singleton maps that index to an offset name, and output_meter_1 to output_meter_8
 * each update the matching LED from the uncrunched gain. Initialize runs before the subscription,
 * so ChannelLed exists when messages arrive.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using brareTro.Device;
using brareTro.Device.DspElements;
using brareTro.Events;
using brareTro.Infrastructure;
using brareTro.Model;

namespace brareTro.Features.MainDspPage
{
	public class Model
	{
		public Model()
		{
			Initialize();

			DeviceMessageBus
				.AsObservable<HmiMessage>()
				.Do(i => Handle(i))
				.Subscribe();
		}

		/// <summary>
		/// Added to every uncrunched gain before it is compared with the LED thresholds.
		/// </summary>
		private readonly double mMeterOffset = 13.5;

		public ViewProperty<TriStateEnum>[] ChannelLed { get; private set; }

		private void Handle(HmiMessage info)
		{
			if (info.CommandEcho != "controlROValue")
				return;

			if (info.NumberOfArguments != 1)
				return;

			if (string.IsNullOrEmpty(info.FirstArgument))
				return;

			int hmiIndex = 0;

			if (int.TryParse(info.FirstArgument, out hmiIndex))
			{
				var dsp = DspProcessor.GetInstance();
				var name = dsp.GetOffsetName(hmiIndex);

				switch (name)
				{
					case "output_meter_1":
						// If Data does not parse, ToInt gives -1, and that value is still
						// uncrunched and shown.
						ChannelLed[0].Value = GetGainState(info.Data.ToInt());
						break;
					case "output_meter_2":
						ChannelLed[1].Value = GetGainState(info.Data.ToInt());
						break;
					case "output_meter_3":
						ChannelLed[2].Value = GetGainState(info.Data.ToInt());
						break;
					case "output_meter_4":
						ChannelLed[3].Value = GetGainState(info.Data.ToInt());
						break;
					case "output_meter_5":
						ChannelLed[4].Value = GetGainState(info.Data.ToInt());
						break;
					case "output_meter_6":
						ChannelLed[5].Value = GetGainState(info.Data.ToInt());
						break;
					case "output_meter_7":
						ChannelLed[6].Value = GetGainState(info.Data.ToInt());
						break;
					case "output_meter_8":
						ChannelLed[7].Value = GetGainState(info.Data.ToInt());
						break;
				}
			}
		}

		/// <summary>
		/// For example, an uncrunched -20 plus 13.5 is -6.5, which gives Yellow; -50 gives -36.5,
		/// which is Off; 0 gives 13.5, which is Red.
		/// </summary>
		private TriStateEnum GetGainState(int valueToConvert)
		{
			var crunch = Cruncher.GetInstance();
			var converted = crunch.UNCRUNCH_Gain(valueToConvert) + mMeterOffset;

			if (converted <= -32)
				return TriStateEnum.Off;
			if (converted <= -7)
				return TriStateEnum.Green;
			if (converted <= -1)
				return TriStateEnum.Yellow;
			return TriStateEnum.Red;
		}

		private void Initialize()
		{
			//Range Does not include Upper Bound
			//so 0-7 => (0,1,2,3,4,5,6,7)
			//but also array is zero indexed so 0 based is good

			int range = 8;
			// There is one slot per output meter, so meter n uses index n-1.
			ChannelLed = new ViewProperty<TriStateEnum>[range];

			//GetOffsetName using this index
			foreach (var number in Enumerable.Range(0, range))
			{
				ChannelLed[number] = new ViewProperty<TriStateEnum>();
				ChannelLed[number].UpdateValue = TriStateEnum.Off;
			}
		}
	}
}
