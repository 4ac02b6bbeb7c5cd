/*
 * Mirrors DSP parameter messages from the device bus into the shared DspProcessor singleton, so
 * that its compressor, ducker, mixer, parametric, router and sine generator values follow the
 * device. Handle dispatches on the message's DSP type. Each processor method switches on the
 * lowercased parameter code, converts Value to a number and writes the matching field of the
 * element at ChannelNumber. Unknown types, parameter codes and mixer numbers are ignored.
 * SelectedPreset starts at 0 and the message handling never changes it.
 */
using System;
using System.Reactive.Linq;
using brareTro.Device;
using brareTro.Device.DspElements;
using brareTro.Events;
using brareTro.Infrastructure;

namespace brareTro.Features.Preset {
  public class Model {

    public Model() {
      SelectedPreset = new ViewProperty<int>(0);

      // Each DspMessage is handled as it arrives; nothing here unsubscribes.
      DeviceMessageBus.AsObservable<DspMessage>().Do(Handle).Subscribe();
    }

    public ViewProperty<int> SelectedPreset { get; private set; }

    private void Handle(DspMessage info) {
      switch(info.DspType) {
      case DSPType.Compressor:
        CompressorProcessor(info);
        break;
      case DSPType.Ducker:
        DuckerProcessor(info);
        break;
      case DSPType.Mixer:
        MixerProcessor(info);
        break;
      case DSPType.Parametric:
        ParametricProcessor(info);
        break;
      case DSPType.Router:
        RouterProcessor(info);
        break;
      case DSPType.Sine:
        SineProcessor(info);
        break;
      }
    }

    private void CompressorProcessor(DspMessage info) {
      // Value is converted before the parameter code is checked, so a value that fails conversion
      // throws even when the code matches no case.
      double value = Convert.ToDouble(info.Value);

      // Codes are matched case-insensitively through ToLowerInvariant; for example, "THR" sets
      // EThreshold.
      switch(info.Parameter.ToLowerInvariant()) {
      case "thr":
        DspProcessor.GetInstance().Compressor[info.ChannelNumber].EThreshold = value;
        break;
      case "rto":
        DspProcessor.GetInstance().Compressor[info.ChannelNumber].ERatio = value;
        break;
      case "rel":
        DspProcessor.GetInstance().Compressor[info.ChannelNumber].ERelease = value;
        break;
      case "att":
        DspProcessor.GetInstance().Compressor[info.ChannelNumber].EAttack = value;
        break;
      case "byp":
        // Convert.ToBoolean on a double gives false only for 0, so 1.0 or any other nonzero value
        // turns bypass on.
        DspProcessor.GetInstance().Compressor[info.ChannelNumber].EBypass = Convert.ToBoolean(value);
        break;
      }
    }

    private void DuckerProcessor(DspMessage info) {
      // The ducker follows the compressor pattern, with its own depth and hold codes.
      double value = Convert.ToDouble(info.Value);

      switch(info.Parameter.ToLowerInvariant()) {
      case "thr":
        DspProcessor.GetInstance().Ducker[info.ChannelNumber].eThreshold = value;
        break;
      case "dpt":
        DspProcessor.GetInstance().Ducker[info.ChannelNumber].eDepth = value;
        break;
      case "rel":
        DspProcessor.GetInstance().Ducker[info.ChannelNumber].eRelease = value;
        break;
      case "att":
        DspProcessor.GetInstance().Ducker[info.ChannelNumber].eAttack = value;
        break;
      case "hlt":
        DspProcessor.GetInstance().Ducker[info.ChannelNumber].eHoldTime = value;
        break;
      case "byp":
        DspProcessor.GetInstance().Ducker[info.ChannelNumber].eBypass = Convert.ToBoolean(value);
        break;
      }
    }

    private void MixerProcessor(DspMessage info) {
      double value = Convert.ToDouble(info.Value);
      // Number selects the mixer field: 1 for the A fields, 2 for the B fields and 3 for the Mix
      // fields; solo has no case 3.
      int number = Convert.ToInt32(info.Number);

      switch(info.Parameter.ToLowerInvariant()) {
      case "mut":
        switch(number) {
        case 1:
          DspProcessor.GetInstance().Mixer[info.ChannelNumber].muteA = Convert.ToBoolean(value);
          break;
        case 2:
          DspProcessor.GetInstance().Mixer[info.ChannelNumber].muteB = Convert.ToBoolean(value);
          break;
        case 3:
          DspProcessor.GetInstance().Mixer[info.ChannelNumber].muteMix = Convert.ToBoolean(value);
          break;
        }
        break;
      case "slo":
        switch(number) {
        case 1:
          DspProcessor.GetInstance().Mixer[info.ChannelNumber].soloA = Convert.ToBoolean(value);
          break;
        case 2:
          DspProcessor.GetInstance().Mixer[info.ChannelNumber].soloB = Convert.ToBoolean(value);
          break;
        }
        break;
      case "slr":
        switch(number) {
        case 1:
          DspProcessor.GetInstance().Mixer[info.ChannelNumber].posA = value;
          break;
        case 2:
          DspProcessor.GetInstance().Mixer[info.ChannelNumber].posB = value;
          break;
        case 3:
          DspProcessor.GetInstance().Mixer[info.ChannelNumber].posMix = value;
          break;
        }
        break;
      }
    }

    private void ParametricProcessor(DspMessage info) {
      double value = Convert.ToDouble(info.Value);
      int number = Convert.ToInt32(info.Number);

      switch(info.Parameter.ToLowerInvariant()) {
      case "bwt":
        // For bandwidth, gain and frequency, Number is used directly as the array index.
        DspProcessor.GetInstance().Peq[info.ChannelNumber].eBW[number] = value;
        break;
      case "gai":
        DspProcessor.GetInstance().Peq[info.ChannelNumber].eGain[number] = value;
        break;
      case "frq":
        DspProcessor.GetInstance().Peq[info.ChannelNumber].eFreq[number] = value;
        break;
      case "byp":
        // For bypass, the index into eByp is Number minus 8, so Number 9 writes eByp[1].
        DspProcessor.GetInstance().Peq[info.ChannelNumber].eByp[number - 8] = Convert.ToBoolean(value);
        break;
      }
    }

    private void RouterProcessor(DspMessage info) {
      // Router messages use no parameter code: Number picks the output_select entry and Value is
      // converted to an integer selection.
      int index = Convert.ToInt32(info.Number);
      int value = Convert.ToInt32(info.Value);
      DspProcessor.GetInstance().MatrixRouter.output_select[index].val = value;
    }

    private void SineProcessor(DspMessage info) {
      double value = Convert.ToDouble(info.Value);

      switch(info.Parameter.ToLowerInvariant()) {
      case "gai":
        // The sine generator is a single element, so ChannelNumber is not used.
        DspProcessor.GetInstance().SineGen.Gain = value;
        break;
      case "frq":
        DspProcessor.GetInstance().SineGen.Freq = value;
        break;
      }
    }
    private void Log(DspMessage info) {
      String.Format(
        "Type: {0}, Channel: {1}, Parameter: {2}, Number: {3}, Value: {4}",
        Enum.GetName(typeof(DSPType), info.DspType),
        info.ChannelNumber, info.Parameter, info.Number, info.Value);
    }
  }
}
