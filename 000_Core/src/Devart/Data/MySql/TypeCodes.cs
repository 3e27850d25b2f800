using System;
using System.Collections;

namespace Devart.Data.MySql
{
  /// <summary>
  /// The MySQL type names that a routine's parameter list or RETURNS clause uses, each with the
  /// parameter type (MySqlType, as its number) that it is read as; names are matched without
  /// regard to case.
  /// </summary>
  internal static class TypeCodes
  {
    public static readonly Hashtable Keywords = Create();

    private static Hashtable Create()
    {
      Hashtable table = new Hashtable(StringComparer.OrdinalIgnoreCase);
      Add(table, MySqlType.BigInt, "BIGINT");
      Add(table, MySqlType.Binary, "BINARY");
      Add(table, MySqlType.Bit, "BIT");
      Add(table, MySqlType.Blob, "BLOB", "TINYBLOB", "MEDIUMBLOB", "LONGBLOB");
      Add(table, MySqlType.Char, "CHAR", "CHARACTER", "NCHAR", "NATIONAL CHAR", "NATIONAL CHARACTER");
      Add(table, MySqlType.Date, "DATE");
      Add(table, MySqlType.DateTime, "DATETIME");
      Add(table, MySqlType.Decimal, "DECIMAL", "DEC", "NUMERIC", "FIXED");
      Add(table, MySqlType.Double, "DOUBLE", "REAL", "DOUBLE PRECISION");
      Add(table, MySqlType.Float, "FLOAT");
      Add(table, MySqlType.Int, "INT", "INTEGER", "MEDIUMINT");
      Add(table, MySqlType.SmallInt, "SMALLINT");
      Add(table, MySqlType.Text, "TEXT", "TINYTEXT", "MEDIUMTEXT", "LONGTEXT", "ENUM", "SET", "JSON");
      Add(table, MySqlType.Time, "TIME");
      Add(table, MySqlType.TimeStamp, "TIMESTAMP");
      Add(table, MySqlType.TinyInt, "TINYINT", "BOOL", "BOOLEAN");
      Add(table, MySqlType.VarBinary, "VARBINARY");
      Add(table, MySqlType.VarChar, "VARCHAR", "NVARCHAR", "NATIONAL VARCHAR", "CHARACTER VARYING");
      Add(table, MySqlType.Year, "YEAR");
      Add(table, MySqlType.Geometry, "GEOMETRY", "POINT", "LINESTRING", "POLYGON", "MULTIPOINT", "MULTILINESTRING", "MULTIPOLYGON", "GEOMETRYCOLLECTION");
      return table;
    }

    private static void Add(Hashtable table, MySqlType type, params string[] names)
    {
      foreach (string name in names)
        table[name] = (int)type;
    }
  }
}
