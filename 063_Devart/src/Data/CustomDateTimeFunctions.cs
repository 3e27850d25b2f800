/*
 * Keeps a static per-service registry of SQLite scalar functions and installs them on connections.
 * AddDateTimeFn wraps a CustomDateTimeFn in a SQLiteDateTimeFnWrapper and appends it to that
 * service's list. RegisterInSQLite then registers every listed function on the given connection,
 * so functions added after that call are not on that connection. The wrapper takes its argument as
 * text, parses it as a SQLite date-time and passes the DateTime to the custom function.
 */
namespace Devart.Data
{
    using System;
    using System.Collections.Generic;
    using Devart.Data.SQLite;

    internal static class SQLiteCustomFunctionsRegistrator
    {
        private static readonly Dictionary<string,List<SQLiteFunction>> functions;

        static SQLiteCustomFunctionsRegistrator()
        {
            functions = new Dictionary<string, List<SQLiteFunction>>();
        }

        internal static void RegisterInSQLite(SQLiteConnection connection, string serviceName)
        {
            // An unknown service name registers nothing.
            if (functions.ContainsKey(serviceName))
            {
                var funcList = functions[serviceName];
                foreach (var fn in funcList)
                {
                    connection.RegisterFunction(fn);
                }
            }
        }

        internal static void AddDateTimeFn<T>(string serviceName, string name, CustomDateTimeFn<T> fucn1)
        {
            if (!functions.ContainsKey(serviceName))
                functions.Add(serviceName, new List<SQLiteFunction>());

            var funcList = functions[serviceName];
            var fn = new SQLiteDateTimeFnWrapper<T>(name, fucn1);

            funcList.Add(fn);
        }

    }

    internal abstract class CustomDateTimeFn<T>
    {

        public abstract T Execute(DateTime arg);
    }

    internal class SQLiteDateTimeFnWrapper<T> : SQLiteScalarFunction<string, T>
    {
        private readonly CustomDateTimeFn<T> fn;

        internal SQLiteDateTimeFnWrapper(string name, CustomDateTimeFn<T> fn)
            : base(name)
        {
            this.fn = fn;
        }

        protected override T Execute(string arg1, SQLiteConnection connection)
        {
            // Null or empty text gives default(T), such as null for a reference type or 0 for int.
            if (string.IsNullOrEmpty(arg1))
                return default(T);

            return this.Execute(SQLiteDateTime.Parse(arg1).Value);
        }

        protected T Execute(DateTime arg)
        {
            return fn.Execute(arg);
        }
    }
}
