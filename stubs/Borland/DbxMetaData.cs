// Stand-in for the dbExpress framework's metadata layer (Borland.Data): data types and their descriptions, values,
// rows and table cursors, the provider context a host hands in, and the base metadata reader, writer and command factory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Borland.Data
{
  /// <summary>The dbExpress data type codes.</summary>
  public static class TDBXDataTypes
  {
    public const int AnsiStringType = 1;
    public const int DateType = 2;
    public const int BlobType = 3;
    public const int BooleanType = 4;
    public const int Int16Type = 5;
    public const int Int32Type = 6;
    public const int DoubleType = 7;
    public const int BcdType = 8;
    public const int TimeType = 10;
    public const int Int64Type = 18;
    public const int TimeStampType = 24;
    public const int WideStringType = 26;
    public const int SingleType = 27;
  }

  /// <summary>A data type of a database: its name, dbExpress type, how it is written in DDL, and its flags.</summary>
  public class TDBXDataTypeDescription
  {
    public const int FixedLengthFlag = 4;
    public const int LongFlag = 32;
    public const int UnsignedFlag = 1024;

    public TDBXDataTypeDescription(string typeName, int dbxDataType, long columnSize, string createFormat, string createParameters,
      int maxScale, int minScale, string literalPrefix, string literalSuffix, string maxVersion, string minVersion, int flags)
    {
      TypeName = typeName;
      DbxDataType = dbxDataType;
      ColumnSize = columnSize;
      CreateFormat = createFormat;
      CreateParameters = createParameters;
      MaxScale = maxScale;
      MinScale = minScale;
      LiteralPrefix = literalPrefix;
      LiteralSuffix = literalSuffix;
      MaxVersion = maxVersion;
      MinVersion = minVersion;
      Flags = flags;
    }

    public TDBXDataTypeDescription(TDBXDataTypeDescription source)
      : this(source.TypeName, source.DbxDataType, source.ColumnSize, source.CreateFormat, source.CreateParameters, source.MaxScale,
        source.MinScale, source.LiteralPrefix, source.LiteralSuffix, source.MaxVersion, source.MinVersion, source.Flags) { }

    public string TypeName { get; }
    public int DbxDataType { get; }
    public long ColumnSize { get; }
    public string CreateFormat { get; }
    public string CreateParameters { get; }
    public int MaxScale { get; }
    public int MinScale { get; }
    public string LiteralPrefix { get; }
    public string LiteralSuffix { get; }
    public string MaxVersion { get; }
    public string MinVersion { get; }
    public int Flags { get; }
    public bool FixedLength => (Flags & FixedLengthFlag) != 0;
    public bool Long => (Flags & LongFlag) != 0;
    public bool Unsigned => (Flags & UnsignedFlag) != 0;
  }

  /// <summary>A column of a row or table: its name, dbExpress type and size.</summary>
  public class TDBXValueType
  {
    public TDBXValueType(string name, int dataType, long size = 0)
    {
      Name = name;
      DataType = dataType;
      Size = size;
    }

    public string Name { get; }
    public int DataType { get; }
    public long Size { get; }
  }

  public class TDBXValue
  {
    protected object FValue;

    public bool IsNull() => FValue == null;

    public int GetInt32(int defaultValue) => FValue == null ? defaultValue : Convert.ToInt32(FValue, CultureInfo.InvariantCulture);

    public bool GetBoolean() => FValue != null && Convert.ToBoolean(FValue, CultureInfo.InvariantCulture);

    public string AsString => FValue == null ? null : Convert.ToString(FValue, CultureInfo.InvariantCulture);
  }

  public class TDBXWritableValue : TDBXValue
  {
    public void SetNull() => FValue = null;

    public new string AsString { get => base.AsString; set => FValue = value; }

    public short AsInt16 { get => Convert.ToInt16(FValue, CultureInfo.InvariantCulture); set => FValue = value; }

    public int AsInt32 { get => Convert.ToInt32(FValue, CultureInfo.InvariantCulture); set => FValue = value; }

    public bool AsBoolean { get => GetBoolean(); set => FValue = value; }
  }

  public class TDBXWritableValueList
  {
    protected TDBXValueType[] FColumns;
    private TDBXWritableValue[] FValues = new TDBXWritableValue[0];

    public TDBXValueType[] Columns
    {
      get => FColumns;
      set
      {
        FColumns = value;
        FValues = new TDBXWritableValue[value?.Length ?? 0];
        for (int i = 0; i < FValues.Length; i++)
          FValues[i] = new TDBXWritableValue();
      }
    }

    public TDBXWritableValue get_Value(int ordinal) => GetWritableValue(ordinal);

    protected internal virtual TDBXWritableValue GetWritableValue(int ordinal) => FValues[ordinal];
  }

  public class TDBXTableRow : TDBXWritableValueList
  {
  }

  /// <summary>A row that holds one value a column.</summary>
  public class TDBXSingleValueRow : TDBXTableRow
  {
  }

  /// <summary>A cursor over rows: Next moves to the next row and tells whether there is one.</summary>
  public abstract class TDBXTable : TDBXTableRow, IDisposable
  {
    protected bool Disposed_;

    public abstract bool Next();

    public virtual void Destroy() => Disposed_ = true;

    public void Dispose() => Destroy();
  }

  public class TDBXEmptyTableCursor : TDBXTable
  {
    public TDBXEmptyTableCursor(string collectionName, TDBXValueType[] columns)
    {
      CollectionName = collectionName;
      Columns = columns;
    }

    public string CollectionName { get; }

    public override bool Next() => false;
  }

  /// <summary>A metadata collection read through a cursor of the server's rows: its values are the cursor's.</summary>
  public class TDBXCustomMetaDataTable : TDBXTable
  {
    protected TDBXTable FCursor;

    public TDBXCustomMetaDataTable(TDBXProviderContext context, string collectionName, TDBXValueType[] columns, TDBXTable cursor)
    {
      Context = context;
      CollectionName = collectionName;
      FCursor = cursor;
      FColumns = columns;
    }

    public TDBXProviderContext Context { get; }
    public string CollectionName { get; }

    public override bool Next() => FCursor.Next();

    protected internal override TDBXWritableValue GetWritableValue(int ordinal) => FCursor.get_Value(ordinal);

    protected internal virtual int FindStringSize(int ordinal, TDBXValueType[] sourceColumns) =>
      sourceColumns != null && ordinal < sourceColumns.Length ? (int)sourceColumns[ordinal].Size : 0;

    /// <summary>The collection's columns, string columns sized as the source's.</summary>
    protected TDBXValueType[] CopyColumns()
    {
      var copy = new TDBXValueType[FColumns.Length];
      for (int i = 0; i < copy.Length; i++)
      {
        TDBXValueType column = FColumns[i];
        bool text = column.DataType == TDBXDataTypes.AnsiStringType || column.DataType == TDBXDataTypes.WideStringType;
        copy[i] = new TDBXValueType(column.Name, column.DataType, text ? FindStringSize(i, FCursor?.Columns) : column.Size);
      }
      return copy;
    }

    public override void Destroy()
    {
      FCursor?.Destroy();
      base.Destroy();
    }
  }

  /// <summary>What a metadata reader needs of the connection it reads: queries with named parameters and vendor properties. The host hands it in.</summary>
  public abstract class TDBXProviderContext
  {
    public abstract TDBXTable ExecuteQuery(string sql, string[] parameterNames, string[] parameterValues);

    public abstract string GetVendorProperty(string name);
  }

  /// <summary>The columns of each metadata collection, in the order the readers fill them.</summary>
  public static class TDBXMetaDataCollectionColumns
  {
    private static TDBXValueType[] Make(params string[] columns)
    {
      var result = new TDBXValueType[columns.Length];
      for (int i = 0; i < columns.Length; i++)
      {
        string[] nameType = columns[i].Split(':');
        int type = nameType.Length == 1 ? TDBXDataTypes.WideStringType
          : nameType[1] == "i" ? TDBXDataTypes.Int32Type : TDBXDataTypes.BooleanType;
        result[i] = new TDBXValueType(nameType[0], type, type == TDBXDataTypes.WideStringType ? 128 : 0);
      }
      return result;
    }

    public static TDBXValueType[] CreateCatalogsColumns() => Make("CatalogName");
    public static TDBXValueType[] CreateSchemasColumns() => Make("CatalogName", "SchemaName");
    public static TDBXValueType[] CreateColumnsColumns() => Make("CatalogName", "SchemaName", "TableName", "ColumnName", "TypeName",
      "Precision:i", "Scale:i", "Ordinal:i", "DefaultValue", "IsNullable:b", "IsAutoIncrement:b", "MaxInline:i", "DbxDataType:i",
      "IsFixedLength:b", "IsUnicode:b", "IsLong:b", "IsUnsigned:b");
    public static TDBXValueType[] CreateProcedureParametersColumns() => Make("CatalogName", "SchemaName", "ProcedureName",
      "ParameterName", "ParameterMode", "TypeName", "Precision:i", "Scale:i", "Ordinal:i", "IsNullable:b", "DbxDataType:i",
      "IsFixedLength:b", "IsUnicode:b", "IsLong:b", "IsUnsigned:b");
    public static TDBXValueType[] CreateColumnConstraintsColumns() => Make("CatalogName", "SchemaName", "TableName", "ConstraintName", "ColumnName");
    public static TDBXValueType[] CreateSynonymsColumns() => Make("CatalogName", "SchemaName", "SynonymName", "TableCatalogName", "TableSchemaName", "TableName");
    public static TDBXValueType[] CreatePackagesColumns() => Make("CatalogName", "SchemaName", "PackageName");
    public static TDBXValueType[] CreatePackageProceduresColumns() => Make("CatalogName", "SchemaName", "PackageName", "ProcedureName", "ProcedureType");
    public static TDBXValueType[] CreatePackageProcedureParametersColumns() => Make("CatalogName", "SchemaName", "PackageName", "ProcedureName",
      "ParameterName", "ParameterMode", "TypeName", "Precision:i", "Scale:i", "Ordinal:i", "IsNullable:b");
    public static TDBXValueType[] CreatePackageSourcesColumns() => Make("CatalogName", "SchemaName", "PackageName", "Definition");
  }

  public class TDBXMetaDataReader : IDisposable
  {
    protected bool Disposed_;
    private TDBXProviderContext FContext;

    /// <summary>The connection the reader reads; the host sets it before the first fetch.</summary>
    public TDBXProviderContext Context { get => FContext; set => SetContext(value); }

    protected internal virtual void SetContext(TDBXProviderContext Context) => FContext = Context;

    public virtual void Destroy() => Disposed_ = true;

    public void Dispose() => Destroy();
  }

  /// <summary>
  /// A metadata reader that runs its database's SQL for each collection. A database's reader gives the SQL, the
  /// data types and the collections that need more than a query; the base has none of them.
  /// </summary>
  public class TDBXBaseMetaDataReader : TDBXMetaDataReader
  {
    private NotSupportedException Unsupported(string what) => new NotSupportedException(GetType().Name + " gives no " + what);

    public string SqlForColumns => GetSqlForColumns();
    public string SqlForProcedureParameters => GetSqlForProcedureParameters();
    public TDBXDataTypeDescription[] DataTypes => GetDataTypeDescriptions();
    public string ProductName => GetProductName();
    public string[] ReservedWords => GetReservedWords();

    public virtual TDBXTable FetchColumns(string Catalog, string Schema, string Table) =>
      Context.ExecuteQuery(SqlForColumns, new[] { "CATALOG_NAME", "SCHEMA_NAME", "TABLE_NAME" }, new[] { Catalog, Schema, Table });
    public virtual TDBXTable FetchProcedureParameters(string Catalog, string Schema, string Procedure, string Parameter) =>
      Context.ExecuteQuery(SqlForProcedureParameters, new[] { "CATALOG_NAME", "SCHEMA_NAME", "PROCEDURE_NAME", "PARAMETER_NAME" },
        new[] { Catalog, Schema, Procedure, Parameter });
    public virtual TDBXTable FetchCatalogs() => throw Unsupported("catalogs");
    public virtual TDBXTable FetchSchemas(string CatalogName) => throw Unsupported("schemas");
    public virtual TDBXTable FetchColumnConstraints(string CatalogName, string SchemaName, string TableName) => throw Unsupported("column constraints");
    public virtual TDBXTable FetchSynonyms(string CatalogName, string SchemaName, string SynonymName) => throw Unsupported("synonyms");
    public virtual TDBXTable FetchPackages(string CatalogName, string SchemaName, string PackageName) => throw Unsupported("packages");
    public virtual TDBXTable FetchPackageProcedures(string CatalogName, string SchemaName, string PackageName, string ProcedureName, string ProcedureType) =>
      throw Unsupported("package procedures");
    public virtual TDBXTable FetchPackageProcedureParameters(string CatalogName, string SchemaName, string PackageName, string ProcedureName, string ParameterName) =>
      throw Unsupported("package procedure parameters");
    public virtual TDBXTable FetchPackageSources(string CatalogName, string SchemaName, string PackageName) => throw Unsupported("package sources");

    protected internal virtual string GetProductName() => throw Unsupported("product name");
    protected internal virtual bool IsDescendingIndexSupported() => false;
    protected internal virtual bool IsDescendingIndexColumnsSupported() => false;
    protected internal virtual bool IsNestedTransactionsSupported() => false;
    protected internal virtual string GetSqlIdentifierQuotePrefix() => "\"";
    protected internal virtual string GetSqlIdentifierQuoteSuffix() => "\"";
    protected internal virtual string GetSqlIdentifierQuoteChar() => "\"";
    protected internal virtual TDBXDataTypeDescription[] GetDataTypeDescriptions() => throw Unsupported("data types");
    protected internal virtual string[] GetReservedWords() => new string[0];
    protected internal virtual string GetSqlForTables() => throw Unsupported("SQL for tables");
    protected internal virtual string GetSqlForViews() => throw Unsupported("SQL for views");
    protected internal virtual string GetSqlForColumns() => throw Unsupported("SQL for columns");
    protected internal virtual string GetSqlForIndexes() => throw Unsupported("SQL for indexes");
    protected internal virtual string GetSqlForIndexColumns() => throw Unsupported("SQL for index columns");
    protected internal virtual string GetSqlForForeignKeys() => throw Unsupported("SQL for foreign keys");
    protected internal virtual string GetSqlForForeignKeyColumns() => throw Unsupported("SQL for foreign key columns");
    protected internal virtual string GetSqlForProcedures() => throw Unsupported("SQL for procedures");
    protected internal virtual string GetSqlForProcedureSources() => throw Unsupported("SQL for procedure sources");
    protected internal virtual string GetSqlForProcedureParameters() => throw Unsupported("SQL for procedure parameters");
    protected internal virtual string GetSqlForUsers() => throw Unsupported("SQL for users");
    protected internal virtual string GetSqlForRoles() => throw Unsupported("SQL for roles");
  }

  /// <summary>Writes DDL for a database; its reader tells the data types.</summary>
  public class TDBXBaseMetaDataWriter
  {
    protected TDBXMetaDataReader FReader;

    public virtual void Open() { }

    protected internal virtual bool IsIndexNamesGlobal() => false;
    protected internal virtual bool IsSerializedIsolationSupported() => true;
    protected internal virtual bool IsMixed_DDL_DML_Supported() => true;
    protected internal virtual int GetAlterTableSupport() => 0;
    protected internal virtual string GetSqlKeyGeneratedIndexName() => "";
    protected internal virtual bool IsSchemasSupported() => true;

    /// <summary>Appends a column's type as the type's create format gives it: {0} the precision (column 5), {1} the scale (column 6); an override of zero or more replaces the column's value.</summary>
    protected internal virtual void MakeSqlDataType(StringBuilder Buffer, TDBXDataTypeDescription DataType, TDBXTableRow ColumnRow, int[] Overrides)
    {
      int precision = Overrides != null && Overrides.Length > 0 && Overrides[0] >= 0 ? Overrides[0] : ColumnRow.get_Value(5).GetInt32(0);
      int scale = Overrides != null && Overrides.Length > 1 && Overrides[1] >= 0 ? Overrides[1] : ColumnRow.get_Value(6).GetInt32(0);
      Buffer.Append(string.Format(CultureInfo.InvariantCulture, DataType.CreateFormat ?? DataType.TypeName, precision, scale));
    }
  }

  /// <summary>Makes the metadata reader of a database; the factories are registered in the class registry under their names.</summary>
  public abstract class TDBXMetaDataCommandFactory
  {
    public const string ModuleName = "Borland.Data.DBXMetaDataCommandFactory";

    public abstract TDBXMetaDataReader CreateMetaDataReader();
  }
}
