using System;
using System.Globalization;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>
  /// A SQL Server column type: its name with its length (a length of -1 is MAX) or its precision and scale,
  /// read from and written as a type string such as "nvarchar(50)" or "decimal(10, 2)".
  /// </summary>
  public class SqlColumnType : IDbColumnType
  {
    private static readonly string[] NumericTypes = { "decimal", "numeric" };
    private static readonly string[] LengthTypes = { "char", "varchar", "nchar", "nvarchar", "binary", "varbinary" };
    private static readonly string[] ScaleTypes = { "time", "datetime2", "datetimeoffset" };

    public string Name { get; set; }
    public int Length { get; set; }
    public int? Precision { get; set; }
    public int? Scale { get; set; }

    /// <summary>True for the types written with a precision and scale (decimal, numeric).</summary>
    public bool IsNumeric { get { return Is(NumericTypes); } }
    public bool IsDateTime { get { return Is(new[] { "date", "datetime", "datetime2", "smalldatetime", "time" }); } }
    public bool IsDateTimeOffset { get { return Is(new[] { "datetimeoffset" }); } }
    public bool IsString { get { return Is(new[] { "char", "varchar", "nchar", "nvarchar", "text", "ntext", "sysname" }); } }
    public bool IsBinary { get { return Is(new[] { "binary", "varbinary", "image", "timestamp", "rowversion" }); } }

    private bool Is(string[] names)
    {
      return Array.Exists(names, n => string.Equals(n, Name, StringComparison.OrdinalIgnoreCase));
    }

    public string GetTypeString()
    {
      if (IsNumeric && Precision > 0)
        return Name + "(" + Precision + ", " + (Scale ?? 0) + ")";
      if (Is(LengthTypes) && Length != 0)
        return Name + "(" + (Length < 0 ? "max" : Length.ToString(CultureInfo.InvariantCulture)) + ")";
      if (Is(ScaleTypes) && Scale != null)
        return Name + "(" + Scale + ")";
      return Name;
    }

    public override string ToString()
    {
      return GetTypeString();
    }

    /// <summary>Reads a type string: "int", "nvarchar(max)", "decimal(10, 2)", "datetime2(3)".</summary>
    public static explicit operator SqlColumnType(string typeString)
    {
      var type = new SqlColumnType();
      string text = (typeString ?? string.Empty).Trim();
      int open = text.IndexOf('(');
      if (open < 0 || !text.EndsWith(")", StringComparison.Ordinal))
      {
        type.Name = text;
        return type;
      }
      type.Name = text.Substring(0, open).Trim();
      string[] args = text.Substring(open + 1, text.Length - open - 2).Split(',');
      string first = args[0].Trim();
      if (type.IsNumeric)
      {
        type.Precision = int.Parse(first, CultureInfo.InvariantCulture);
        type.Scale = args.Length > 1 ? int.Parse(args[1].Trim(), CultureInfo.InvariantCulture) : 0;
      }
      else if (type.Is(ScaleTypes))
        type.Scale = int.Parse(first, CultureInfo.InvariantCulture);
      else
        type.Length = string.Equals(first, "max", StringComparison.OrdinalIgnoreCase) ? -1 : int.Parse(first, CultureInfo.InvariantCulture);
      return type;
    }

    /// <summary>The server's name of the provider's type code ("nvarchar", "sql_variant").</summary>
    public static string GetTypeName(Devart.Data.SqlServer.SqlType type)
    {
      return type == Devart.Data.SqlServer.SqlType.Variant ? "sql_variant" : type.ToString().ToLowerInvariant();
    }

    public static explicit operator string(SqlColumnType type)
    {
      return type == null ? null : type.Name;
    }
  }
}
