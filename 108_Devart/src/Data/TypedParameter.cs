/*
 * Adds a DbType to a parameter, String by default, and restricts size to types that have one. For
 * String, AnsiString, their fixed-length forms and Binary, size passes through to the base. For
 * any other type, GetSize reports 0 and SetSize is ignored, so an Int32 parameter given
 * SetSize(10) still reports 0.
 */
namespace Devart.Data {
  using System;
  
  using Devart.Common;

  
  internal class TypedParameter : Parameter {
    public TypedParameter() {
    }

    public TypedParameter(string parameterName, System.Data.DbType type)
      : this(parameterName, type, 0) {
    }

    public TypedParameter(string parameterName, System.Data.DbType type, int size)
      : this(parameterName, type, size, 0, 0) {
    }

    public TypedParameter(string parameterName, System.Data.DbType type, int size, int precision, int scale)
      : base(parameterName, size, precision, scale) {
      this._type = type;
    }

    public System.Data.DbType GetDbType() {
      return _type;
    }

    public void SetDbType(System.Data.DbType value) {
      _type = value;
    }

    public override int GetSize() {
      if (_type == System.Data.DbType.String || _type == System.Data.DbType.StringFixedLength 
        || _type == System.Data.DbType.AnsiString || _type == System.Data.DbType.AnsiStringFixedLength 
        || _type == System.Data.DbType.Binary)

        return base.GetSize();

      return 0;
    }

    public override void SetSize(int value) {
      if (_type == System.Data.DbType.String || _type == System.Data.DbType.StringFixedLength 
        || _type == System.Data.DbType.AnsiString || _type == System.Data.DbType.AnsiStringFixedLength 
        || _type == System.Data.DbType.Binary)

        base.SetSize(value);
    }

    /// <summary>
    /// Extra length exists only for subclasses. It starts at 0, and nothing in this class reads it.
    /// </summary>
    protected int GetExtraLength() {
      return _extraLength;
    }

    protected void SetExtraLength(int value) {
      _extraLength = value;
    }

    private System.Data.DbType _type = System.Data.DbType.String;

    private int _extraLength;
  }
}
