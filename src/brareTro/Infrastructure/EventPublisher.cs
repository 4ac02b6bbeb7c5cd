using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows.Threading;

namespace brareTro.Infrastructure
{
	/// <summary>
	/// A per-type publish and subscribe hub where each handler runs on the dispatcher of the thread
	/// that registered it.
	/// </summary>
	public class EventPublisher
	{
		private static readonly IDictionary<Type, List<Action<object>>> Subscribers = new ConcurrentDictionary<Type, List<Action<object>>>();

		public static void Publish<T>(T eventToPublish, IPresenter publishedBy)
		{
			List<Action<object>> list;
			// The list is read outside the lock during publishing, so it can change while being
			// iterated.
			lock (Subscribers)
			{
				if (!Subscribers.TryGetValue(typeof(T), out list))
					return;
			}

			foreach (var item in list)
			{
				// Handlers owned by the publisher are skipped so it does not receive its own
				// event.
				if(item.Target == publishedBy)
					continue;

				item(eventToPublish);
			}
		}

		public static void Register<T>(Action<T> action)
		{
			List<Action<object>> list;

			lock (Subscribers)
			{
				if (!Subscribers.TryGetValue(typeof(T), out list))
					Subscribers[typeof(T)] = list = new List<Action<object>>();

				// Captures the registering thread's dispatcher so later calls marshal back to it.
				var dispatcher = Dispatcher.CurrentDispatcher;
				//Have action pass the boxed object
				//that was passed wrapped in Action<object>
				Action<object> item = o =>
				{
					if (dispatcher != Dispatcher.CurrentDispatcher)
					{
						dispatcher.Invoke(new Action(() => action((T)o)), new object[0]);
					}
					else
					{
						action((T)o);
					}
				};
				((IPresenter)action.Target).Disposed += () => Unregister<T>(item);
				list.Add(item);
			}
		}

		private static void Unregister<T>(Action<object> action)
		{
			List<Action<object>> list;
			lock (Subscribers)
			{
				if (!Subscribers.TryGetValue(typeof(T), out list))
					return;

				list.Remove(action);
			}
		}
	}
}
