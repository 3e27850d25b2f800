/*
 * Turns exceptions raised during processing into error-list entries and keeps a flag saying
 * whether any serious error has occurred since the last reset. Callers inject the error provider
 * and cancellation token through the public setters before exceptions arrive. ProcessException
 * sets the flag before checking whether reporting is possible, so the flag is kept even when
 * nothing is shown. ResetErrors clears only the flag and leaves the provider and token in place.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using Devart.SytaTor;
using Devart.SytaTor.Repository;
using Devart.SytaTor.ScriptSupport;
using Devart.Shell;

namespace App.ErrorHandling
{
    internal class ErrorHandler : Devart.SytaTor.Repository.IErrorHandler
    {
        private IErrorProvider errorProvider;

        /// <summary>
        /// Has a private setter, so it is only changed by ProcessException (set to true) and
        /// ResetErrors (set to false).
        /// </summary>
        private bool hasErrors;

        private CancellationToken cancelToken;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IErrorProvider GetErrorProvider()
        {
            return errorProvider;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetErrorProvider(IErrorProvider value)
        {
            errorProvider = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetHasErrors()
        {
            return hasErrors;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetHasErrors(bool value)
        {
            hasErrors = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CancellationToken GetCancelToken()
        {
            return cancelToken;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCancelToken(CancellationToken value)
        {
            cancelToken = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ProcessException(Exception exception, ErrorCategory category)
        {
            // Only these three categories mark the handler as failed, and this happens whether or
            // not a provider is attached or cancellation was requested.
            if (category == (ErrorCategory)1 || category == (ErrorCategory)2 || category == (ErrorCategory)5)
            {
                SetHasErrors(true);
            }

            // With no provider, or after cancellation, the exception is not recorded, but the
            // method still reports it as handled.
            if (GetErrorProvider() == null || GetCancelToken().IsCancellationRequested)
            {
                return true;
            }

            string message = exception.Message;
            // Stays TextSpan.Empty unless the exception carries a script location, so the entry is
            // added without a position.
            TextSpan span = TextSpan.Empty;
            ScriptObjectBuilderException ex = exception as ScriptObjectBuilderException;
            if (ex != null && ex.Model != null)
            {
                IScriptLocation location = ex.Model.Location as IScriptLocation;
                if (location != null)
                {
                    // For example, message "Bad token" with moniker "a.sql" becomes "Bad token
                    // (a.sql)".
                    message = $"{exception.Message} ({((ILocation)location).Moniker})";
                    span = location.Span;
                }
            }

            GetErrorProvider().AddError(category, message, (string)null, (object)span);
            // Returns true on every path, so callers are always told the exception was handled.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetErrors()
        {
            SetHasErrors(false);
        }
    }
}
