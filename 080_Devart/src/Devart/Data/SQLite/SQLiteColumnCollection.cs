/*
 * Typed column list for the SQLite loader. Both indexers cast stored entries to
 * SQLiteColumnDefinition. AddColumn builds a definition from name, type, size, precision and
 * scale, and returns the result of Add.
 */
using System.ComponentModel;
using Devart.Common;

using Devart.Data.SQLite;

namespace Devart.Data.SQLite
{
  [ListBindable(false)]
  internal class SQLiteColumnCollection : ColumnCollectionBase
  {
    public new SQLiteColumnDefinition this[int index]
    {
      get { return (SQLiteColumnDefinition)GetParameter(index); }
      set { SetParameter(index, value); }
    }

    public new SQLiteColumnDefinition this[string parameterName]
    {
      get { return (SQLiteColumnDefinition)GetParameter(parameterName); }
      set { SetParameter(parameterName, value); }
    }

    public int AddColumn(string parameterName, SQLiteType dbType, int size, int precision, int scale)
    {
      SQLiteColumnDefinition param = new SQLiteColumnDefinition(parameterName, dbType, size, precision, scale);
      return Add(param);
    }
  }
}
