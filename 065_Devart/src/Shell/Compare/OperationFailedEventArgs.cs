using System;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Event arguments for operation fail event
	/// </summary>
	public class OperationFailedEventArgs : EventArgs
	{
		/// <summary>
		/// Readonly: the exception stays fixed once the event args exist; it may be null, since it
		/// is not checked.
		/// </summary>
		private readonly Exception FException;
		private bool FHandled;

		/// <summary>
		/// Initializes a new instance of <see cref="OperationFailedEventArgs"/> class.
		/// </summary>
		/// <param name="exception">Exception raised.</param>
		public OperationFailedEventArgs(Exception exception)
		{
			FException = exception;
			// Starts unhandled; a handler sets Handled to true to tell the raiser it dealt with
			// the failure.
			FHandled = false;
		}

		/// <summary>
		/// Exception raised.
		/// </summary>
		public Exception Exception
		{
			get { return FException; }
		}

		/// <summary>
		/// Sets or gets boolean value indicating whether exception was handled.
		/// </summary>
		public bool Handled
		{
			get { return FHandled; }
			set { FHandled = value; }
		}
	}
}
