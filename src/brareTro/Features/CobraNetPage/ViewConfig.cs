namespace brareTro.Features.CobranetPage
{
    /// <summary>
    /// Display settings of the CobraNet view.
    /// </summary>
    public class ViewConfig
    {
    }
}
