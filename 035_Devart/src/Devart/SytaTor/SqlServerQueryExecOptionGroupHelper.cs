/*
 * Turns a SqlServerQueryExecOptionGroup into a T-SQL SET script and runs it on a connection.
 * GetOptionsSql reads the group's ON set, OFF set and name/value cache. TuneQueryExecution
 * executes the script through an IDbScript only when it is not empty. When no group is passed,
 * GetOptionValue and TuneQueryExecution both fall back to the group registered as
 * "SqlServerQueryExecution".
 */
using System;
using System.Text;

using Devart.SytaTor.Data;
using Devart.SytaTor.DbObjects;
using Devart.Shell;

namespace Devart.SytaTor
{
    public static class SqlServerQueryExecOptionGroupHelper
    {
        /// <summary>
        /// Gets the options SQL.
        /// </summary>
        /// <param name="options">The options.</param>
        public static string GetOptionsSql(SqlServerQueryExecOptionGroup options)
        {
            StringBuilder cmd = new StringBuilder();

            // All ON flags share one statement. For example, an OnCache holding ANSI_NULLS and
            // NOCOUNT gives "SET ANSI_NULLS,NOCOUNT ON;". OFF flags follow in the same form.
            if (options.OnCache.Count > 0)
            {
                string[] setOn = new string[options.OnCache.Count];
                options.OnCache.CopyTo(setOn);
                cmd.AppendFormat("SET {0} {1};", string.Join(",", setOn), "ON").AppendLine();
            }

            if (options.OffCache.Count > 0)
            {
                string[] setOff = new string[options.OffCache.Count];
                options.OffCache.CopyTo(setOff);
                cmd.AppendFormat("SET {0} {1};", string.Join(",", setOff), "OFF").AppendLine();
            }
            // Each name/value pair gets its own SET line. SHOWPLAN_TEXT is fenced with GO because
            // SQL Server requires SET SHOWPLAN_TEXT to be alone in its batch. A leading GO is
            // added only when text already precedes it, so if SHOWPLAN_TEXT is the first entry the
            // output starts "SET SHOWPLAN_TEXT ON;" followed by GO.
            foreach (var kvp in options.OptionValuesCache)
            {
                var go = kvp.Key == "SHOWPLAN_TEXT";
                if (cmd.Length != 0)
                {
                    if(go)
                        cmd.Append("GO").AppendLine();
                }
                cmd.AppendFormat("SET {0} {1};", kvp.Key, kvp.Value).AppendLine();
                if (go)
                    cmd.Append("GO").AppendLine();
            }

            
            // When all three caches are empty, the result is an empty string.
            return cmd.ToString();
        }

        /// <summary>
        /// The default branch covers ReadCommitted and any other value.
        /// </summary>
        public static string GetStringValue(this TransactionIsolationLevel til)
        {
            switch (til)
            {
                case TransactionIsolationLevel.ReadUncommitted:
                    return "READ UNCOMMITTED";
                case TransactionIsolationLevel.RepeatableRead:
                    return "REPEATABLE READ";
                case TransactionIsolationLevel.Serializable:
                    return "SERIALIZABLE";
                default:
                    return "READ COMMITTED";
            }
        }

        /// <summary>A value of the given options, or of the group registered as "SqlServerQueryExecution" when none are given.</summary>
        public static T GetOptionValue<T>(Func<SqlServerQueryExecOptionGroup, T> getValue, SqlServerQueryExecOptionGroup options)
        {
            SqlServerQueryExecOptionGroup og = options ?? ServiceManager.Options.GetOptionGroup("SqlServerQueryExecution") as SqlServerQueryExecOptionGroup;
            return og == null ? default(T) : getValue(og);
        }

        public static string GetOnOffText(this bool b)
        {
            return b ? "ON" : "OFF";
        }

        public static void TuneQueryExecution(IDataConnectionSupport connectionSupport, IDbConnectionExtension connection,
                                              SqlServerQueryExecOptionGroup options)
        {
            // Uses the same fallback as GetOptionValue, but without a null check on the resulting
            // group.
            SqlServerQueryExecOptionGroup og = options == null
                ? ServiceManager.Options.GetOptionGroup("SqlServerQueryExecution") as SqlServerQueryExecOptionGroup
                : options;
            string cmd = GetOptionsSql(og);
            // An empty script means nothing is sent to the server.
            if (!string.IsNullOrEmpty(cmd))
            {
                // The script is bound to the given connection before Execute, so the SET options
                // take effect on that session.
                IDbScript script = connectionSupport.CreateScript(cmd);
                script.Connection = connection;
                script.Execute();
            }
        }
    }
}
