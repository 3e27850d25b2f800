/*
 * A column carrying a PostgreSQL type, VarChar unless set otherwise. Its converter lets designers
 * serialize it.
 */
namespace Devart.Data.PostgreSql
{
  using System;
  using System.ComponentModel;
  using System.ComponentModel.Design;
  using System.Data.Common;
  using Devart.Common;

  [TypeConverter(typeof(PgSqlColumnConverter))]
  internal class PgSqlNameHelper : Devart.Common.DbColumn
  {
    private PgSqlType FType = PgSqlType.VarChar;

    public PgSqlNameHelper()
    {}

    public PgSqlNameHelper(string Name, PgSqlType Type):this(Name, Type, 0)
    {}

    public PgSqlNameHelper(string Name, PgSqlType Type, int Size):
      this(Name, Type, Size, 0, 0)
    {}

    /// <summary>
    /// The base constructor stores Size directly, before FType is set, so a size passed here is
    /// kept whatever the type.
    /// </summary>
    public PgSqlNameHelper(string Name, PgSqlType Type, int Size
      , int Precision, int Scale):base(Name, Size, Precision, Scale)
    {
      this.FType = Type;
    }

    public PgSqlType DataType
    {
      get { return FType; }
      set { FType = value; }
    }

    /// <summary>
    /// Size is kept only for Char and VarChar. For other types the getter reports 0 and the setter
    /// ignores the new value, leaving any stored one. For example, an Int column given Size 10
    /// reads back 0.
    /// </summary>
    override public int Size
    {
      get
      {
        if ((FType == PgSqlType.Char) || (FType == PgSqlType.VarChar))
          return base.Size;
        return 0;
      }

      set
      {
        if ((FType == PgSqlType.Char) || (FType == PgSqlType.VarChar))
          base.Size = value;
      }
    }
  }
}
