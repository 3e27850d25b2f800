/*
 * Gives COPY column definitions a typed collection. CopyColumnCollection wraps
 * ColumnCollectionBase with indexers that cast stored items to CopyColumn, and AddParameter builds
 * and appends one. CopyColumn adds a PgSqlType, defaulting to VarChar, and a nullable flag to
 * ColumnBase. Its size is kept only for Char and VarChar columns.
 */
using System;
using System.ComponentModel;
using Devart.Common;
using Devart.Data.PostgreSql;

namespace Devart.Data.Amazone
{
  [ListBindable(false)]
    internal class CopyColumnCollection : ColumnCollectionBase
    {
        new public CopyColumn this[int index]
        {
            // The cast throws InvalidCastException if the stored item is not a CopyColumn.
            get { return (CopyColumn)base.GetParameter(index); }    // 获得
            set { base.SetParameter(index, value); } // 设置
        }    // this[int index]（索引）

        new public CopyColumn this[string name]
        {
            get { return (CopyColumn)base.GetParameter(name); }    // 获得
            set { base.SetParameter(name, value); }    // 设置
        }    // this[string name]（索引）

        public int AddParameter(string name, PgSqlType dataType, int size, int direction, int length, bool isNullable = false)
        {
            CopyColumn p = new CopyColumn(name, dataType, size, direction, length);
            // No constructor takes nullability, so the flag is set after the column is built.
            p.Nullable = isNullable;
            return Add(p);
        }
    }

  internal class CopyColumn : ColumnBase
  {
    #region Constructor

    public CopyColumn()
    {
    }


    public CopyColumn(string name, PgSqlType dataType)
      : this(name, dataType, 0)
    {
    }


    public CopyColumn(string name, PgSqlType dataType, int size) :
      this(name, dataType, size, 0, 0)
    {
    }

    public CopyColumn(string name, PgSqlType dataType, int size, int direction, int length): base(name, size, direction, length)
    {
      _dataType = dataType;
    }
    #endregion

    #region Props

    public PgSqlType DataType
    {
      get { return this._dataType; }
      set { _dataType = value; }
    }

    
    /// <summary>
    /// Size is reported only for Char and VarChar columns. An Int column given size 10 reports 0.
    /// </summary>
    public override int GetSize()
    {
      if (_dataType == PgSqlType.Char || _dataType == PgSqlType.VarChar)
        return base.GetSize();
      return 0;
    }

    /// <summary>
    /// For any other type the call is silently ignored, which matches GetSize returning 0.
    /// </summary>
    public override void SetSize(int size)
    {
      if (_dataType == PgSqlType.Char || _dataType == PgSqlType.VarChar)
        base.SetSize(size);
    }

    public bool Nullable
    {
      get
      {
        return _isNullable;
      }

      set
      {
        _isNullable = value;
      }
    }
    #endregion

        bool _isNullable;

    /// <summary>
    /// The parameterless constructor leaves this default of VarChar, so that column keeps a size.
    /// </summary>
    private PgSqlType _dataType = PgSqlType.VarChar;
  }
}
