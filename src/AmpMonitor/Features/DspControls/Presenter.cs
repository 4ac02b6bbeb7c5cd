namespace AmpMonitor.Features.DspControls
{
    /// <summary>
    /// Presenter that a DuckerControls host hands to the control.
    /// </summary>
    public class Presenter
    {
    }
}
