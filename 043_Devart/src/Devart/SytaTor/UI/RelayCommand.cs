/*
 * Wraps delegates as an ICommand. Subscribers to CanExecuteChanged are attached both to WPF's
 * CommandManager.RequerySuggested and to a private event. That way WPF can re-query them on its
 * own, and OnCanExecuteChanged can raise the change by hand. Dispose swaps in delegates that do
 * nothing.
 */
using System;
using System.Windows.Input;

namespace Devart.SytaTor.UI
{
    public class RelayCommand : ICommand
    {
        #region Fields
        private Action<object> _execute;
        private Predicate<object> _canExecute;
        private event EventHandler _canExecuteChanged;
        #endregion // Fields

        #region Constructors

        /// <summary>
        /// With no predicate given, the command can always execute.
        /// </summary>
        public RelayCommand(Action<object> execute)
            : this(execute, DefaultCanExecute)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // Both delegates are required; a null for either throws ArgumentNullException.
            if (execute == null)
                throw new ArgumentNullException("execute");
            if (canExecute == null)
                throw new ArgumentNullException("canExecute");

            this._execute = execute;
            this._canExecute = canExecute;
        }
        #endregion // Constructors

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return _canExecute != null && _canExecute.Invoke(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            // Each handler goes to both sources, so it also hears CommandManager's requery
            // signals.
            add
            {
                CommandManager.RequerySuggested += value;
                _canExecuteChanged += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
                _canExecuteChanged -= value;
            }
        }

        public void Execute(object parameter)
        {
            _execute.Invoke(parameter);
        }

        #endregion // ICommand Members

        /// <summary>
        /// Raises only the private event, not RequerySuggested, and uses a local copy so the invoke
        /// does not see a handler removed in between.
        /// </summary>
        public void OnCanExecuteChanged()
        {
            var changed = _canExecuteChanged;
            changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Afterwards CanExecute returns false and Execute does nothing. Handlers that are already
        /// subscribed stay attached.
        /// </summary>
        public void Dispose()
        {
            _canExecute = _ => false;
            _execute = _ => { };
        }

        #region DefaultCanExecute

        private static bool DefaultCanExecute(object parameter)
        {
            return true;
        }
        #endregion // DefaultCanExecute
    }
}
