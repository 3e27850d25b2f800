/*
 * Base parameter type that supports only Input. Its DbType is explicit once set and is otherwise
 * inferred from the value. Clone copies the shared state into a new instance of the same runtime
 * type, and subclasses add their own fields through CopyExtraState.
 */
using System;
using System.Data;

using Devart.Common;

namespace Devart.Data
{
  internal abstract class DataParameter : ah, ICloneable
  {
    private byte precision;
    private byte scale;
    /// <summary>
    /// -1 means no explicit type; the constructor and ResetDbType both set it.
    /// </summary>
    private int dbType;
    public DataParameter()
    {
      dbType = -1;
    }
    public object Clone()
    {
      DataParameter copy = (DataParameter)Activator.CreateInstance(GetType());
      copy.dbType = dbType;
      copy.scale = scale;
      copy.precision = precision;
      copy.ParameterName = ParameterName;
      copy.Size = Size;
      copy.Direction = Direction;
      copy.Value = Value;
      copy.SourceColumn = SourceColumn;
      copy.SourceVersion = SourceVersion;
      copy.SourceColumnNullMapping = SourceColumnNullMapping;
      CopyExtraState(copy);
      return copy;
    }
    protected virtual void CopyExtraState(DataParameter target)
    {
    }
    /// <summary>
    /// The getter always reports Input, and setting any other direction throws
    /// NotSupportedException.
    /// </summary>
    public override ParameterDirection Direction
    {
      get
      {
        return ParameterDirection.Input;
      }
      set
      {
        if (value != ParameterDirection.Input)
        {
          throw new NotSupportedException();
        }
        base.Direction = value;
      }
    }
    public override DbType DbType
    {
      get
      {
        // With no explicit type, a value for which i.b is false maps from its runtime type through
        // TypeMapper.a; otherwise the type falls back to String.
        if (dbType != -1) return (DbType)dbType;
        if (!i.b(Value)) return TypeMapper.a(Value.GetType());
        return DbType.String;
      }
      set
      {
        dbType = (int)value;
      }
    }
    public byte GetScale()
    {
      return scale;
    }
    public void SetScale(byte value)
    {
      scale = value;
    }
    public byte GetPrecision()
    {
      return precision;
    }
    public void SetPrecision(byte value)
    {
      precision = value;
    }
    public override void ResetDbType()
    {
      dbType = -1;
    }
    public override string ToString()
    {
      return ParameterName;
    }
  }
}
