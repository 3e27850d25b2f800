using System;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.OleDb;

namespace Devart.SytaTor
{
  /// <summary>
  /// The base of a provider's map of its column types (SqlTypesMap): the provider names the types of a reader's
  /// schema rows and of the other data access types (CLR, ODBC, OLE DB); the base answers the display format, the
  /// updatability and the fetch kind that hold for every provider.
  /// </summary>
  public abstract class ProviderTypesMap : IProviderTypesMap
  {
    protected ProviderTypesMap()
    {
    }

    protected ProviderTypesMap(IServerInformation serverInformation)
    {
      ServerInformation = serverInformation;
    }

    /// <summary>The server whose types are mapped (null for a map made without one).</summary>
    protected IServerInformation ServerInformation { get; private set; }

    public abstract string GetColumnTypeName(DataRow schemaTableDescription, Type alternativeDataType = null);

    public abstract IDbColumnType TypeToColumnType(DataRow schemaRow);

    public abstract IDbColumnType TypeToColumnType(OleDbType type, int length, int precision, int scale);

    public abstract void SetType(IDbColumnType destination, OdbcType odbcType, int length, int precision, int scale);

    public abstract void SetType(IDbColumnType destination, Type type, int length, int precision, int scale);

    public abstract void SetType(IDbColumnType destination, OleDbType oleDbtype, int length, int precision, int scale);

    /// <summary>The provider's column type for a CLR type (its SQL types: SqlDecimal, SqlString...), or null.</summary>
    protected abstract IDbColumnType GetTypeCodeCore(Type type);

    /// <summary>The provider's column type for a CLR type, or null where the provider has none.</summary>
    public IDbColumnType GetTypeCode(Type type)
    {
      return type == null ? null : GetTypeCodeCore(type);
    }

    /// <summary>The display format of a column of the CLR type (the provider's type for it); null for the plain text.</summary>
    public virtual string MapType(Type type, DataRow schemaTableDescription)
    {
      IDbColumnType columnType = GetTypeCode(type);
      return columnType == null ? null : MapType(columnType);
    }

    /// <summary>The display format of a column type: date and time types show as such; null for the plain text.</summary>
    public virtual string MapType(IDbColumnType type)
    {
      if (type == null)
        return null;
      if (type.IsDateTime || type.IsDateTimeOffset)
        return "FormatDateTime";
      return null;
    }

    /// <summary>Whether a column of the type may be edited; the base allows every type.</summary>
    public virtual bool IsTypeUpdatable(IDbColumnType type)
    {
      return type != null;
    }

    /// <summary>Whether a column of the CLR type may be edited: not where the schema row marks it read only.</summary>
    public virtual bool IsTypeUpdatable(Type type, DataRow schemaTableDescription)
    {
      if (schemaTableDescription != null && schemaTableDescription.Table.Columns.Contains(SchemaTableOptionalColumn.IsReadOnly))
      {
        object readOnly = schemaTableDescription[SchemaTableOptionalColumn.IsReadOnly];
        if (readOnly is bool && (bool)readOnly)
          return false;
      }
      return type != null;
    }

    /// <summary>How the reader fetches the column; the base takes the provider's value.</summary>
    public virtual ReaderReturnType GetFetchType(DataRow schemaTableDescription)
    {
      return ReaderReturnType.Value;
    }
  }
}
