using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// A provider's command parameter (PgSqlParameter derives from it): its name, direction, size, source column and
  /// value, as the command reads them when it binds its parameters.
  /// </summary>
  internal abstract class CommonParameter : DbParameter
  {
    private string parameterName = string.Empty;
    private ParameterDirection direction = ParameterDirection.Input;
    private string sourceColumn = string.Empty;
    private object value;

    public override string ParameterName
    {
      get { return parameterName; }
      set { parameterName = value ?? string.Empty; }
    }

    public override ParameterDirection Direction
    {
      get { return direction; }
      set { direction = value; }
    }

    public override bool IsNullable { get; set; }

    public override int Size { get; set; }

    public override string SourceColumn
    {
      get { return sourceColumn; }
      set { sourceColumn = value ?? string.Empty; }
    }

    public override bool SourceColumnNullMapping { get; set; }

    public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;

    public override object Value
    {
      get { return value; }
      set { this.value = value; }
    }
  }
}
