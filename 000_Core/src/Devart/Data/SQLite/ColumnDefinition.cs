using System;
using System.Data.Common;

namespace Devart.Data.SQLite
{
  /// <summary>
  /// The error the SQLite provider throws: the result code of the failed native call and the
  /// engine's message. The provider's own files throw, catch and pass it on under this name
  /// (throw new ColumnDefinition(code, message), catch (ColumnDefinition ex), ExceptionEventArgs,
  /// SQLiteConnection.RaiseError); in namespace Devart.Data.SQLite the name means this class, not
  /// the column class Devart.Data.ColumnDefinition.
  /// </summary>
  [Serializable]
  internal class ColumnDefinition : DbException
  {
    private readonly int code;

    public ColumnDefinition(string message)
      : this((int)ColumnFlags.ERROR, message)
    {
    }

    public ColumnDefinition(int code, string message)
      : base(string.IsNullOrEmpty(message) ? "SQLite error " + code : message)
    {
      this.code = code;
      HResult = code;
    }

    /// <summary>The SQLite result code of the failed call.</summary>
    public int Code
    {
      get { return code; }
    }

    public override int ErrorCode
    {
      get { return code; }
    }
  }
}
