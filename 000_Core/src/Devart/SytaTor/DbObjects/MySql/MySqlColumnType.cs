using System;

namespace Devart.SytaTor.DbObjects.MySql
{
  /// <summary>A MySQL column's type: its name (DATA_TYPE) and the type as a column definition writes it (COLUMN_TYPE, "varchar(40)").</summary>
  public class MySqlColumnType : IDbColumnType
  {
    private readonly string typeString;

    public MySqlColumnType(string name, string typeString)
    {
      Name = name;
      this.typeString = typeString;
    }

    public string Name { get; private set; }

    public bool IsDateTime
    {
      get { return Array.Exists(new[] { "date", "datetime", "timestamp", "time" }, n => string.Equals(n, Name, StringComparison.OrdinalIgnoreCase)); }
    }

    public bool IsDateTimeOffset
    {
      get { return false; }
    }

    public string GetTypeString()
    {
      return typeString;
    }
  }
}
