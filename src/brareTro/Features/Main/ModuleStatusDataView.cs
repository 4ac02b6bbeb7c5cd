/*
 * A view model that shows one light per status flag of a single module. It subscribes to
 * ModuleStatusMessage on DeviceMessageBus, ignores messages for other modules, and sets each
 * flag's light to Green when its value is positive and to Off otherwise. All properties are
 * created before the subscription, so the handler never sees them unset.
 */
using System;
using System.Reactive.Linq;
using brareTro.Device.DspElements;
using brareTro.Events;
using brareTro.Infrastructure;
using brareTro.Model;
using brareTro.Properties;

namespace brareTro.Features.Main
{
	public class ModuleStatusDataView : AbstractDataViewBase
	{
		/// <summary>
		/// The module passed to the base is the one Handle compares with each message's
		/// MessageModule.
		/// </summary>
		public ModuleStatusDataView(Module module) : base(module)
		{
			DcFault1 = new ViewProperty<TriStateEnum>();
			DcFault2 = new ViewProperty<TriStateEnum>();
			ShortCircuit1 = new ViewProperty<TriStateEnum>();
			ShortCircuit2 = new ViewProperty<TriStateEnum>();
			HighPass1 = new ViewProperty<TriStateEnum>();
			HighPass2 = new ViewProperty<TriStateEnum>();
			Clip1 = new ViewProperty<TriStateEnum>();
			Clip2 = new ViewProperty<TriStateEnum>();
			Mute1 = new ViewProperty<TriStateEnum>();
			Mute2 = new ViewProperty<TriStateEnum>();
			BridgeMode = new ViewProperty<TriStateEnum>();


			DeviceMessageBus
				.AsObservable<ModuleStatusMessage>()
				.Do(i => Handle(i))
				.Subscribe();
		}

		public virtual ViewProperty<TriStateEnum> DcFault1 { get; private set; }
		public virtual ViewProperty<TriStateEnum> DcFault2 { get; private set; }
		public virtual ViewProperty<TriStateEnum> ShortCircuit1 { get; private set; }
		public virtual ViewProperty<TriStateEnum> ShortCircuit2 { get; private set; }
		public virtual ViewProperty<TriStateEnum> HighPass1 { get; private set; }
		public virtual ViewProperty<TriStateEnum> HighPass2 { get; private set; }
		public virtual ViewProperty<TriStateEnum> Clip1 { get; private set; }
		public virtual ViewProperty<TriStateEnum> Clip2 { get; private set; }
		public virtual ViewProperty<TriStateEnum> Mute1 { get; private set; }
		public virtual ViewProperty<TriStateEnum> Mute2 { get; private set; }
		public virtual ViewProperty<TriStateEnum> BridgeMode { get; private set; }

		private void Handle(ModuleStatusMessage info)
		{
			// Messages from the bus arrive for every module; this filter keeps them from
			// overwriting this module's lights.
			if (info.MessageModule != CurrentModule)
				return;

			DcFault1.UpdateValue = GetTriState(info.DC1);
			DcFault2.UpdateValue = GetTriState(info.DC2);
			ShortCircuit1.UpdateValue = GetTriState(info.SC1);
			ShortCircuit2.UpdateValue = GetTriState(info.SC2);
			HighPass1.UpdateValue = GetTriState(info.HPF1);
			HighPass2.UpdateValue = GetTriState(info.HPF2);
			Clip1.UpdateValue = GetTriState(info.Clip1);
			Clip2.UpdateValue = GetTriState(info.Clip2);
			Mute1.UpdateValue = GetTriState(info.Mute1);
			Mute2.UpdateValue = GetTriState(info.Mute2);
			BridgeMode.UpdateValue = GetTriState(info.Bridged);
		}

		/// <summary>
		/// Any positive value, such as 1 or 3, gives Green, while 0 and negatives give Off. This
		/// view never produces Yellow or Red.
		/// </summary>
		private TriStateEnum GetTriState(int input)
		{
			if (input > 0)
				return TriStateEnum.Green;
			return TriStateEnum.Off;
		}
	}
}
