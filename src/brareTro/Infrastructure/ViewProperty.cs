/*
 * Bindable value holder that raises PropertyChanged when its value changes. Setting Value also
 * runs the optional action from the constructor. UpdateValue stores the value and notifies without
 * running the action, and the device handlers in EthernetDataView and Rs485DataView write through
 * it. An implicit conversion reads the stored value directly.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;

namespace brareTro.Infrastructure
{
	public class ViewProperty<T> : INotifyPropertyChanged
	{
		private readonly Action mAction;
		private T mValue;

		public ViewProperty()
		{

		}

		public ViewProperty(T value)
		{
			mValue = value;
		}


		public ViewProperty(Action action)
		{
			mAction = action;
		}

		public ViewProperty(T value, Action action)
		{
			mValue = value;
			mAction = action;
		}

		public T Value
		{
			get => mValue;
			set
			{
				// Null and unchanged values are ignored. For example, setting 0 on a new
				// ViewProperty<int> raises nothing, because the default is already 0.
				if (value == null) return;
				if (value.Equals(mValue)) return;

				mValue = value;
				PropertyChanged(this, new PropertyChangedEventArgs("Value"));
				if (mAction != null)
					ExecuteAction();
			}
		}

		//update without triggering action.
		public T UpdateValue
		{
			get => mValue;
			set
			{
				// Raises both "Value" and "UpdateValue" so that bindings to either property
				// refresh.
				if (value == null) return;
				if (value.Equals(mValue)) return;

				mValue = value;
				PropertyChanged(this, new PropertyChangedEventArgs("Value"));
				PropertyChanged(this, new PropertyChangedEventArgs("UpdateValue"));
			}
		}

		/// <summary>
		/// Starting with an empty delegate lets the setters raise the event without a null check.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged = delegate { };



		#region Misc

		private void ExecuteAction()
		{
			// dispatcher and Dispatcher.CurrentDispatcher are the same object, so the action runs
			// directly on the calling thread.
			var dispatcher = Dispatcher.CurrentDispatcher;
			if (dispatcher != Dispatcher.CurrentDispatcher)
			{
				dispatcher.Invoke(new Action(() => mAction()), new object[0]);
				return;
			}
			mAction();
		}


		/// <summary>
		/// Reads the field directly, so no event is raised and no action runs.
		/// </summary>
		public static implicit operator T(ViewProperty<T> val) => val.mValue;
		#endregion
	}



}
