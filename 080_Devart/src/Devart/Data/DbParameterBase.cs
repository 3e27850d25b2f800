/*
 * Base for parameters that accept only the input direction and infer their DbType from the value
 * unless a type was set explicitly. Clone creates the runtime type through its parameterless
 * constructor, copies the shared fields and lets subclasses copy more through CopyExtraState.
 */
using System;
using System.Data;
using Devart.Common;

namespace Devart.Data {
internal abstract class DbParameterBase : Devart.Common.DBParameter, ICloneable {

    private byte m_precision;

    private byte m_scale;

    /// <summary>
    /// A value of -1 means no explicit type. ResetDbType restores -1, which sends DbType back to
    /// inference.
    /// </summary>
    private int m_dbType;

    public DbParameterBase() {
      m_dbType = -1;
    }

    public object Clone() {
      DbParameterBase result = (DbParameterBase) Activator.CreateInstance(GetType());
      result.m_dbType = m_dbType;
      result.m_scale = m_scale;
      result.m_precision = m_precision;
      result.ParameterName = ParameterName;
      result.Size = Size;
      result.Direction = Direction;
      result.Value = Value;
      result.SourceColumn = SourceColumn;
      result.SourceVersion = SourceVersion;
      result.SourceColumnNullMapping = SourceColumnNullMapping;
      CopyExtraState(result);
      return result;
    }

    protected virtual void CopyExtraState(DbParameterBase result) {
    }

    /// <summary>
    /// Setting any direction other than Input throws NotSupportedException.
    /// </summary>
    public override ParameterDirection Direction {
      get { return ParameterDirection.Input; }
      set {
        if (value != ParameterDirection.Input)
          throw new NotSupportedException();
        base.Direction = value;
      }
    }

    /// <summary>
    /// With no explicit type, the value's CLR type is mapped through DbTypeMapper, and a value that
    /// ConnectionHelper.IsNull accepts gives String.
    /// </summary>
    public override DbType DbType {
      get {
        if (m_dbType != -1)
          return (DbType)m_dbType;
        if(!ConnectionHelper.IsNull(Value))
          return DbTypeMapper.GetDbType(Value.GetType());
        return DbType.String;
      }
      set { m_dbType = (int)value; }
    }
    /// <summary>
    /// The state flags are stored in the scale field and the field flags in the precision field.
    /// </summary>
    public byte GetStateFlags() {
      return m_scale; 
    }

    public void SetStateFlags(byte value) {
      m_scale = value; 
    }
    public byte GetFieldFlags()          { 
      return m_precision; 
    }

    public void SetFieldFlags(byte value)   { 
      m_precision = value; 
    }

    public override void ResetDbType() {
      m_dbType = -1;
    }

    public override string ToString() {
      return ParameterName;
    }
  }
}
