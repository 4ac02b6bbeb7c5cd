/*
 * Stores one object per registered type and returns it on request.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace brareTro.Infrastructure
{
    public class SimpleDependencyResolver : IDependencyResolver
    {
        readonly IDictionary<Type, object> mRegisteredTypes = new ConcurrentDictionary<Type, object>();

        public T Resolve<T>()
        {
            // The lookup uses the exact type argument. An object registered as IFoo cannot be
            // resolved as Foo, and an unregistered type throws KeyNotFoundException.
            return (T)mRegisteredTypes[typeof (T)];
        }

        public void Register<T>(T obj)
        {
            // Registering the same T twice throws ArgumentException.
            mRegisteredTypes.Add(typeof (T), obj);
        }
    }
}
