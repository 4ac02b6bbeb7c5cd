using System.ComponentModel;
using brareTro.Device.IO;

namespace brareTro.Infrastructure
{
    /// <summary>
    /// Read-only Value with a separate write-only UpdateValue, so each update raises a change on
    /// "Value" for bindings.
    /// </summary>
    public class ViewProperty<T> : INotifyPropertyChanged
    {
        private T mValue;

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        public T Value { get { return mValue; } }

        /// <summary>
        /// Raises the change even when the new value equals the old one.
        /// </summary>
        public T UpdateValue { set { mValue = value; RaisePropertyChanged("Value"); } }

        #endregion

        private void RaisePropertyChanged(string property)
        {
            var handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
