/*
 * Base presenter that owns a WPF window of type TView and sets the model as that window's
 * DataContext. The window is created in the constructor. Closing it calls Dispose, which does its
 * work once: it closes the window and raises Disposed. Show opens the window modeless and
 * ShowDialog opens it modal.
 */
using System;
using System.Windows;

namespace brareTro.Infrastructure
{
    public abstract class AbstractPresenter<TModel, TView> : IDisposable, IPresenter
        where TView : Window, new()
    {
        private TModel model;

        protected AbstractPresenter()
        {
            View = new TView();
            View.Closed += (sender, args) => Dispose();
        }

        protected TView View
        {
            get;
            set;
        }

        public TModel Model
        {
            get
            {
                return model;
            }
            protected set
            {
                model = value;
                // Each assignment replaces the window's DataContext, so bindings follow the newest
                // model.
                View.DataContext = model;
            }
        }

        #region IDisposable Members

        Action mDisposedAction = () => { };
        public event Action Disposed
        {
            add
            {
                Action original;
                Action computed;
                // Lock-free add: if another thread changed mDisposedAction between the read and
                // CompareExchange, the loop retries with the fresh delegate, so no handler is
                // lost.
                do
                {
                    original = mDisposedAction;
                    computed = (Action)Delegate.Combine(original, value);
                } while (original != System.Threading.Interlocked.CompareExchange(ref mDisposedAction, computed, original));
            }
            remove
            {
                
                Action original;
                Action computed;
                do
                {
                    original = mDisposedAction;
                    computed = (Action) Delegate.Remove(original, value);
                } while (original != System.Threading.Interlocked.CompareExchange(ref mDisposedAction, computed, original));
            }
        }

        bool mDisposed;

        /// <summary>
        /// Runs once: the Close below fires Closed, whose handler calls Dispose again.
        /// </summary>
        public virtual void Dispose()
        {
            if (mDisposed) { return; }
            // Set before View.Close(), so the nested call from the Closed handler stops at the
            // check above.
            mDisposed = true;
            View.Close();
            mDisposedAction();
        }

        #endregion

        #region IPresenter Members

        DependencyObject IPresenter.View
        {
            get { return View; }
        }

        public object Result
        {
            get;
            protected set;
        }

        public void Show()
        {
            View.Show();

        }

        public void ShowDialog()
        {
            // Window.ShowDialog blocks until the window closes.
            View.ShowDialog();
        }

        #endregion
    }
}
