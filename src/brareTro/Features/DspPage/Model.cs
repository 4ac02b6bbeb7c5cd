namespace brareTro.Features.DspPage
{
    /// <summary>
    /// Model of the DSP page; the page holds no state of its own.
    /// </summary>
    public class Model
    {
    }
}
