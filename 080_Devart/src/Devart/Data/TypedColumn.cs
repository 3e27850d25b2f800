using System;
using System.Data;

using Devart.Common;

namespace Devart.Data
{
  internal class TypedColumn : ColumnBase
  {
    /// <summary>
    /// Separate from the base Size, used only by GetSize and SetSize; unset reads as 0.
    /// </summary>
    int? columndBaseSize;
    /// <summary>
    /// Defaults to String, so a column built with the parameterless constructor reports its size.
    /// </summary>
    private DbType dbType = DbType.String;

    /// <summary>
    /// Initializes a new instance of the TypedColumn class.
    /// </summary>
    public TypedColumn()
    {
    }

    /// <summary>
    /// Initializes a new instance of the TypedColumn class with the column name and type.
    /// </summary> 
    /// <param name="name">The name of the column.</param>
    public TypedColumn(string name, DbType dbtype)
      : this(name, dbtype, 0)
    {
    }

    /// <summary>
    /// Initializes a new instance of the TypedColumn class with the column name, type and size.
    /// </summary> 
    /// <param name="name">The name of the column.</param>
    public TypedColumn(string name, DbType dbtype, int size)
      : this(name, dbtype, size, 0, 0)
    {
    }

    /// <summary>
    /// Precision and scale go to the base unchanged, whatever the type.
    /// </summary>
    public TypedColumn(string name, DbType dbtype, int size, int precision, int scale)
      : base(name, size, precision, scale)
    {
      dbType = dbtype;
    }

    #region Column members

    /// <summary>
    /// Gets the DbType of the column.
    /// </summary>
    public DbType GetDbType()
    {
      return dbType;
    }

    /// <summary>
    /// Sets the DbType of the column.
    /// </summary>
    public void SetDbType(DbType value)
    {
      dbType = value;
    }

    /// <summary>
    /// Gets the maximum size, in bytes, of the data within the column.
    /// </summary>
    public override int Size
    {
      // Size counts only for string and binary types; every other type reports 0.
      get
      {
        if (dbType == DbType.String
         || dbType == DbType.StringFixedLength
         || dbType == DbType.AnsiString
         || dbType == DbType.AnsiStringFixedLength
         || dbType == DbType.Binary)
          return base.Size;
        else
          return 0;
      }
      // For other types the value is dropped silently, so set the DbType before the size.
      set
      {
        if (dbType == DbType.String
         || dbType == DbType.StringFixedLength
         || dbType == DbType.AnsiString
         || dbType == DbType.AnsiStringFixedLength
         || dbType == DbType.Binary)
          base.Size = value;
      }
    }

    protected int GetSize()
    {
      return columndBaseSize == null ? 0 : (int)columndBaseSize;
    }

    protected void SetSize(int value)
    {
      columndBaseSize = value;
    }
    #endregion
  }
}
