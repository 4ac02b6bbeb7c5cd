/*
 * Keeps view properties for error counts, conductor priority and the conductor and link LEDs in
 * step with device replies. The constructor subscribes to HmiMessage on the device bus and then
 * requests the error code and count. Handle routes each reply by its command echo to one property.
 * Error counts are shown relative to the first count received after construction or after
 * ClearErrorCount. ConductorPriority carries SetConductorPriority as its callback, which sends a
 * set command and mirrors the value into the shared DspProcessor singleton.
 */
using System;
using System.Reactive.Linq;
using brareTro.Device;
using brareTro.Device.Commands;
using brareTro.Device.DspElements;
using brareTro.Events;
using brareTro.Infrastructure;
using brareTro.Model;

namespace brareTro.Features.CobraNetPage {
  public class CobraNetStatusDataView {
    public CobraNetStatusDataView() {
      ErrorCount = new ViewProperty<int>();
      LastErrorCode = new ViewProperty<int>();
      ConductorPriority = new ViewProperty<int>(SetConductorPriority);
      ConductorStatus = new ViewProperty<TriStateEnum>();
      Link = new ViewProperty<TriStateEnum>();

      // The subscription is set up before GetErrors so that the replies to the initial requests
      // already have a handler.
      DeviceMessageBus.AsObservable<HmiMessage>().Do(i => Handle(i)).Subscribe();
      GetErrors();

    }

    public virtual ViewProperty<int> ErrorCount { get; private set; }
    public virtual ViewProperty<int> LastErrorCode { get; private set; }
    public virtual ViewProperty<int> ConductorPriority { get; private set; }
    public virtual ViewProperty<TriStateEnum> ConductorStatus { get; private set; }
    public virtual ViewProperty<TriStateEnum> Link { get; private set; }

    private void Handle(HmiMessage info) {
      // Echoes that match no case are ignored.
      switch(info.CommandEcho) {
      case "errorCode":
        SetPropertyValue(LastErrorCode, info.Data.ToInt());
        break;
      case "errorCount":
        SetPropertyValue(ErrorCount, ProcessErrorCount(info.Data.ToInt()));
        break;
      case "conductorPriority":
        SetPropertyValue(ConductorPriority, UpdateConductorPriority(info.Data));
        break;
      case "conductorStatus":
        SetPropertyValue(ConductorStatus, info.Data.ToInt(), TriStateEnum.Green);
        break;
      case "linkStatus":
        SetPropertyValue(Link, info.Data.ToInt(), TriStateEnum.Green);
        break;
      }
    }

    /// <summary>
    /// The first count after construction or ClearErrorCount becomes the baseline, so the view
    /// shows only errors since then: counts 7 then 10 display 0 then 3.
    /// </summary>
    private int ProcessErrorCount(int value) {
      if(!mCountErrors) {
        mInitialErrorCount = value;
        mCountErrors = true;
      }
      return value - mInitialErrorCount;
    }

    private void SetPropertyValue(ViewProperty<int> property, int i) {
      property.UpdateValue = i;
    }

    /// <summary>
    /// Zero shows Off and any nonzero status shows the given true state; for example, 2 gives
    /// Green.
    /// </summary>
    private void SetPropertyValue(ViewProperty<TriStateEnum> property, int i, TriStateEnum trueState) {
      property.UpdateValue = i == 0 ? TriStateEnum.Off : trueState;
    }

    private void SetConductorPriority() {
      string command = "conductorPriority";
      string parameter = ConductorPriority.Value.ToString();
      string message = String.Format("{0} {1}", command, parameter);
      CommandBus.Execute(new SimpleHmiSetCommand(message));

      // Also stores the sent value in the DspProcessor singleton; the returned int is not used
      // here.
      UpdateConductorPriority(parameter);
    }

    private int UpdateConductorPriority(string value) {
      // Convert.ToInt32 returns 0 for a null string and throws FormatException on non-numeric
      // text.
      int priority = Convert.ToInt32(value);
      DspProcessor.GetInstance().ConductorPriorityValue = priority;
      return priority;
    }

    /// <summary>
    /// Clearing the flag makes the next errorCount reply become the new zero point.
    /// </summary>
    public void ClearErrorCount() {
      mCountErrors = false;
      LastErrorCode.Value = 0;
      ErrorCount.Value = 0;
    }

    /// <summary>
    /// Sends both error queries in one Execute call; the results arrive later through Handle.
    /// </summary>
    public void GetErrors() {
      CommandBus.Execute(new ErrorCodeCommand(), new ErrorCountCommand());
    }

    private bool mCountErrors;
    private int mInitialErrorCount;
  }
}
