using System;
using System.ComponentModel;

namespace brareTro.Infrastructure
{
    /// <summary>
    /// Exposes a Boolean Value that reruns the predicate on each read and tells bindings to re-read
    /// it whenever the observed object changes.
    /// </summary>
    public class Fact : INotifyPropertyChanged
    {
        private readonly Func<Boolean> mPredicate;

        public Fact(INotifyPropertyChanged observable, Func<Boolean> predicate)
        {
            mPredicate = predicate;
            // Every change is reported as Value, whichever property actually changed.
            observable.PropertyChanged += (sender, args) => PropertyChanged(this, new PropertyChangedEventArgs("Value"));
        }

        public Boolean Value => mPredicate();

        /// <summary>
        /// The empty default handler lets the relay invoke PropertyChanged without a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (a, b) => { };
    }
}
