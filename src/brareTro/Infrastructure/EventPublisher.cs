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

		/// <summary>
		/// The presenter that registered each wrapper, since a wrapper's own Target is its closure.
		/// </summary>
		private static readonly ConcurrentDictionary<Action<object>, object> Owners = new ConcurrentDictionary<Action<object>, object>();

		public static void Publish<T>(T eventToPublish, IPresenter publishedBy)
		{
			List<Action<object>> list;
			// A copy taken under the lock is iterated, so handlers may register or unregister
			// meanwhile.
			lock (Subscribers)
			{
				if (!Subscribers.TryGetValue(typeof(T), out list))
					return;
				list = new List<Action<object>>(list);
			}

			foreach (var item in list)
			{
				// Handlers owned by the publisher are skipped so it does not receive its own
				// event.
				if(Owners.GetValueOrDefault(item) == publishedBy)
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
				Owners[item] = action.Target;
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
				Owners.TryRemove(action, out _);
			}
		}
	}
}
