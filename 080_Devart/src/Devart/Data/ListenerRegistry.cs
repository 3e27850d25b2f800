/*
 * Keeps a static map from a key to the list of date functions registered under it. Register wraps
 * a converter in a ParsedDateTimeFunction and appends it, and NotifyListeners later installs every
 * function for a key on a given connection.
 */
using Devart.Data.SQLite;
using System.Collections.Generic;

namespace Devart.Data
{
  internal static class ListenerRegistry
  {
    private static readonly Dictionary<string, List<SqliteFunction>> functions = new Dictionary<string, List<SqliteFunction>>();

    internal static void NotifyListeners(SQLiteConnection connection, string key)
    {
      // An unknown key installs nothing, so only keys registered earlier affect the connection.
      if (!ListenerRegistry.functions.ContainsKey(key))
        return;
      List<SqliteFunction> functionList = ListenerRegistry.functions[key];
      foreach (SqliteFunction function in functionList)
        connection.CreateFunction(function);
    }

    internal static void Register<T>(string key, string functionName, DateTimeConverter<T> converter)
    {
      // Registering again under the same key appends, so the same function name can end up in the
      // list twice.
      if (!ListenerRegistry.functions.ContainsKey(key))
        ListenerRegistry.functions.Add(key, new List<SqliteFunction>());
      List<SqliteFunction> functionList = ListenerRegistry.functions[key];
      ParsedDateTimeFunction<T> function = new ParsedDateTimeFunction<T>(functionName, converter);
      functionList.Add((SqliteFunction) function);
    }
  }
}
