/*
 * A typed ICommand that wraps a delegate and an optional predicate. It ties CanExecuteChanged to
 * WPF's CommandManager so bound controls re-query on their own.
 */
using System;
using System.Windows.Input;

namespace Devart.Shell.Common
{
	public class RelayCommand<T> : System.Windows.Input.ICommand where T : class
	{
		private Action<T> methodToExecute;

		private Func<bool> canExecuteEvaluator;

		public event EventHandler CanExecuteChanged
		{
			add
			{
				// Handlers are forwarded to the global RequerySuggested event, so this instance
				// stores no handler list of its own.
				CommandManager.RequerySuggested += value;
			}
			remove
			{
				CommandManager.RequerySuggested -= value;
			}
		}

		public RelayCommand(Action<T> methodToExecute, Func<bool> canExecuteEvaluator)
		{
			this.methodToExecute = methodToExecute;
			this.canExecuteEvaluator = canExecuteEvaluator;
		}

		public RelayCommand(Action<T> methodToExecute) : this(methodToExecute, null)
		{
		}

		/// <summary>
		/// The parameter is ignored, and with no evaluator the command is always enabled.
		/// </summary>
		public bool CanExecute(object parameter)
		{
			if (this.canExecuteEvaluator == null)
			{
				return true;
			}
			return this.canExecuteEvaluator();
		}

		public void Execute(object parameter)
		{
			// A null parameter passes through as null. An object that is not a T throws
			// InvalidCastException.
			this.methodToExecute((T)parameter);
		}
	}
}
