using System;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The type maps (built with 097), written from their callers: the server's name of a type for a
  /// scalar object attribute (ObjectAttribute.GetTypeName), the CLR type of a column or attribute for
  /// the data table's and descriptors' properties, and the type of a loader column made from a CLR
  /// type. The plain CLR types follow OracleParameter's DbType mapping both ways; the
  /// provider-specific ones are the server's value classes.
  /// </summary>
  internal static partial class OracleIdentifierUtils
  {
    private static readonly string[] typeNames =
    {
      "VARCHAR2", "NVARCHAR2", "CHAR", "NCHAR", "NUMBER", "INTEGER", "BINARY_FLOAT", "BINARY_DOUBLE", "DATE",
      "TIMESTAMP", "TIMESTAMP WITH TIME ZONE", "TIMESTAMP WITH LOCAL TIME ZONE", "INTERVAL DAY TO SECOND",
      "INTERVAL YEAR TO MONTH", "LONG", "LONG RAW", "RAW", "ROWID", "BLOB", "CLOB", "NCLOB", "BFILE", "BOOLEAN",
      "XMLTYPE", "OBJECT", "VARRAY", "TABLE", "REF", "ANYDATA"
    };

    public static string GetTypeName(OracleDbType type)
    {
      return typeNames[(int)type];
    }

    /// <summary>An attribute's type: with providerSpecific the server's value classes, else plain CLR types.</summary>
    public static Type GetClrType(OracleDbType type, bool providerSpecific)
    {
      switch (type)
      {
        case OracleDbType.Object: case OracleDbType.Array: case OracleDbType.Table: return GetObjectClrType(type);
        case OracleDbType.Blob: case OracleDbType.Clob: case OracleDbType.NClob: case OracleDbType.BFile:
          if (providerSpecific) return typeof(OracleLobValue);
          break;
        case OracleDbType.Ref: return typeof(RefAttributeValue);
        case OracleDbType.Xml: return providerSpecific ? typeof(XmlAttributeValue) : typeof(string);
        case OracleDbType.AnyData: return providerSpecific ? typeof(AnyDataAttributeValue) : typeof(object);
        case OracleDbType.Number: if (providerSpecific) return typeof(OracleNumber); break;
        case OracleDbType.Date: if (providerSpecific) return typeof(OracleDateValue); break;
        case OracleDbType.TimeStamp: case OracleDbType.TimeStampTZ: case OracleDbType.TimeStampLTZ:
          if (providerSpecific) return typeof(OracleTimeStampValue);
          break;
        case OracleDbType.IntervalDS: return providerSpecific ? typeof(DecimalValue) : typeof(TimeSpan);
        case OracleDbType.IntervalYM: return providerSpecific ? typeof(DateTimeValue) : typeof(long);
        case OracleDbType.Raw: if (providerSpecific) return typeof(OracleBinaryValue); break;
      }
      return DbTypeMapper.ToSystemType(new OracleParameter { OracleDbType = type }.DbType);
    }

    /// <summary>A structured attribute's value class: an object, a VARRAY or a nested table.</summary>
    public static Type GetObjectClrType(OracleDbType type)
    {
      switch (type)
      {
        case OracleDbType.Object: return typeof(LoaderStringValue);
        case OracleDbType.Array: return typeof(OracleArray);
        case OracleDbType.Table: return typeof(OracleNestedTable);
        default: return GetClrType(type, false);
      }
    }

    /// <summary>A flattened attribute column's type (the data table's): the plain CLR type.</summary>
    public static Type GetDefaultType(OracleDbType type)
    {
      return GetClrType(type, false);
    }

    public static OracleDbType ToOracleDbType(Type type)
    {
      return new OracleParameter { DbType = DbTypeMapper.GetDbType(type) }.OracleDbType;
    }
  }
}
