using System;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Compare;

namespace Devart.SytaTor.TextComparer
{
	#region class ErrorProvider

	/// <summary>
	/// class ErrorProvider
	/// </summary>
	class ErrorProvider : IOperationFailedProvider, IErrorProvider
	{
		#region Methods

		public IError AddError(ErrorCategory category, String text, String fileName, Object tag)
		{
			// The tag is dropped and the span is TextSpan.Empty, so the entry has no location.
			// This matches CanNavigate returning false.
			Error newError = new Error(this, category, text, fileName, TextSpan.Empty);
			ServiceManager.ErrorList.Add(newError);
			return newError;
		}
		#endregion // Methods

		#region IErrorProvider Members

		/// <summary>
		/// IErrorProvider method 
		/// </summary> 
		public bool CanNavigate(IError error)
		{
			// Navigation is never offered, so NavigateToError is left as a no-op.
			return false;
		}

		/// <summary>
		/// IErrorProvider method 
		/// </summary>
		public void NavigateToError(IError error)
		{
		}

		/// <summary>
		/// IErrorProvider method 
		/// </summary>
		public void OnRemoveError(IError error)
		{
			// Removal is forwarded so the shared list stays in step with entries added by
			// AddError.
			ServiceManager.ErrorList.RemoveError(error);
		}

		#endregion

		#region IOperationFailedProvider Members

		public void ShowError(OperationFailedEventArgs args)
		{
			ShowError(args.Exception);
			// The event is marked handled only after the exception is logged and reported.
			args.Handled = true;
		}

		#endregion

		public void ShowError(Exception exception)
		{
			ShowError(String.Empty, exception);
		}

		public void ShowError(String messagePrefix, Exception exception)
		{
			Tracer.WriteException(exception);

			IErrorReportService errorReport = ServiceManager.GetService<IErrorReportService>();
			// Message exceptions become a plain error-list entry whose text is the prefixed message.
			// All others go to the shared exception handler.
			if (errorReport.IsMessageException(this, exception))
			{
				AddError(ErrorCategory.Error, messagePrefix + exception.Message, null, null);
			}
			else
			{
				ServiceManager.HandleException(this, exception);
			}
		}
	}

	#endregion
}
