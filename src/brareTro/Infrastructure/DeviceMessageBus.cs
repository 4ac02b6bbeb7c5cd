/*
 * A process-wide publish/subscribe channel: Send pushes any object, such as an HmiMessage from a
 * device response, into one shared Reactive subject.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace brareTro.Infrastructure
{
    public class DeviceMessageBus
    {
        private static readonly Subject<Object> MessageSubject = new Subject<Object>();

        public static void Send<T>(T message)
        {
            MessageSubject.OnNext(message);
        }

        public static IObservable<T> AsObservable<T>()
        {
            // The is test also passes subclasses of T but drops null messages.
            return MessageSubject.Where(m => m is T).Select(m => (T)m);
        }
    }
}
