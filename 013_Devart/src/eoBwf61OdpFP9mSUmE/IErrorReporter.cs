/*
 * Declares a single method for reporting an error with its context, category and message.
 */
namespace eoBwf61OdpFP9mSUmE
{
    internal interface IErrorReporter
    {
        void ReportError(ErrorContext context, Devart.Shell.ErrorCategory category, string message);
    }
}
