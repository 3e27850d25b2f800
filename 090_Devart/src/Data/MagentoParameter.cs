/*
 * Input-only parameter base whose DbType is either set explicitly or derived from its value. A
 * dbType of -1 marks the type as not set; the constructor and ResetDbType store -1, and the DbType
 * getter then falls back to inference. Clone copies the common fields into a new instance of the
 * runtime type and lets subclasses copy more through CopyExtraState.
 */
using System;
using System.Data;
using System.Data.Common;
using Devart.Common;

namespace Devart.Data
{
  internal abstract class MagentoParameter : ParameterBase, ICloneable
  {
    private int dbType;
    private byte precision;
    private byte scale;

    public MagentoParameter()
    {
      this.dbType = -1;
    }

    public object Clone()
    {
      // Activator creates the clone from the runtime type, so each concrete subclass needs a
      // public parameterless constructor.
      MagentoParameter parameter = (MagentoParameter) Activator.CreateInstance(this.GetType());
      parameter.dbType = this.dbType;
      parameter.scale = this.scale;
      parameter.precision = this.precision;
      parameter.ParameterName = this.ParameterName;
      parameter.Size = this.Size;
      parameter.Direction = this.Direction;
      parameter.Value = this.Value;
      parameter.SourceColumn = this.SourceColumn;
      parameter.SourceVersion = this.SourceVersion;
      parameter.SourceColumnNullMapping = this.SourceColumnNullMapping;
      this.CopyExtraState(parameter);
      return parameter;
    }

    protected virtual void CopyExtraState(MagentoParameter target)
    {
    }

    public override ParameterDirection Direction
    {
      get
      {
        return ParameterDirection.Input;
      }
      set
      {
        // Only Input is accepted and any other direction throws NotSupportedException; reads
        // always return Input.
        if (value != ParameterDirection.Input)
          throw new NotSupportedException();
        base.Direction = value;
      }
    }

    public override DbType DbType
    {
      get
      {
        if (this.dbType != -1)
          return (DbType) this.dbType;
        // With no explicit type, the value's runtime type is mapped through TypeMap.a when
        // StringHelper.b(Value) is false; otherwise the type is String.
        if (!StringHelper.b(this.Value))
          return TypeMap.a(this.Value.GetType());
        return DbType.String;
      }
      set
      {
        this.dbType = (int) value;
      }
    }

    public byte Scale
    {
      get
      {
        return this.scale;
      }
      set
      {
        this.scale = value;
      }
    }

    public byte Precision
    {
      get
      {
        return this.precision;
      }
      set
      {
        this.precision = value;
      }
    }

    public override void ResetDbType()
    {
      this.dbType = -1;
    }

    public override string ToString()
    {
      return this.ParameterName;
    }
  }
}
