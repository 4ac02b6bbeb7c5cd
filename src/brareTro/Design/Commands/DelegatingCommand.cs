/*
 * Wraps a parameterless action and an optional Fact as a WPF ICommand. When the Fact raises
 * PropertyChanged, the command raises CanExecuteChanged on the dispatcher of the thread that built
 * it.
 */
using System;
using System.Windows.Input;
using System.Windows.Threading;
using brareTro.Infrastructure;

namespace brareTro.Design.Commands
{
    public class DelegatingCommand : ICommand
    {
        private readonly Action mAction;
        private readonly Fact mCanExecute;

        public DelegatingCommand(Action action, Fact canExecute)
        {
            mAction = action;
            mCanExecute = canExecute;
            // The dispatcher is captured here so the event reaches the constructing thread even
            // when the Fact changes on another thread. The lambda reads CanExecuteChanged at call
            // time, so handlers added later are still notified.
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

            if (canExecute != null)
                mCanExecute.PropertyChanged +=
                    (sender, args) => dispatcher.Invoke(CanExecuteChanged, this, EventArgs.Empty);
        }

        #region ICommand Members

        public void Execute(object parameter)
        {
            mAction.Invoke();
        }

        public bool CanExecute(object parameter)
        {
            // With no Fact the command is always enabled; the parameter is ignored here and in
            // Execute.
            if (mCanExecute == null) return true;
            return mCanExecute.Value;
        }

        public event EventHandler CanExecuteChanged = delegate { };

        #endregion
    }
}
