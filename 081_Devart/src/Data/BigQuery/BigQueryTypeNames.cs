/*
 * Maps BigQuery type names to BigQueryType values and converts between BigQueryType, ADO.NET
 * DbType and CLR types. A static dictionary, filled once in the static constructor, serves both
 * name directions. Name-to-type conversion is a keyed lookup, and type-to-name conversion is a
 * linear search over the same entries. The DbType and CLR conversions are plain switch statements
 * that do not use the dictionary.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;

namespace Devart.Data.BigQuery
{
  internal static class BigQueryTypeNames
  {
    /// <summary>
    /// Keys are upper-case names and each BigQueryType value appears once, so the reverse search in
    /// ToBigQueryName finds at most one name.
    /// </summary>
    private static Dictionary<string, BigQueryType> typeNames;

    static BigQueryTypeNames()
    {
      typeNames = new Dictionary<string, BigQueryType>();
      typeNames.Add("BYTES", BigQueryType.Binary);
      typeNames.Add("BOOLEAN", BigQueryType.Boolean);
      typeNames.Add("DATETIME", BigQueryType.DateTime);
      typeNames.Add("TIMESTAMP", BigQueryType.Timestamp);
      typeNames.Add("DATE", BigQueryType.Date);
      typeNames.Add("TIME", BigQueryType.Time);
      typeNames.Add("FLOAT", BigQueryType.Double);
      typeNames.Add("INTEGER", BigQueryType.Integer);
      typeNames.Add("STRING", BigQueryType.String);
      typeNames.Add("RECORD", BigQueryType.Record);
    }

    internal static BigQueryType ParseType(string name)
    {
      // Lookup ignores case because the input is upper-cased first, so "float" becomes "FLOAT" and
      // yields Double. An unknown name throws KeyNotFoundException, and a null name throws
      // NullReferenceException at ToUpperInvariant.
      return typeNames[name.ToUpperInvariant()];
    }

    internal static string ToBigQueryName(BigQueryType type)
    {
      // Scans the entries in order and returns the first key whose value matches, so Double gives
      // "FLOAT" and Binary gives "BYTES". A value with no entry makes First throw
      // InvalidOperationException.
      return typeNames.First(delegate(KeyValuePair<string, BigQueryType> kvp) { return kvp.Value == type; }).Key;
    }
    #region DbType convert
    internal static DbType ToDbType(BigQueryType type)
    {
      switch (type)
      {
        case BigQueryType.Record:
          return DbType.Object;
        case BigQueryType.String:
          return DbType.String;
        case BigQueryType.Boolean:
          return DbType.Boolean;
        case BigQueryType.Integer:
          return DbType.Int64;
        case BigQueryType.Double:
          return DbType.Double;
        case BigQueryType.DateTime:
        // DateTime and Timestamp both become DbType.DateTime, so a Timestamp passed through
        // ToDbType and then FromDbType comes back as DateTime.
        case BigQueryType.Timestamp:
          return DbType.DateTime;
        case BigQueryType.Date:
          return DbType.Date;
        case BigQueryType.Time:
          return DbType.Time;
        case BigQueryType.Binary:
          return DbType.Binary;
      }
      // Reached by any enum value without a case above.
      throw new NotSupportedException(type.ToString());
    }

    internal static BigQueryType FromDbType(DbType dbType)
    {
      switch (dbType)
      {
        case DbType.Object:
          return BigQueryType.Record;
        case DbType.AnsiString:
        // Guid and Xml have no BigQuery type of their own, so they are carried as String.
        case DbType.Guid:
        case DbType.String:
        case DbType.AnsiStringFixedLength:
        case DbType.StringFixedLength:
        case DbType.Xml:
          return BigQueryType.String;
        case DbType.Boolean:
          return BigQueryType.Boolean;
        case DbType.Byte:
        case DbType.Int16:
        case DbType.Int32:
        case DbType.Int64:
        case DbType.SByte:
        case DbType.UInt16:
        case DbType.UInt32:
        case DbType.UInt64:
          return BigQueryType.Integer;
        // Currency and Decimal are mapped to the floating-point Double type, the same as Single
        // and Double.
        case DbType.Currency:
        case DbType.Decimal:
        case DbType.Double:
        case DbType.Single:
        case DbType.VarNumeric:
          return BigQueryType.Double;
        case DbType.DateTime:
        case DbType.DateTime2:
        // DateTimeOffset becomes DateTime here, while FromClrType maps the DateTimeOffset CLR type
        // to Timestamp.
        case DbType.DateTimeOffset:
          return BigQueryType.DateTime;
        case DbType.Date:
          return BigQueryType.Date;
        case DbType.Time:
          return BigQueryType.Time;
        case DbType.Binary:
          return BigQueryType.Binary;
      }
      throw new NotSupportedException(dbType.ToString());
    }

    internal static BigQueryType FromClrType(Type clrType)
    {
      // GetTypeCode returns Object for byte[], DateTimeOffset and TimeSpan, so those reach the
      // default branch. A null type gives TypeCode.Empty and ends as String. An enum reports its
      // underlying code, so an int-based enum maps to Integer.
      switch (Type.GetTypeCode(clrType))
      {
        case TypeCode.String:
          return BigQueryType.String;
        case TypeCode.SByte:
        case TypeCode.Byte:
        case TypeCode.Int16:
        case TypeCode.UInt16:
        case TypeCode.Int32:
        case TypeCode.UInt32:
        case TypeCode.Int64:
        case TypeCode.UInt64:
          return BigQueryType.Integer;
        case TypeCode.Boolean:
          return BigQueryType.Boolean;
        case TypeCode.Single:
        case TypeCode.Double:
        case TypeCode.Decimal:
          return BigQueryType.Double;
        case TypeCode.DateTime:
          return BigQueryType.DateTime;
        default:
          // char[] is treated as binary, the same as byte[].
          if (clrType == typeof(byte[]) || clrType == typeof(char[]))
            return BigQueryType.Binary;
          if (clrType == typeof(DateTimeOffset))
            return BigQueryType.Timestamp;
          if (clrType == typeof(TimeSpan))
            return BigQueryType.Time;
          // Any other type, including Guid and TypeCode.Char values, falls back to String.
          return BigQueryType.String;
      }
    }
    #endregion

  }
}
