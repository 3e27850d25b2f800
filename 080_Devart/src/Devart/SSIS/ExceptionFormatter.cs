/*
 * Turns an exception into message text. Aggregate exceptions are flattened into their inner
 * exceptions in order, and reflection invocation wrappers are skipped in favour of their inner
 * exception.
 */
using System;
using System.Text;
using System.Transactions;

namespace Devart.SSIS
{
    internal static class ExceptionFormatter
    {
        public static string FormatException(Exception ex)
        {
            StringBuilder msg = new StringBuilder();

            AppendExceptionInformation(ex, msg );

            return msg.ToString();
        }

        static private void AppendExceptionInformation(Exception ex, StringBuilder msg)
        {
            // The recursion also flattens aggregates nested inside aggregates.
            if (ex is AggregateException)
            {
                foreach (var innerEx in ((AggregateException)ex).InnerExceptions)
                    AppendExceptionInformation(innerEx, msg);
            }
            else if (ex is System.Reflection.TargetInvocationException)
            {
                AppendExceptionInformation(ex.InnerException, msg);
                return; // do not write TargetInvocationException exception message
            }
            else
            {
                if (!AppendSystemExceptionInformation(ex, msg))
                    msg.AppendLine(ex.Message);
            }
        }

        /// <summary>
        /// Always returns false, so every leaf exception adds its Message as one line.
        /// </summary>
        private static bool AppendSystemExceptionInformation(Exception ex, StringBuilder msg)
        {
            return false;
        }

    }
}
