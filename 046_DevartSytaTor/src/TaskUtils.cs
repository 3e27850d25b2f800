using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;

using Devart.Shell;

namespace Devart.SytaTor
{
	/// <summary>
	/// Provides extension methods for <see cref="Task"/> class.
	/// </summary>
	public static class TaskUtils
	{
		/// <summary>
		/// Handles error corresponding to exception
		/// </summary>
		/// <param name="exception">Exception</param>
		/// <param name="sender">Service core component</param>
		/// <returns>The expression <c>true</c> if exception is handled; otherwise, the expression <c>false</c></returns>
		public static bool HandleException(Exception exception, object sender)
		{
			return HandleException(exception, null, sender);
		}

		/// <summary>
		/// Handles error with specified error provider corresponding to exception
		/// </summary>
		/// <param name="exception">Exception</param>
		/// <param name="errorProvider">Error provider</param>
		/// <param name="sender">Service core component</param>
		/// <returns>The expression <c>true</c> if exception is handled; otherwise, the expression <c>false</c></returns>
		public static bool HandleException(Exception exception, IErrorProvider errorProvider, object sender)
		{
			if (exception == null)
				return false;

			// Each inner exception is handled on its own, and the whole aggregate always counts as
			// handled.
			if (exception is AggregateException aggrEx)
			{
				aggrEx.InnerExceptions.ForEach(innerException => HandleException(innerException, errorProvider, sender));
				return true;
			}

			// Without an error provider, or when the service does not treat the exception as a
			// message, it goes to the shared thread-safe handler.
			if (errorProvider == null || ServiceManager.GetService<IErrorReportService>().IsMessageException(sender, exception) == false)
			{
				ServiceManager.HandleExceptionThreadSafe(sender, exception);
				return true;
			}

			Action action = () => errorProvider.AddError(ErrorCategory.Error, exception.Message, null, TextSpan.Empty);
			// The error list is updated on the synchronizing thread, and the call blocks until
			// AddError finishes.
			if (((ISynchronizeInvoke)ServiceManager.SyncInvoke).InvokeRequired)
				((ISynchronizeInvoke)ServiceManager.SyncInvoke).Invoke(action, null);
			else
				action();

			return true;
		}
		
		/// <summary>
		/// Handles exceptions thrown by the task.
		/// </summary>
		/// <param name="t">Task</param>
		/// <param name="sender">Service core component</param>
		public static void HandleException(this Task t, object sender)
		{
			t.HandleException(null, sender);
		}

		/// <summary>
		/// Handles exceptions thrown by the task.
		/// With specified error provider
		/// </summary>
		/// <param name="t">Task</param>
		/// <param name="errorProvider">Error provider</param>
		/// <param name="sender">Service core component</param>
		public static void HandleException(this Task t, IErrorProvider errorProvider, object sender)
		{
            // Handle rethrows any inner exception for which the predicate returns false;
            // HandleException returns true for every non-null one.
            t.Exception?.Handle(e => HandleException(e, errorProvider, sender));
		}
	}
}
