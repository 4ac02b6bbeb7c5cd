using brareTro.Device;

namespace brareTro.Infrastructure
{
    public class BootStrapper
    {
        /// <summary>
        /// Must run before IoC.Resolve&lt;IConnectionManager&gt;, which Presenter.TryConnect calls
        /// when connecting.
        /// </summary>
        public static void Initialize()
        {
            var resolver = new SimpleDependencyResolver();
            resolver.Register<IConnectionManager>(new ConnectionManager());

            IoC.Initialize(resolver);
        }
    }
}
