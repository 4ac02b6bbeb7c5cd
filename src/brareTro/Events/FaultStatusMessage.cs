/*
 * Plain message holding five settable integer fault status fields, with no logic of its own.
 */
namespace brareTro.Events {
  public class FaultStatusMessage{
    public virtual int OvrVol { get; set; }
    public virtual int OvrCur { get; set; }
    public virtual int LocalRemote { get; set; }
    public virtual int Rs485Comm { get; set; }
    public virtual int StandBy { get; set; }
  }
}
