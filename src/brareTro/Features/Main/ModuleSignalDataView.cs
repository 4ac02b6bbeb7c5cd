/*
 * Holds input, level, current and voltage view properties for two channels of one module and keeps
 * them updated from device bus messages. Initialize creates the properties, applies default levels
 * and meter values, and then subscribes to attenuation, signal and connection messages. Signal and
 * attenuation messages for a different CurrentModule are ignored. Level1 and Level2 carry
 * callbacks that record the level in the shared DeviceState and send the combined level string as
 * a bus command. Attenuation replies record the level without sending it. Any connection event
 * other than Disconnected restores the defaults.
 */
using System;
using System.Reactive.Linq;
using brareTro.Device;
using brareTro.Device.Commands;
using brareTro.Events;
using brareTro.Infrastructure;
using brareTro.Model;

namespace brareTro.Features.Main {
  public class ModuleSignalDataView : AbstractDataViewBase {

    public ModuleSignalDataView(Module module) : base(module) {
      Initialize();
    }

    public virtual ViewProperty<double> Input1PreSignal { get; private set; }
    public virtual ViewProperty<double> Input1PostSignal { get; private set; }
    public virtual ViewProperty<double> Level1 { get; private set; }
    public virtual ViewProperty<double> Output1Current { get; private set; }
    public virtual ViewProperty<double> Output1Voltage { get; private set; }

    public virtual ViewProperty<double> Input2PreSignal { get; private set; }
    public virtual ViewProperty<double> Input2PostSignal { get; private set; }
    public virtual ViewProperty<double> Level2 { get; private set; }
    public virtual ViewProperty<double> Output2Current { get; private set; }
    public virtual ViewProperty<double> Output2Voltage { get; private set; }

    public virtual TemperatureDataView TemperatureData { get; private set; }
    public virtual PowerSupplyDataView PowerSupplyData { get; private set; }

    private void Initialize() {
      Input1PreSignal = new ViewProperty<double>();
      Input1PostSignal = new ViewProperty<double>();
      Level1 = new ViewProperty<double>(SetChannel1Level);
      Output1Current = new ViewProperty<double>();
      Output1Voltage = new ViewProperty<double>();

      Input2PreSignal = new ViewProperty<double>();
      Input2PostSignal = new ViewProperty<double>();
      Level2 = new ViewProperty<double>(SetChannel2Level);
      Output2Current = new ViewProperty<double>();
      Output2Voltage = new ViewProperty<double>();

      TemperatureData = new TemperatureDataView();
      PowerSupplyData = new PowerSupplyDataView();

      // SetDefaults writes to Level1, Level2 and the input properties, so it must run after they
      // are created above.
      SetDefaults();

      DeviceMessageBus.AsObservable<AttenuationMessage>().Do(i => Handle(i)).Subscribe();
      DeviceMessageBus.AsObservable<ModuleSignalMessage>().Do(i => Handle(i)).Subscribe();
      DeviceMessageBus.AsObservable<ConnectionMessage>().Do(i => Handle(i)).Subscribe();

    }

    private void SetDefaults() {
      // These are the starting values before any device reply; both channels get the same level
      // and input readings.
      const double attenuation = -51.75;
      const double preSignal = -24;
      const double postSignal = -40;

      Level1.UpdateValue = attenuation;
      Level2.UpdateValue = attenuation;

      Input1PreSignal.UpdateValue = preSignal;
      Input1PostSignal.UpdateValue = postSignal;

      Input2PreSignal.UpdateValue = preSignal;
      Input2PostSignal.UpdateValue = postSignal;
    }

    /// <summary>
    /// Restores the defaults on any connection event other than Disconnected.
    /// </summary>
    private void Handle(ConnectionMessage info) {
      if(info.ConnectionEvent == ConnectionEventType.Disconnected) return;

      SetDefaults();
    }

    private void Handle(AttenuationMessage info) {
      // Only messages whose CurrentModule equals this view's module are applied.
      if(CurrentModule != info.CurrentModule) return;

      // Channels other than 1 and 2 are ignored.
      switch(info.Channel) {
      case 1:
        Level1.UpdateValue = info.Decible;
        // Passing true records the device-reported level in DeviceState without sending a command
        // back to the device.
        SetChannel1Level(true);
        break;
      case 2:
        Level2.UpdateValue = info.Decible;
        SetChannel2Level(true);
        break;
      }
    }

    private void Handle(ModuleSignalMessage info) {
      if(CurrentModule != info.CurrentModule) return;

      // One signal message updates the readings of both channels at once.
      SetChannel1Values(info);
      SetChannel2Values(info);
    }

    private void SetChannel1Values(ModuleSignalMessage info) {
      Input1PreSignal.UpdateValue = info.Input1_PreSignal;
      Input1PostSignal.UpdateValue = info.Input1_PostSignal;
      Output1Current.UpdateValue = info.Output1_Current;
      Output1Voltage.UpdateValue = info.Output1_Voltage;
    }

    private void SetChannel2Values(ModuleSignalMessage info) {
      Input2PreSignal.UpdateValue = info.Input2_PreSignal;
      Input2PostSignal.UpdateValue = info.Input2_PostSignal;
      Output2Current.UpdateValue = info.Output2_Current;
      Output2Voltage.UpdateValue = info.Output2_Voltage;
    }

    /// <summary>
    /// The parameterless overloads are the level callbacks and always send the command; the bool
    /// overloads let the attenuation handler skip sending.
    /// </summary>
    private void SetChannel1Level() {
      SetLevel(1, Level1.Value, false);
    }

    private void SetChannel2Level() {
      SetLevel(2, Level2.Value, false);
    }

    private void SetChannel1Level(bool updateOnly) {
      SetLevel(1, Level1.Value, updateOnly);
    }

    private void SetChannel2Level(bool updateOnly) {
      SetLevel(2, Level2.Value, updateOnly);
    }

    /// <summary>
    /// Stores the level for this module and channel in the DeviceState singleton and then, unless
    /// updateOnly, sends the combined string from GetLevelValue; the store must come first because
    /// the sent string is read back from that state.
    /// </summary>
    private void SetLevel(int channel, double level, bool updateOnly) {
      DeviceState state = DeviceState.GetInstance();
      state.SetLevel(CurrentModule, channel, level);
      if(!updateOnly) {
        string levelValue = state.GetLevelValue();
        CommandBus.Execute(new BusCommand(1, 80, levelValue));
      }
    }
  }
}
