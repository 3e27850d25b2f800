using System;

namespace Devart.Data.SQLite
{
  /// <summary>
  /// The engine forms SQLiteConnection and SQLiteFunctionBase call on the native handle
  /// (InternalConnection.GetEngine()/GetApi()): each one is the handle's own operation under the
  /// name its callers use.
  /// </summary>
  internal partial class SqliteConnectionHandle
  {
    /// <summary>Registers (or, with no callbacks, drops) a scalar or aggregate function.</summary>
    internal void RegisterFunction(string name, int argumentCount, NativeCollationCallback func,
      NativeCollationCallback step, NativeFreeCallback final)
    {
      CreateFunction(name, argumentCount, func, step, final);
    }

    /// <summary>Registers (or, with no callbacks, drops) a collation.</summary>
    internal void RegisterFunction(string name, NativeCompareCallback utf8Compare, NativeCompareCallback utf16Compare)
    {
      CreateCollation(name, utf8Compare, utf16Compare);
    }

    /// <summary>The row id of the last insert on this connection (SQLiteCommand after a reader opens).</summary>
    internal long GetLastInsertRowId()
    {
      return LastInsertRowId();
    }

    internal void RegisterProgress(NativeFinalizer callback, int operations)
    {
      SetProgressHandler(callback, operations);
    }

    internal void ChangePassword(string newPassword)
    {
      ChangeKey(newPassword);
    }

    /// <summary>Starts copying the source database of this connection into the destination's.</summary>
    internal StatementHandle CreateBackup(SQLiteConnection destination, string destinationName, string sourceName)
    {
      return StartBackup(destination, destinationName, sourceName);
    }

    internal IntPtr AggregateContext(IntPtr context)
    {
      return GetAggregateContext(context);
    }
  }
}
