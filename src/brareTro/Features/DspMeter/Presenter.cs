namespace brareTro.Features.DspMeter
{
    /// <summary>
    /// Presenter that the meter view creates for itself.
    /// </summary>
    public class Presenter
    {
    }
}
