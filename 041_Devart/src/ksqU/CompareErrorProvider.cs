/*
 * Reports comparison failures. Every exception is first traced. Message-type exceptions then
 * become entries in the shared error list, and all others go to the general exception handler.
 * Entries made here cannot be navigated to.
 */
using System;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.Common;
using Devart.Shell.Resources;

namespace ksqU
{
    internal class CompareErrorProvider : IOperationFailedProvider, IErrorProvider
    {
        public IError AddError(ErrorCategory errorCategory, string description, string fileName, object tag)
        {
            // The entry gets TextSpan.Empty as its span and does not use the tag argument. It goes
            // into the global error list before it is returned.
            var error = new Devart.Shell.Common.Error(this, errorCategory, description, fileName, TextSpan.Empty);
            ServiceManager.ErrorList.Add(error);

            return error;
        }

        /// <summary>
        /// Navigation is always refused, which matches the empty NavigateToError below.
        /// </summary>
        public bool CanNavigate(IError error)
        {
            return false;
        }

        public void NavigateToError(IError error)
        {}

        public void OnRemoveError(IError error)
        {
            ServiceManager.ErrorList.RemoveError(error);
        }

        public void ShowError(OperationFailedEventArgs e)
        {
            this.ShowError(e.Exception);
            // The failure is marked as handled only after it has been reported.
            e.Handled = true;
        }

        public void ShowError(Exception exception)
        {
            this.ShowError(string.Empty, exception);
        }

        public void ShowError(string text, Exception exception)
        {
            Tracer.WriteException(exception);

            // Message exceptions go to the error list with their message as the description;
            // all others go to the general exception handler.
            if (ServiceManager.GetService<IErrorReportService>().IsMessageException(this, exception))
                AddError(ErrorCategory.ExceptionMessage, exception.Message, null, null);
            else
                ServiceManager.HandleException(this, exception);
        }
    }
}
