/*
 * Column definition that carries a DbType. Size is meaningful only for string and binary types:
 * for every other type the getter reports 0 and the setter ignores the value.
 */
using System;
using System.Data;
using Devart.Common;
namespace Devart.Data
{
  internal class TypedColumn : SizedParameterBase
  {
    private int _StoredSize;
    /// <summary>
    /// Defaults to String, so a column made with the parameterless constructor keeps any Size
    /// assigned to it.
    /// </summary>
    private DbType _DbType = DbType.String;

    public TypedColumn()
    {
    }

    public TypedColumn(string name, DbType type)
      : this(name, type, 0)
    {
    }

    public TypedColumn(string name, DbType type, int paramsize)
      : this(name, type, paramsize, 0, 0)
    {
    }

    public TypedColumn(string name, DbType type, int paramsize, int precision, int scale) : base(name, paramsize, precision, scale) => DbType = type;

    public DbType DbType
    {
      get => _DbType;
      set => _DbType = value;
    }

    public override int Size
    {
      // For example, with DbType.Int32 and a stored size of 50, this returns 0. Switching back to
      // a string type exposes the stored size again.
      get => ((_DbType == DbType.String) || (_DbType == DbType.StringFixedLength) || (_DbType == DbType.AnsiString) || (_DbType == DbType.AnsiStringFixedLength) || (_DbType == DbType.Binary)) ? base.Size : 0;
      set
      {
        if ((_DbType == DbType.String) || (_DbType == DbType.StringFixedLength) || (_DbType == DbType.AnsiString) || (_DbType == DbType.AnsiStringFixedLength) || (_DbType == DbType.Binary))
        {
          base.Size = value;
        }
      }
    }

    protected int StoredSize
    {
      get => _StoredSize;
      set => _StoredSize = value;
    }
  }
}
