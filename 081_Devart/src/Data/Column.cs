/*
 * Describes a column that carries a DbType, which defaults to String when none is given. The
 * constructors pass the name, size, precision and scale on to the base class af. The bju and bjv
 * overrides reach the base only for string and binary DbTypes.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Devart.Data
{
  internal class Column : Devart.Common.af
  {
    private int length;
    private System.Data.DbType dbType = System.Data.DbType.String;
    public Column()
    {
    }

    /// <summary>
    /// Chained constructors fill the omitted size, precision and scale with 0.
    /// </summary>
    public Column(string name, System.Data.DbType dbType) : this(name, dbType, 0)
    {
    }

    public Column(string name, System.Data.DbType dbType, int size) : this(name, dbType, size, 0, 0)
    {
    }

    public Column(string name, System.Data.DbType dbType, int size, int precision, int scale) : base(name, size, precision, scale)
    {
      this.dbType = dbType;
    }

    public System.Data.DbType DbType
    {
      get { return this.dbType; }
      set { this.dbType = value; }
    }

    /// <summary>
    /// For any other DbType, such as Int32, this returns 0 whatever the base holds.
    /// </summary>
    public override int bju()
    {
      if (this.dbType == System.Data.DbType.String || this.dbType == System.Data.DbType.StringFixedLength || this.dbType == System.Data.DbType.AnsiString || this.dbType == System.Data.DbType.AnsiStringFixedLength || this.dbType == System.Data.DbType.Binary)
        return base.bju();
      return 0;
    }

    /// <summary>
    /// For any DbType other than the string types and Binary, the value is silently discarded.
    /// </summary>
    public override void bjv(int value)
    {
      if (this.dbType == System.Data.DbType.String || this.dbType == System.Data.DbType.StringFixedLength || this.dbType == System.Data.DbType.AnsiString || this.dbType == System.Data.DbType.AnsiStringFixedLength || this.dbType == System.Data.DbType.Binary)
      {
        base.bjv(value);
        return;
      }
    }

    /// <summary>
    /// Backed by its own private field, which is separate from anything passed to the base
    /// constructor.
    /// </summary>
    protected int Length
    {
      get { return this.length; }
      set { this.length = value; }
    }
  }
}
