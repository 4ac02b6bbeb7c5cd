using System;
using brareTro.Device;

namespace brareTro.Infrastructure
{
    public class BootStrapper
    {
        /// <summary>
        /// Must run before IoC.Resolve&lt;IConnectionManager&gt;, which Presenter.TryConnect calls
        /// when connecting. Started with --mock, the program runs without a device.
        /// </summary>
        public static void Initialize()
        {
            var resolver = new SimpleDependencyResolver();
            if (Array.IndexOf(Environment.GetCommandLineArgs(), "--mock") > 0)
            {
                resolver.Register<IConnectionManager>(new MockConnectionManager());
            }
            else
            {
                resolver.Register<IConnectionManager>(new ConnectionManager());
            }

            IoC.Initialize(resolver);
        }
    }
}
