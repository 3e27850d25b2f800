/*
 * An ICommand that runs a parameterless delegate when executed. CanExecute consults an optional
 * predicate, and CanExecuteChanged is tied to WPF's CommandManager so bound controls re-query on
 * their own.
 */
using System;
using System.Windows.Input;

namespace Devart.Shell.Common
{
	public class RelayCommand : System.Windows.Input.ICommand
	{
		private Action methodToExecute;

		private Func<bool> canExecuteEvaluator;

		public event EventHandler CanExecuteChanged
		{
			add
			{
				CommandManager.RequerySuggested += value;
			}
			remove
			{
				CommandManager.RequerySuggested -= value;
			}
		}

		public RelayCommand(Action methodToExecute, Func<bool> canExecuteEvaluator)
		{
			this.methodToExecute = methodToExecute;
			this.canExecuteEvaluator = canExecuteEvaluator;
		}

		public RelayCommand(Action methodToExecute) : this(methodToExecute, null)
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
			// The command parameter is discarded and the action takes no argument.
			this.methodToExecute();
		}
	}
}
