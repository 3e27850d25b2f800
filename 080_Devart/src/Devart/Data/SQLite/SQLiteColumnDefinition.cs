/*
 * Describes one target column by parameter name, SQLite type, size, precision and scale, with the
 * type defaulting to Text.
 */
using System.ComponentModel;
using Devart.Common;

using Devart.Data.SQLite;

namespace Devart.Data.SQLite
{
  [TypeConverter(typeof(SQLiteColumnDefinitionConverter))]
  internal class SQLiteColumnDefinition : ColumnBase
  {
    private SQLiteType dbType = SQLiteType.Text;

    #region Ctors
    public SQLiteColumnDefinition()
    {
    }

    public SQLiteColumnDefinition(string parameterName, SQLiteType dbType)
      : this(parameterName, dbType, 0)
    {
    }

    public SQLiteColumnDefinition(string parameterName, SQLiteType dbType, int size)
      : this(parameterName, dbType, size, 0, 0)
    {
    }

    public SQLiteColumnDefinition(string parameterName, SQLiteType dbType, int size, int precision, int scale)
      : base(parameterName, size, precision, scale)
    {
      this.dbType = dbType;
    }
    #endregion

    #region Properties

    public SQLiteType DataType
    {
      get { return dbType; }
      set { dbType = value; }
    }

    /// <summary>
    /// Size applies only to Text and Blob. For any other type the getter reports 0 and the setter
    /// drops the value, so DataType must be set first. E.g. a column of another type given size 8
    /// reads back 0.
    /// </summary>
    public override int ColumnSize
    {
      get
      {
        if (dbType == SQLiteType.Text || dbType == SQLiteType.Blob)
          return base.ColumnSize;
        else
          return 0;
      }
      set
      {
        if (dbType == SQLiteType.Text || dbType == SQLiteType.Blob)
          base.ColumnSize = value;
      }
    }
    #endregion
  }
}
