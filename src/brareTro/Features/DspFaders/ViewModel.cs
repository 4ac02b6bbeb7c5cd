namespace brareTro.Features.DspFaders
{
    /// <summary>
    /// One fader of the DSP faders page.
    /// </summary>
    public class ViewModel
    {
    }
}
