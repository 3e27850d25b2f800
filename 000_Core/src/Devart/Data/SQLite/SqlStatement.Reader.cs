using System;

namespace Devart.Data.SQLite
{
  /// <summary>
  /// The names under which the data reader and the command call a statement's reads
  /// (SQLiteDataReader, SQLiteCommand): each one is the statement's own read under the
  /// name its file declares.
  /// </summary>
  internal partial class SqlStatement
  {
    public bool HasData()
    {
      return HasRows;
    }

    public int FieldCount()
    {
      return ColumnCount;
    }

    public bool FetchRow()
    {
      return Step();
    }

    public SqliteConnectionHandle GetHandle()
    {
      return NativeApi;
    }

    internal string GetName(int indx)
    {
      return GetDeclaredType(indx);
    }

    internal int GetFieldIndex(string name)
    {
      return GetOrdinal(name);
    }

    internal string GetDeclType(int indx, out SQLiteType type)
    {
      return GetTextAndType(indx, out type);
    }

    internal SQLiteType GetRowType(int indx)
    {
      return GetColumnType(indx);
    }

    internal object GetObject(int indx, SQLiteType type)
    {
      return GetValue(indx, type);
    }

    internal int GetInt(int indx)
    {
      return GetInt32(indx);
    }

    internal SQLiteBlob GetSQLiteBlob(int indx)
    {
      return GetBlob(indx);
    }

    internal SQLiteString GetSQLiteText(int indx)
    {
      return GetText(indx);
    }

    internal SQLiteDateTime GetSQLiteDateTime(int indx)
    {
      return GetSqliteDateTime(indx);
    }

    /// <summary>Database, table and origin column names as the library reports them (3.6 and later).</summary>
    internal void GetOriginValues(int i, out string dataBaseName, out string tableName, out string name)
    {
      GetColumnMetadata(i, out dataBaseName, out tableName, out name);
    }

    /// <summary>The same names read from the statement's native state (libraries before 3.6).</summary>
    internal void GetDeclValues(int i, out string dataBaseName, out string tableName, out string name)
    {
      GetColumnOrigin(i, out dataBaseName, out tableName, out name);
    }
  }
}
