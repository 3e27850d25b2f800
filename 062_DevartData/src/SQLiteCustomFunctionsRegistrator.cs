/*
 * Keeps lists of SQLite scalar functions for each service name, where each function turns a
 * date-time string into a value of type T. AddDateTimeFn wraps a CustomDateTimeFn and appends it
 * under the service name. RegisterInSQLite registers every function stored for that service on the
 * given connection, and does nothing for a service with no entry. Only functions added before that
 * call reach the connection.
 */
using System.Collections.Generic;
using Devart.Data.SQLite;

namespace Devart.Data
{
	static class SQLiteCustomFunctionsRegistrator
	{
		private static readonly Dictionary<string, List<SQLiteFunction>> functions;

		static SQLiteCustomFunctionsRegistrator()
		{		
			functions = new Dictionary<string, List<SQLiteFunction>>();
		}

		#region Internal methods

		internal static void RegisterInSQLite(SQLiteConnection connection, string serviceName)
		{
			if (functions.ContainsKey(serviceName))
			{
				var set = functions[serviceName];
				foreach (var function in set)
					connection.RegisterFunction(function);
			}
		}

		internal static void AddDateTimeFn<T>(string serviceName, string name, CustomDateTimeFn<T> fucn1)
		{
			if (!functions.ContainsKey(serviceName))
				functions.Add(serviceName, new List<SQLiteFunction>());

			var container = functions[serviceName];
			var fn = new SQLiteDateTimeFnWrapper<T>(name, fucn1);

			container.Add(fn);
		}

		#endregion		
	}

	abstract class CustomDateTimeFn<T>
	{
		public abstract T Execute(System.DateTime arg);
	}

	class SQLiteDateTimeFnWrapper<T>: SQLiteScalarFunction<string, T>
	{
		private CustomDateTimeFn<T> fn;

		internal SQLiteDateTimeFnWrapper(string name, CustomDateTimeFn<T> fn): base(name)
		{
			this.fn = fn;
		}

		/// <summary>
		/// A null or empty argument returns default(T). Any other argument is parsed by
		/// SQLiteDateTime, and its Value goes to the wrapped function.
		/// </summary>
		protected override T Execute(string arg1, SQLiteConnection connection)
		{
			if (string.IsNullOrEmpty(arg1))
				return default(T);

			return Execute(SQLiteDateTime.Parse(arg1).Value);
		}

		protected T Execute(System.DateTime arg)
		{
			return fn.Execute(arg);
		}
	}

}
