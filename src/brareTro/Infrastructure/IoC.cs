/*
 * Gives static, global access to a single IDependencyResolver.
 */
namespace brareTro.Infrastructure
{
    public class IoC
    {
        static IDependencyResolver _innerResolver;

        /// <summary>
        /// Must be called before Resolve; a later call replaces the resolver.
        /// </summary>
        public static void Initialize(IDependencyResolver resolver)
        {
            _innerResolver = resolver;
        }

        public static T Resolve<T>()
        {
            return _innerResolver.Resolve<T>();
        }
    }
}
