/*
 * Implements ICommand so that CanExecute always returns true. Execute does nothing except raise
 * CanExecuteChanged, and only when the parameter is a non-empty string; null or any non-string
 * parameter is ignored.
 */
using System;
using System.Windows.Input;

namespace brareTro.Design.Converters
{
    public class Command : ICommand
    {
        #region Events

        public event EventHandler CanExecuteChanged;
        
        #endregion

        #region Public and Private Methods

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            var message = parameter as string;

            if (!string.IsNullOrEmpty(message))
            {
                RaiseCanExecuteChanged();
            }
        }

        private void RaiseCanExecuteChanged()
        {
            // Copying the handler to a local first means a subscriber removed between the null
            // check and the call cannot cause a NullReferenceException.
            EventHandler handler = CanExecuteChanged;
            if (handler != null) handler(this, new EventArgs());
        }

        #endregion
    }
}
