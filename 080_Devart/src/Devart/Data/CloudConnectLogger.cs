/*
 * Appends timestamped text lines to log files in the assembly's directory, with a separate file
 * for each managed thread.
 */
using System;
using System.Text;
using System.IO;
using System.Threading;

namespace Devart.Data
{
    internal static class CloudConnectLogger
    {
        private static string LogFilePath;

        static CloudConnectLogger()
        {
            // Only a path prefix is stored here. Write adds the thread id and ".log", so thread 7
            // writes to cloudconnect7.log.
            LogFilePath = Path.Combine(Path.GetDirectoryName(typeof(CloudConnectLogger).Assembly.Location), "cloudconnect");
        }

        internal static void LogFormat(string message, params object[] args)
        {
            // Formatting runs only when arguments are passed, so a message that contains braces
            // but has no arguments is written unchanged.
            if (args.Length > 0)
                message = string.Format(message, args);
            Write(message);
        }

        internal static void LogException(System.Exception exception)
        {
            StringBuilder sqlShimStringBuilder00 = new StringBuilder();
            // Walks the inner-exception chain, writing message, type name and stack trace for
            // each, and logs all of it as one entry.
            while (exception != null)
            {
                sqlShimStringBuilder00.AppendLine(exception.Message);
                sqlShimStringBuilder00.AppendLine(exception.GetType().Name);
                sqlShimStringBuilder00.AppendLine(exception.StackTrace);
                exception = exception.InnerException;
            }
            Write(sqlShimStringBuilder00.ToString());
        }
        private static void Write(string message)
        {
            // AppendAllText creates the file when it is missing. The timestamp is local time down
            // to milliseconds, with no date.
            File.AppendAllText(LogFilePath + Thread.CurrentThread.ManagedThreadId + ".log", DateTime.Now.ToString("HH:mm:ss.fff") + " " + message + Environment.NewLine);
        }
    }
}
