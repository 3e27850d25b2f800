using System;
using System.Collections.Generic;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// The server's type oids and the provider's types (PgSqlType holds the oids of the built-in types): which oids
  /// are known, which are arrays and of what element, the type a column of an oid is read as, its name, and the
  /// format a column is asked for (text for every type: the field readers read each type's text form).
  /// </summary>
  internal static class DataTypeMap
  {
    private const int Name = 19;
    private const int Int2Vector = 22;
    private const int OidVector = 30;

    /// <summary>Array oid to element oid, for the arrays of the built-in types.</summary>
    private static readonly Dictionary<int, int> arrays = new Dictionary<int, int>
    {
      { 1000, 16 }, { 1001, 17 }, { 1002, 18 }, { 1003, Name }, { 1005, 21 }, { 1007, 23 }, { 1009, 25 }, { 1028, 26 },
      { 1016, 20 }, { 1021, 700 }, { 1022, 701 }, { 1014, 1042 }, { 1015, 1043 }, { 1182, 1082 }, { 1183, 1083 },
      { 1115, 1114 }, { 1185, 1184 }, { 1187, 1186 }, { 1270, 1266 }, { 1231, 1700 }, { 2951, 2950 }, { 199, 114 },
      { 3807, 3802 }, { 143, 142 }, { 791, 790 }, { 1041, 869 }, { 651, 650 }, { 1040, 829 }, { 1561, 1560 },
      { 1563, 1562 }, { 2201, 1790 }, { 1017, 600 }, { 1018, 601 }, { 1019, 602 }, { 1020, 603 }, { 1027, 604 },
      { 629, 628 }, { 719, 718 }
    };

    public static bool IsKnownTypeOid(int oid)
    {
      return oid < (int)PgSqlType.Array && Enum.IsDefined(typeof(PgSqlType), oid);
    }

    public static bool IsArrayTypeOid(int oid)
    {
      return arrays.ContainsKey(oid);
    }

    public static bool IsArrayType(int oid)
    {
      return IsArrayTypeOid(oid);
    }

    public static PgSqlType GetArrayElementType(int oid)
    {
      int element;
      return arrays.TryGetValue(oid, out element) ? a(element, true) : PgSqlType.Unknown;
    }

    public static PgSqlType GetElementType(int oid)
    {
      return GetArrayElementType(oid);
    }

    /// <summary>The type a column of the oid is read as; an oid of no built-in type is read as text when asked, else as unknown.</summary>
    public static PgSqlType a(int oid, bool unknownAsText)
    {
      if (oid == Name)
        return PgSqlType.VarChar;
      if (oid == Int2Vector || oid == OidVector)
        return (PgSqlType)oid;
      if (IsKnownTypeOid(oid))
        return (PgSqlType)oid;
      if (IsArrayTypeOid(oid))
        return PgSqlType.Array;
      return unknownAsText ? PgSqlType.Text : PgSqlType.Unknown;
    }

    public static PgSqlType GetDataType(int oid, bool unknownAsText)
    {
      return a(oid, unknownAsText);
    }

    public static PgSqlType d(int oid)
    {
      return a(oid, true);
    }

    public static PgSqlType GetPgSqlType(int oid, PgSqlConnection connection)
    {
      return a(oid, true);
    }

    public static PgSqlType c(int oid, PgSqlConnection connection)
    {
      return GetPgSqlType(oid, connection);
    }

    /// <summary>Whether the oid is a built-in type (so no composite type stands behind it).</summary>
    public static bool c(int oid)
    {
      return IsKnownTypeOid(oid) || oid == Name || oid == Int2Vector || oid == OidVector;
    }

    /// <summary>Whether the oid is a built-in type or an array of one (no composite type stands behind it).</summary>
    public static bool h(int oid)
    {
      return c(oid) || IsArrayTypeOid(oid);
    }

    public static PgSqlType ToPgSqlType(int dataType, PgSqlConnection connection)
    {
      return (PgSqlType)dataType;
    }

    public static PgSqlType GetProviderType(int dataType, bool unknownAsText)
    {
      return Enum.IsDefined(typeof(PgSqlType), dataType) ? (PgSqlType)dataType : (unknownAsText ? PgSqlType.Text : PgSqlType.Unknown);
    }

    public static PgSqlType PgSqlTypeConverter(int value)
    {
      return (PgSqlType)value;
    }

    public static bool IsPredefinedType(int type)
    {
      return Enum.IsDefined(typeof(PgSqlType), type);
    }

    public static PgSqlType FromODBCType(int type)
    {
      return (PgSqlType)type;
    }

    /// <summary>Whether a value of the type is sent in a form of its own (arrays, rows, large objects, cursors, geometric types and ranges) rather than as text.</summary>
    public static bool IsExtendedType(int type)
    {
      switch ((PgSqlType)type)
      {
        case PgSqlType.Array:
        case PgSqlType.Row:
        case PgSqlType.LargeObject:
        case PgSqlType.Cursor:
        case PgSqlType.Point:
        case PgSqlType.LSeg:
        case PgSqlType.Path:
        case PgSqlType.Box:
        case PgSqlType.Polygon:
        case PgSqlType.Line:
        case PgSqlType.Circle:
        case PgSqlType.IntRange:
        case PgSqlType.NumericRange:
        case PgSqlType.TimeStampRange:
        case PgSqlType.TimeStampTZRange:
        case PgSqlType.DateRange:
        case PgSqlType.BigIntRange:
          return true;
      }
      return false;
    }

    /// <summary>The name of a type the enum does not name: an array is its element's name with [].</summary>
    public static string GetTypeName(int oid)
    {
      int element;
      if (arrays.TryGetValue(oid, out element))
        return (Enum.IsDefined(typeof(PgSqlType), element) ? ((PgSqlType)element).ToString().ToUpper() : GetTypeName(element)) + "[]";
      return oid == Name ? "NAME" : oid.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Whether values of a type travel in text form: the character types and the types the provider has no binary
    /// form of (PgSqlUtils.ParamValueToBytes writes, and PgSqlBinaryValueReader reads, the binary form of the others).
    /// </summary>
    public static bool IsTextFormat(int dataType)
    {
      switch ((PgSqlType)dataType)
      {
        case PgSqlType.ByteA: case PgSqlType.Boolean: case PgSqlType.BigInt: case PgSqlType.Int: case (PgSqlType)26:
        case PgSqlType.SmallInt: case PgSqlType.Real: case PgSqlType.Double: case PgSqlType.Money: case PgSqlType.Numeric:
        case PgSqlType.TimeTZ: case PgSqlType.Time: case PgSqlType.Date: case PgSqlType.Interval: case PgSqlType.TimeStamp:
        case PgSqlType.TimeStampTZ: case PgSqlType.Bit: case PgSqlType.VarBit: case PgSqlType.Uuid:
        case PgSqlType.TimeStampTZRange: case PgSqlType.TimeStampRange: case PgSqlType.IntRange: case PgSqlType.BigIntRange:
        case PgSqlType.NumericRange: case PgSqlType.DateRange: case PgSqlType.Point: case PgSqlType.Circle: case PgSqlType.Box:
        case PgSqlType.Line: case PgSqlType.LSeg: case PgSqlType.Path: case PgSqlType.Polygon: case PgSqlType.MacAddr:
        case PgSqlType.MacAddr8: case PgSqlType.Inet: case PgSqlType.CIdr: case PgSqlType.Array: case PgSqlType.Row:
          return false;
        default:
          return true;
      }
    }
  }
}
