/*
 * Keeps a process-wide map from a declared type name to the SQLite functions to create for it, and
 * installs them on a connection on request. RegisterConverter wraps a date converter in a function
 * and appends it under the type, so registering twice adds two entries. InvokeCallbacks creates
 * each function listed for the type and does nothing for an unknown type.
 */
using System;
using System.Collections.Generic;
using Devart.Data.SQLite; // need for register

namespace Devart.Data
{
	internal abstract class DateConverter<T>
	{
		public abstract T ConvertDateTime(DateTime value);
	}

	internal static class CallbackRegistry
	{
		private static readonly Dictionary<string, List<SqliteFunction>> DeclaredTypesList;

		static CallbackRegistry()
		{
			DeclaredTypesList = new Dictionary<string, List<SqliteFunction>>();
		}

		internal static void InvokeCallbacks(SQLiteConnection connection, string declaredType)
		{
			if (DeclaredTypesList.ContainsKey(declaredType))
			{
				List<SqliteFunction> list = DeclaredTypesList[declaredType];
				foreach (SqliteFunction cd in list)
					connection.CreateFunction(cd);
			}
		}

		internal static void RegisterConverter<T>(string declaredType, string functionName, DateConverter<T> handler)
		{
			if (!DeclaredTypesList.ContainsKey(declaredType))
				DeclaredTypesList.Add(declaredType, new List<SqliteFunction>());
			List<SqliteFunction> list = DeclaredTypesList[declaredType];
			DateConverterFunction<T> cd = new DateConverterFunction<T>(functionName, handler);
			list.Add(cd);
		}
	}
}
