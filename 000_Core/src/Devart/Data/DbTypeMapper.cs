using System;
using System.Collections.Generic;
using System.Data;

namespace Devart.Data
{
  /// <summary>
  /// Maps between DbType, the CLR types that carry its values and its name, for the record
  /// readers (RecordReaderBase.GetDataTypeName/GetFieldType), the parameters
  /// (DbParameterBase.DbType infers it from the value) and the information schema rows
  /// (InformationSchemaQuery's DATA_TYPE).
  /// </summary>
  internal static class DbTypeMapper
  {
    private static readonly Dictionary<Type, DbType> dbTypes = new Dictionary<Type, DbType>
    {
      { typeof(string), DbType.String },
      { typeof(char), DbType.StringFixedLength },
      { typeof(char[]), DbType.String },
      { typeof(bool), DbType.Boolean },
      { typeof(byte), DbType.Byte },
      { typeof(sbyte), DbType.SByte },
      { typeof(short), DbType.Int16 },
      { typeof(ushort), DbType.UInt16 },
      { typeof(int), DbType.Int32 },
      { typeof(uint), DbType.UInt32 },
      { typeof(long), DbType.Int64 },
      { typeof(ulong), DbType.UInt64 },
      { typeof(float), DbType.Single },
      { typeof(double), DbType.Double },
      { typeof(decimal), DbType.Decimal },
      { typeof(DateTime), DbType.DateTime },
      { typeof(DateTimeOffset), DbType.DateTimeOffset },
      { typeof(TimeSpan), DbType.Time },
      { typeof(Guid), DbType.Guid },
      { typeof(byte[]), DbType.Binary },
      { typeof(object), DbType.Object }
    };

    /// <summary>
    /// The DbType of a CLR type (a nullable type maps as its underlying type, an enum as its
    /// underlying integer); Object when the type has no closer match.
    /// </summary>
    public static DbType GetDbType(Type type)
    {
      if (type == null)
        return DbType.Object;
      type = Nullable.GetUnderlyingType(type) ?? type;
      if (type.IsEnum)
        type = Enum.GetUnderlyingType(type);
      DbType result;
      return dbTypes.TryGetValue(type, out result) ? result : DbType.Object;
    }

    /// <summary>
    /// The CLR type that carries values of a DbType.
    /// </summary>
    public static Type ToSystemType(DbType dbType)
    {
      switch (dbType)
      {
        case DbType.AnsiString:
        case DbType.AnsiStringFixedLength:
        case DbType.String:
        case DbType.StringFixedLength:
        case DbType.Xml:
          return typeof(string);
        case DbType.Binary:
          return typeof(byte[]);
        case DbType.Boolean:
          return typeof(bool);
        case DbType.Byte:
          return typeof(byte);
        case DbType.SByte:
          return typeof(sbyte);
        case DbType.Int16:
          return typeof(short);
        case DbType.UInt16:
          return typeof(ushort);
        case DbType.Int32:
          return typeof(int);
        case DbType.UInt32:
          return typeof(uint);
        case DbType.Int64:
          return typeof(long);
        case DbType.UInt64:
          return typeof(ulong);
        case DbType.Single:
          return typeof(float);
        case DbType.Double:
          return typeof(double);
        case DbType.Currency:
        case DbType.Decimal:
        case DbType.VarNumeric:
          return typeof(decimal);
        case DbType.Date:
        case DbType.DateTime:
        case DbType.DateTime2:
          return typeof(DateTime);
        case DbType.DateTimeOffset:
          return typeof(DateTimeOffset);
        case DbType.Time:
          return typeof(TimeSpan);
        case DbType.Guid:
          return typeof(Guid);
        default:
          return typeof(object);
      }
    }

    /// <summary>
    /// The name of a DbType as a reader reports it (GetDataTypeName).
    /// </summary>
    public static string ToString(DbType dbType)
    {
      return dbType.ToString();
    }

    /// <summary>
    /// The name of a DbType as the information schema lists it (DATA_TYPE): the same name
    /// ToString gives.
    /// </summary>
    public static string c(DbType dbType)
    {
      return ToString(dbType);
    }
  }
}
