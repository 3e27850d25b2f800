/*
 * Translates column type information between SQL Server type names and .NET, ODBC and OLE DB type
 * descriptions. Schema-table rows from a data reader are read through their ProviderType,
 * DataTypeName, size, precision and scale columns into SqlColumnType objects. Those objects then
 * decide format names, whether a column can be updated and how reader values are fetched. In the
 * other direction, CLR, SqlTypes, ODBC and OLE DB types become a SQL Server type name that one
 * private SetType normalizes, switching to max-specifier or legacy large types when a length is
 * out of range. Assemblies that fail to load for user-defined types are remembered in a static set
 * shared by every instance.
 */
namespace Devart.SytaTor.SqlServer
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Data.SqlTypes;
  using System.Data.Common;
  using System.Data.Odbc;
  using System.Data.OleDb;
  using System.Linq;
  using System.Reflection;

  using Devart.Data.SqlServer;
  using Devart.SytaTor.DbObjects;
  using Devart.SytaTor.DbObjects.SqlServer;
  using Devart.Shell;

  /// <summary>
  /// Extensions of provider types map object.
  /// </summary>
  internal class SqlTypesMap : ProviderTypesMap
  {
    /// <summary>
    /// Leaves ServerInformation unset, so the private SetType can never choose a max-specifier type
    /// and falls back to image, text or ntext for oversized lengths.
    /// </summary>
    [Obsolete("Use Container.Resolve")]
    public SqlTypesMap()
    {
    }

    /// <summary>
    /// The server information passed to the base is what the private SetType queries for
    /// SupportsMaxSpecifier when a binary or character length is out of range.
    /// </summary>
    public SqlTypesMap(IServerInformation serverInformation) : base(serverInformation)
    {
    }

    /// <summary>
    /// Gets the name of the column type.
    /// </summary>
    /// <param name="schemaTableDescription">Schema table description.</param>
    /// <param name="alternativeDataType">Used to map user define CLR types.</param>
    /// <returns>The name of the column type.</returns>
    public override string GetColumnTypeName(DataRow schemaTableDescription, Type alternativeDataType = null)
    {
      // Only the ProviderType column is read; it is cast to SqlType and turned into a SQL Server
      // type name.
      return SqlColumnType.GetTypeName((SqlType)schemaTableDescription["ProviderType"]);
    }

    /// <summary>
    /// With no schema row this defers to the base class; otherwise the format name comes from the
    /// column's ProviderType rather than from the CLR type.
    /// </summary>
    public override string MapType(Type type, DataRow schemaTableDescription)
    {
      if (schemaTableDescription == null)
        return base.MapType(type, schemaTableDescription);

      // The cast from string relies on SqlColumnType's explicit conversion, building a column type
      // from the name alone with no length, precision or scale.
      SqlColumnType columnType = (SqlColumnType)SqlColumnType.GetTypeName((SqlType)schemaTableDescription["ProviderType"]);
      return MapType(columnType);
    }

    /// <summary>
    /// Returns a dedicated format name for time, date, money/smallmoney and bit; every other type
    /// name goes to the base mapping. Matching is exact and case-sensitive.
    /// </summary>
    public override string MapType(IDbColumnType type)
    {
      if (type.Name == "time")
      {
        return "FormatTime";
      }
      if (type.Name == "date")
      {
        return "FormatDate";
      }
      if (type.Name == "smallmoney" || type.Name == "money")
      {
        return "FormatCurrency";
      }
      if (type.Name == "bit")
      {
        return "FormatBool";
      }
      return base.MapType(type);
    }

    /// <summary>
    /// timestamp columns are reported as not updatable; all other names are decided by the base
    /// class.
    /// </summary>
    public override bool IsTypeUpdatable(IDbColumnType type)
    {
      if (type.Name == "timestamp")
      {
        return false;
      }

      return base.IsTypeUpdatable(type);
    }

    /// <summary>
    /// A null schema row is passed to the base; otherwise the decision rests on the type name
    /// derived from ProviderType.
    /// </summary>
    public override bool IsTypeUpdatable(Type type, DataRow schemaTableDescription)
    {
      if (schemaTableDescription == null)
        return base.IsTypeUpdatable(type, schemaTableDescription);

      SqlColumnType columnType = (SqlColumnType)SqlColumnType.GetTypeName((SqlType)schemaTableDescription["ProviderType"]);
      return IsTypeUpdatable(columnType);
    }

    /// <summary>
    /// ODBC types with no case in Convert become null, which the private SetType turns into
    /// varchar(255).
    /// </summary>
    public override void SetType(IDbColumnType destination, OdbcType odbcType, int length, int precision, int scale)
    {
      SetType((SqlColumnType)destination, Convert(odbcType), length, scale, precision);
    }

    /// <summary>
    /// Chooses the name from the CLR type first, then overwrites length, precision and scale only
    /// when the given value is positive, so zero or negative arguments keep the defaults SetType
    /// chose. Example: typeof(string) with length 100 gives varchar with length 100 instead of 512.
    /// </summary>
    public override void SetType(IDbColumnType destination, Type type, int length, int precision, int scale)
    {
      SqlColumnType sqlTypeInfo = (SqlColumnType)destination;
      SetType(sqlTypeInfo, type);
      if (length > 0)
        sqlTypeInfo.Length = length;
      if (precision > 0)
        sqlTypeInfo.Precision = precision;
      if (scale > 0)
        sqlTypeInfo.Scale = scale;
    }

    /// <summary>
    /// For Guid the caller's length is replaced by 36, the character length of a GUID's text form.
    /// Whether that length is kept depends on whether uniqueidentifier counts as a string or binary
    /// type.
    /// </summary>
    public override void SetType(IDbColumnType destination, OleDbType oleDbtype, int length, int precision, int scale)
    {
      int guidSize = oleDbtype == OleDbType.Guid ? 36 : length;
      SetType((SqlColumnType)destination, Convert(oleDbtype), guidSize, scale, precision);
    }

    /// <summary>
    /// Returns true only when the name changed. A type that matches no branch leaves the column
    /// untouched and returns false.
    /// </summary>
    public bool SetType(SqlColumnType columnType, Type type)
    {
      string oldTypeName = columnType.Name;

      // All listed integer types up to 32 bits, including uint, map to int with precision 11.
      if (type == typeof(short) || type == typeof(ushort) || type == typeof(byte) || type == typeof(int) || type == typeof(uint))
      {
        columnType.Name = "int";
        columnType.Length = 0;
        columnType.Scale = 0;
        columnType.Precision = 11;
      }
      else
      if (type == typeof(long) || type == typeof(ulong))
      {
        columnType.Name = "bigint";
        columnType.Length = 0;
        columnType.Scale = 0;
        columnType.Precision = 20;
      }
      else
      if (type == typeof(double) || type == typeof(float) || type == typeof(decimal))
      {
        // decimal is mapped to float here, with scale 3 and precision 10, the same as double and
        // float.
        columnType.Name = "float";
        columnType.Length = 0;
        columnType.Scale = 3;
        columnType.Precision = 10;
      }
      else
      if (type == typeof(string[]))
      {
        columnType.Name = "text";
        columnType.Length = 0;
        columnType.Scale = 0;
        columnType.Precision = 0;
      }
      else
      if (type == typeof(string))
      {
        columnType.Name = "varchar";
        columnType.Length = 512;
        columnType.Scale = 0;
        columnType.Precision = 0;
      }
      else if (type == typeof(DateTime))
      {
        columnType.Scale = 0;
        columnType.Precision = 0;
        columnType.Length = 0;
        columnType.Name = "datetime";
      }
      else if (type == typeof(DateTimeOffset))
      {
        columnType.Scale = 0;
        columnType.Precision = 0;
        columnType.Length = 0;
        columnType.Name = "datetimeoffset";
      }
      else if (type == typeof(TimeSpan))
      {
        columnType.Scale = 0;
        columnType.Precision = 0;
        columnType.Length = 0;
        columnType.Name = "time";
      }
      else
      if (type == typeof(Byte[]))
      {
        columnType.Name = "image";
        columnType.Length = 0;
        columnType.Scale = 0;
        columnType.Precision = 0;
      }
      else
      if (type == typeof(Boolean))
      {
        columnType.Scale = 0;
        columnType.Precision = 0;
        columnType.Length = 0;
        columnType.Name = "bit";
      }
      return oldTypeName != columnType.Name;
    }

    /// <summary>
    /// Builds a column type from a schema-table row. The name comes from ProviderType, and the size
    /// values come from the standard schema columns.
    /// </summary>
    public override IDbColumnType TypeToColumnType(DataRow row)
    {
      SqlColumnType result = new SqlColumnType();

      result.Name = GetColumnTypeName(row);

      // For a UDT the last dot-separated part of DataTypeName is used, e.g. "db.dbo.Point" becomes
      // "Point". A variant takes DataTypeName whole.
      if (result.Name.CompareTo("udt") == 0)
        result.Name = ((string)row["DataTypeName"]).Split('.').Last();
      else if (result.Name.CompareTo("variant") == 0)
        result.Name = (string)row["DataTypeName"];

      // The as-casts yield null when a cell is DBNull or of another boxed type, and null is then
      // treated as 0.
      short? numPrecision = row[SchemaTableColumn.NumericPrecision] as short?;
      int? columnSize = row[SchemaTableColumn.ColumnSize] as int?;
      short? numScale = row[SchemaTableColumn.NumericScale] as short?;

      // A value of -127 is treated the same as a missing one and gives 0.
      result.Precision = (numPrecision != null && numPrecision != -127) ? numPrecision.Value : 0;
      result.Length = columnSize == null ? 0 : columnSize.Value;
      result.Scale = (numScale != null && numScale != -127) ? numScale.Value : 0;

      return result;
    }

    /// <summary>
    /// Builds a fresh column type through the OLE DB overload, so the Guid length rule and the
    /// private normalization apply.
    /// </summary>
    public override IDbColumnType TypeToColumnType(OleDbType type, int length, int precision, int scale)
    {
      SqlColumnType columnType = new SqlColumnType();

      SetType(columnType, type, length, precision, scale);

      return columnType;
    }

    /// <summary>
    /// decimal is fetched as a SqlType and sql_variant is not cached. For a UDT, the outcome
    /// depends on whether its assembly can be loaded.
    /// </summary>
    public override ReaderReturnType GetFetchType(DataRow schemaTableDescription)
    {
      string typeName = (string)schemaTableDescription["DataTypeName"];

      if (String.Compare(typeName, "decimal", StringComparison.InvariantCultureIgnoreCase) == 0)
      {
        return ReaderReturnType.SqlType;
      }
      if (String.Compare(typeName, "sql_variant", StringComparison.InvariantCultureIgnoreCase) == 0)
      {
        return ReaderReturnType.NotCached;
      }
      if (!String.IsNullOrEmpty(schemaTableDescription["UdtAssemblyQualifiedName"] as string))
      {
        string assemblyName = null;
        try
        {
          assemblyName = (string)schemaTableDescription["UdtAssemblyQualifiedName"];
          // The second comma-separated part of an assembly-qualified name is the assembly name,
          // e.g. "Ns.Point, PointLib, Culture=neutral" gives "PointLib". A name without a comma
          // throws and ends in the catch.
          assemblyName = assemblyName.Split(',')[1].Trim();
          // Only failures are cached. A successful load is attempted again for every later column.
          if (failedAssemblies.Contains(assemblyName))
            return ReaderReturnType.String;

          Assembly.Load(assemblyName);
          return ReaderReturnType.SqlType;
        }
        catch
        {
          failedAssemblies.Add(assemblyName);
          return ReaderReturnType.String;
        }
      }

      return base.GetFetchType(schemaTableDescription);
    }

    /// <summary>
    /// SqlTypes structures get a name only; length, precision and scale keep the SqlColumnType
    /// defaults except for decimal and byte. Any other type falls through to the CLR mapping.
    /// </summary>
    protected override IDbColumnType GetTypeCodeCore(Type type)
    {
      SqlColumnType sqlTypeInfo = new SqlColumnType();

      if (type == typeof(SqlDecimal))
      {
        sqlTypeInfo.Name = "decimal";
        sqlTypeInfo.Length = 0;
        sqlTypeInfo.Scale = 0;
        sqlTypeInfo.Precision = 10;
      }
      else if (type == typeof(SqlDateTime))
      {
        sqlTypeInfo.Name = "datetime";
      }
      else if (type == typeof(SqlString))
      {
        sqlTypeInfo.Name = "varchar";
      }
      else if (type == typeof(SqlXml))
      {
        sqlTypeInfo.Name = "xml";
      }
      else if (type == typeof(SqlGuid))
      {
        sqlTypeInfo.Name = "uniqueidentifier";
      }
      else if (type == typeof(SqlChars))
      {
        sqlTypeInfo.Name = "char";
      }
      else if (type == typeof(SqlMoney))
      {
        sqlTypeInfo.Name = "money";
      }
      else if (type == typeof(SqlByte))
      {
        sqlTypeInfo.Name = "tinyint";
      }
      else if (type == typeof(SqlBoolean))
      {
        sqlTypeInfo.Name = "bit";
      }
      else if (type == typeof(SqlBytes))
      {
        sqlTypeInfo.Name = "varbinary";
      }
      else if (type == typeof(SqlDouble))
      {
        sqlTypeInfo.Name = "float";
      }
      else if (type == typeof(SqlSingle))
      {
        sqlTypeInfo.Name = "real";
      }
      else if (type == typeof(SqlBinary))
      {
        sqlTypeInfo.Name = "binary";
      }
      else if (type == typeof(SqlInt16))
      {
        sqlTypeInfo.Name = "smallint";
      }
      else if (type == typeof(SqlInt32))
      {
        sqlTypeInfo.Name = "int";
      }
      else if (type == typeof(SqlInt64))
      {
        sqlTypeInfo.Name = "bigint";
      }
      else if (type == typeof(byte))
      {
        sqlTypeInfo.Name = "tinyint";
        sqlTypeInfo.Length = 0;
        sqlTypeInfo.Scale = 0;
        sqlTypeInfo.Precision = 4;
      }
      else
      {
        SetType(sqlTypeInfo, type);
      }

      return sqlTypeInfo;
    }

    /// <summary>
    /// Normalizes a type name and its size values into the column. The order matters: binary
    /// lengths, oversized scales and null names are resolved first, then character lengths, and
    /// only then is the name parsed and size applied.
    /// </summary>
    private void SetType(SqlColumnType columnType, string sqlTypeName, int length, int scale, int precision)
    {
      if (sqlTypeName == "binary" || sqlTypeName == "varbinary")
      {
        // Lengths outside 1..8000 do not fit binary/varbinary, e.g. 0 or 10000 becomes
        // varbinary(max) when the server supports it, otherwise image.
        if (length < 1 || length > 8000)
        {
          if (ServerInformation != null && ServerInformation.IsPropertySupported("SupportsMaxSpecifier"))
            sqlTypeName = "varbinary(max)";
          else
            sqlTypeName = "image";
        }
      }

      // A scale of 30 or more on decimal, float or real is reset to 0, e.g. decimal with scale 38
      // ends with no scale unless precision is positive.
      if (scale >= 30)
      {
        if (sqlTypeName == "decimal" ||
            sqlTypeName == "float" ||
            sqlTypeName == "real")
          scale = 0;
      } 
      
      // A null name, from an unmapped ODBC or OLE DB value, becomes varchar(255) with no precision
      // or scale.
      if (sqlTypeName == null)
      {
        sqlTypeName = "varchar";
        length = 255;
        scale = 0;
        precision = 0;
      }
      else if (sqlTypeName == "varchar" || sqlTypeName == "char")
      {
        if (length < 1 || length > 8000)
        {
          if (ServerInformation != null && ServerInformation.IsPropertySupported("SupportsMaxSpecifier"))
            sqlTypeName = "varchar(max)";
          else
            sqlTypeName = "text";
        }
      }
      else if (sqlTypeName == "nvarchar" || sqlTypeName == "nchar")
      {
        // National character types allow up to 4000, half the 8000 limit of varchar/char.
        if (length < 1 || length > 4000)
        {
          if (ServerInformation != null && ServerInformation.IsPropertySupported("SupportsMaxSpecifier"))
            sqlTypeName = "nvarchar(max)";
          else
            sqlTypeName = "ntext";
        }
      }

      // Clears size values first, so whatever the column held before does not leak into the new
      // type.
      columnType.Length = 0;
      columnType.Precision = null;
      columnType.Scale = null;

      // Parsing through the explicit conversion lets the stored name differ from the string built
      // above.
      SqlColumnType result = (SqlColumnType)sqlTypeName;

      columnType.Name = result.Name;

      // money keeps no precision or scale and stops here.
      if ((string)result == "money")
        return;

      if (columnType.IsNumeric)
      {
        // Precision and scale are set together, and only if either is positive; otherwise both
        // stay null.
        if (precision > 0 || scale > 0)
        {
          columnType.Precision = precision;
          columnType.Scale = scale;
        }
      }
      else if (columnType.IsString || columnType.IsBinary)
      {
        // Length is kept only for string or binary types and only if positive; other types keep
        // length 0.
        if (length > 0)
          columnType.Length = length;
      }
    }

    /// <summary>
    /// Maps ODBC types to SQL Server names; NText maps to text and SmallDateTime to datetime.
    /// Values without a case return null.
    /// </summary>
    private string Convert(OdbcType odbcType)
    {
      switch (odbcType)
      {
        case OdbcType.BigInt:
          return "bigint";
        case OdbcType.Binary:
          return "binary";
        case OdbcType.Bit:
          return "bit";
        case OdbcType.Char:
          return "char";
        case OdbcType.Date:
          return "date";
        case OdbcType.DateTime:
          return "datetime";
        case OdbcType.Decimal:
          return "decimal";
        case OdbcType.Double:
          return "float";
        case OdbcType.Image:
          return "image";
        case OdbcType.Int:
          return "int";
        case OdbcType.NChar:
          return "nchar";
        case OdbcType.NText:
          return "text";
        case OdbcType.NVarChar:
          return "nvarchar";
        case OdbcType.Numeric:
          return "numeric";
        case OdbcType.Real:
          return "real";
        case OdbcType.SmallDateTime:
          return "datetime";
        case OdbcType.SmallInt:
          return "smallint";
        case OdbcType.Text:
          return "text";
        case OdbcType.Time:
          return "time";
        case OdbcType.Timestamp:
          return "timestamp";
        case OdbcType.TinyInt:
          return "tinyint";
        case OdbcType.UniqueIdentifier:
          return "uniqueidentifier";
        case OdbcType.VarBinary:
          return "varbinary";
        case OdbcType.VarChar:
          return "varchar";
      }

      return null;
    }

    /// <summary>
    /// Maps OLE DB types to SQL Server names; unsigned types use the signed name of the same width,
    /// and Empty or any unlisted value returns null.
    /// </summary>
    private string Convert(OleDbType oleDbtype)
    {
      switch (oleDbtype)
      {
        case OleDbType.BSTR:
          return "nvarchar";
        case OleDbType.BigInt:
          return "bigint";
        case OleDbType.Binary:
          return "binary";
        case OleDbType.Boolean:
          return "bit";
        case OleDbType.Char:
          return "char";
        case OleDbType.Currency:
          return "money";
        case OleDbType.DBDate:
          return "date";
        case OleDbType.DBTime:
          return "time";
        case OleDbType.DBTimeStamp:
          return "datetime";
        case OleDbType.Date:
          return "datetime2";
        case OleDbType.Decimal:
          return "decimal";
        case OleDbType.Double:
          return "float";
        case OleDbType.Empty:
          return null;
        case OleDbType.Error:
          return "text";
        case OleDbType.Filetime:
          return "datetime";
        case OleDbType.Guid:
          return "uniqueidentifier";
        case OleDbType.IDispatch:
          return "image";
        case OleDbType.IUnknown:
          return "image";
        case OleDbType.Integer:
          return "int";
        case OleDbType.LongVarBinary:
          return "image";
        case OleDbType.LongVarChar:
          return "text";
        case OleDbType.LongVarWChar:
          return "text";
        case OleDbType.Numeric:
          return "numeric";
        case OleDbType.PropVariant:
          return "varbinary";
        case OleDbType.Single:
          return "real";
        case OleDbType.SmallInt:
          return "smallint";
        case OleDbType.TinyInt:
          return "tinyint";
        case OleDbType.UnsignedBigInt:
          return "bigint";
        case OleDbType.UnsignedInt:
          return "int";
        case OleDbType.UnsignedSmallInt:
          return "smallint";
        case OleDbType.UnsignedTinyInt:
          return "tinyint";
        case OleDbType.VarBinary:
          return "varbinary";
        case OleDbType.VarChar:
          return "varchar";
        case OleDbType.VarNumeric:
          return "decimal";
        case OleDbType.VarWChar:
          return "nvarchar";
        case OleDbType.Variant:
          return "binary";
        case OleDbType.WChar:
          return "nchar";
      }

      return null;
    }

    #region Fields

    /// <summary>
    /// Static, so it is shared by all instances for the process lifetime; names are only ever
    /// added, never removed.
    /// </summary>
    private static HashSet<string> failedAssemblies = new HashSet<string>();

    #endregion
  }
}
