/*
 * Port number that Presenter.TryConnect passes to CommandBus.SetConnection.
 */
namespace brareTro.Infrastructure
{
    public class Constants
    {
        public const int DevicePort = 49152;
    }
}
