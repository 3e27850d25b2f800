using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// Base of the providers' parameters (SQLiteParameter): holds the DbParameter settings and
  /// the value. ParameterValue is the value as the provider prepared it for execution (converted
  /// to the parameter's type); it is cleared whenever Value is set, so the next execution converts
  /// the new value again.
  /// </summary>
  internal abstract class DBParameter : DbParameter
  {
    private string parameterName = string.Empty;
    private object value;
    private object parameterValue;
    private int size;
    private bool isNullable;
    private string sourceColumn = string.Empty;
    private DataRowVersion sourceVersion = DataRowVersion.Current;
    private bool sourceColumnNullMapping;
    private ParameterDirection direction = ParameterDirection.Input;

    protected DBParameter()
    {
    }

    /// <summary>The value prepared for execution; null until the provider sets it.</summary>
    protected object ParameterValue
    {
      get { return parameterValue; }
      set { parameterValue = value; }
    }

    public override string ParameterName
    {
      get { return parameterName; }
      set { parameterName = value ?? string.Empty; }
    }

    public override object Value
    {
      get { return value; }
      set
      {
        this.value = value;
        parameterValue = null;
      }
    }

    public override int Size
    {
      get { return size; }
      set
      {
        if (value < 0)
          throw new ArgumentOutOfRangeException("value");
        size = value;
      }
    }

    public override bool IsNullable
    {
      get { return isNullable; }
      set { isNullable = value; }
    }

    public override string SourceColumn
    {
      get { return sourceColumn; }
      set { sourceColumn = value ?? string.Empty; }
    }

    public override DataRowVersion SourceVersion
    {
      get { return sourceVersion; }
      set { sourceVersion = value; }
    }

    public override bool SourceColumnNullMapping
    {
      get { return sourceColumnNullMapping; }
      set { sourceColumnNullMapping = value; }
    }

    public override ParameterDirection Direction
    {
      get { return direction; }
      set { direction = value; }
    }
  }
}
