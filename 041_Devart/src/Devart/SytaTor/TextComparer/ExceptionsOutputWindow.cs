/*
 * Reports errors and operation failures to the shared error list. Each failure becomes an Error
 * entry with an empty text span, and its exception is also written to the tracer. Entries from
 * this provider can never be navigated to.
 */
using System;

using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Compare;

namespace Devart.SytaTor.TextComparer
{
    internal class ExceptionsOutputWindow : IOperationFailedProvider, IErrorProvider
    {
        public IError AddError(ErrorCategory aCategory, string message, string tag, object trace)
        {
            Error error = new Error(this, aCategory, message, tag, TextSpan.Empty);
            ServiceManager.ErrorList.Add(error);
            return error;
        }

        public bool CanNavigate(IError aError)
        {
            return false;
        }

        public void NavigateToError(IError aError)
        {
        }

        public void OnRemoveError(IError aError)
        {
            ServiceManager.ErrorList.RemoveError(aError);
        }

        public void ShowError(OperationFailedEventArgs e)
        {
            ShowError(e.Exception);
            // Set only after the error has been listed and traced.
            e.Handled = true;
        }

        public void ShowError(Exception e)
        {
            ShowError(String.Empty, e);
        }

        /// <summary>
        /// The text is joined to the message directly, so with the empty prefix from
        /// ShowError(Exception) the entry is just the exception message.
        /// </summary>
        public void ShowError(string error_text, Exception exception)
        {
            // The error text argument goes before the exception message.
            AddError(ErrorCategory.Error, error_text + exception.Message, null, null);
            Tracer.WriteException(exception);
        }
    }
}
