/*
 * A base ICommand that always reports it can run and does nothing on Execute unless a subclass
 * overrides it. Subclasses raise CanExecuteChanged through OnCanExecuteChanged, and the handler
 * list is updated without locks.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Devart.Shell.Common
{
	public class CommandBase : System.Windows.Input.ICommand
	{
		private EventHandler canExecuteChanged;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CanExecute(object parameter)
		{
			return true;
		}

		public event EventHandler CanExecuteChanged
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
				EventHandler eventHandler = this.canExecuteChanged;
				EventHandler expected;
				// Lock-free subscribe: combine the handler into the last list seen and store it
				// only if the field still holds that list. CompareExchange returns the field's
				// current value, so a mismatch means another thread changed it and the loop
				// retries with the newer list.
				do
				{
					expected = eventHandler;
					EventHandler updated = (EventHandler)Delegate.Combine(expected, value);
					eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.canExecuteChanged, updated, expected);
				}
				while (eventHandler != expected);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
				EventHandler eventHandler = this.canExecuteChanged;
				EventHandler expected;
				// Same retry loop as add, but removes the handler from the list.
				do
				{
					expected = eventHandler;
					EventHandler updated = (EventHandler)Delegate.Remove(expected, value);
					eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.canExecuteChanged, updated, expected);
				}
				while (eventHandler != expected);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void Execute(object parameter)
		{
		}

		/// <summary>
		/// Raises the event with this command as sender and EventArgs.Empty, and does nothing when
		/// no handler is subscribed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void OnCanExecuteChanged()
		{
			if (this.canExecuteChanged != null)
			{
				this.canExecuteChanged(this, EventArgs.Empty);
			}
		}
	}
}
