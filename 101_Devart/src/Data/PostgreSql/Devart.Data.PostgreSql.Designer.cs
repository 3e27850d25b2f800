namespace Devart.Data.PostgreSql
{
    internal class ProductInfo
    {
        public const string ShortVersion = "7.5.649";

        public const string FullVersion = "7.5.649.0";

        public const string ProductName = @"obleZa for PostgreSQL";
    }

    internal class LoggerFacade
    {
        public static void WriteTrace(string cat, string msg)
        {
            Devart.Common.ProviderLog.WriteTrace(cat, msg);
        }

        public static void WriteTrace(string cat, byte[] buffer)
        {
            Devart.Common.ProviderLog.WriteTrace(cat, buffer);
        }

        public static void WriteDebug(string cat, string msg)
        {
            Devart.Common.ProviderLog.WriteDebug(cat, msg);
        }

        public static void WriteDebug(string cat, byte[] buffer)
        {
            Devart.Common.ProviderLog.WriteDebug(cat, buffer);
        }

        public static void WriteInfo(string cat, string msg)
        {
            Devart.Common.ProviderLog.WriteInfo(cat, msg);
        }

        public static void WriteInfo(string cat, byte[] buffer)
        {
            Devart.Common.ProviderLog.WriteInfo(cat, buffer);
        }

        public static void LogWarning(string msg)
        {
            Devart.Common.ProviderLog.LogWarning(msg);
        }

        public static void LogNotice(string msg)
        {
            Devart.Common.ProviderLog.LogNotice(msg);
        }

        public static void LogError(string msg)
        {
            Devart.Common.ProviderLog.LogError(msg);
        }

        public static bool IsTraceEnabled(string msg)
        {
            return Devart.Common.ProviderLog.IsTraceEnabled(msg);
        }

        public static bool IsDebugEnabled(string msg)
        {
            return Devart.Common.ProviderLog.IsDebugEnabled(msg);
        }

        public static bool IsInfoEnabled(string msg)
        {
            return Devart.Common.ProviderLog.IsInfoEnabled(msg);
        }

        public static void ClearLog()
        {
            Devart.Common.ProviderLog.ClearLog();
        }

        public static void FlushLog()
        {
            Devart.Common.ProviderLog.FlushLog();
        }

        public static void CloseLog()
        {
            Devart.Common.ProviderLog.CloseLog();
        }

        public static void ResetLog()
        {
            Devart.Common.ProviderLog.ResetLog();
        }
    }

    internal static class ServerTimeZone
    {
        public static string SeverityError = "ERROR";

        public static string SeverityFatal = "FATAL";

        public static string SeverityPanic = "PANIC";

        public static string SeverityWarning = "WARNING";

        public static string SeverityNotice = "NOTICE";

        public static string SeverityDebug = "DEBUG";

        public static string SeverityInfo = "INFO";

        public static string SeverityLog = "LOG";

        private static string FSessionTimeZone = string.Empty;

        private static System.TimeSpan FSessionTimeZoneOffset = System.TimeSpan.Zero;

        public static string TimeZoneSetting
        {
            get
            {
                return FSessionTimeZone;
            }
            set
            {
                if (FSessionTimeZone != value)
                {
                    if (string.IsNullOrEmpty(value))
                        FSessionTimeZoneOffset = System.TimeSpan.Zero;
                    else
                        FSessionTimeZoneOffset = new System.TimeSpan(0, 0, PgSqlTimeStamp.a(value));

                    FSessionTimeZone = value;
                }
            }
        }

        internal static System.TimeSpan GetOffsetFor(System.DateTime date)
        {
            if (!string.IsNullOrEmpty(FSessionTimeZone))
                return FSessionTimeZoneOffset;

            if (date < System.DateTime.MinValue.AddDays(2))
                date = System.DateTime.MinValue.AddDays(2);

            if (date > System.DateTime.MaxValue.AddDays(-2))
                date = System.DateTime.MaxValue.AddDays(-2);

            return new System.DateTimeOffset(date).Offset;
        }
    }

    internal static class EncodingHelper
    {
        public static System.Text.Encoding DefaultEncoding
        {
            get { return System.Text.Encoding.Default; }
        }

        public static System.Text.Encoding GetEncoding(int codepage)
        {
            return System.Text.Encoding.GetEncoding(codepage);
        }
    }
}
