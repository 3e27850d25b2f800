using System;
using System.Collections.Generic;
using System.Data;
using Devart.Data.Complete.Descriptions;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using ServerRepository;

/// <summary>
/// The base of 021's metadata queries (the readers its ServerReaderProvider creates): a server reader (027's
/// ServerReaderBase) of one query whose rows become models of the described database. Helpers for the query (the
/// server's version, Azure) and for the models read (their location, references to the objects a row names, an
/// extended property of a row). Several names stand for one helper: the readers call them so.
/// </summary>
internal abstract class CollectionQueryBase : ServerReaderBase
{
  protected CollectionQueryBase(string name)
    : base(name)
  {
  }

  /// <summary>Names a reader that is fetched before this one (its models are looked up here).</summary>
  public void AddDependency(string readerName) { AddDependsOn(readerName); }

  /// <summary>True where the server has the catalog views (2005 and later) or is not known yet.</summary>
  protected bool Is2005() { return IsVersion(9000000); }

  protected bool heoxzXoGKh() { return Is2005(); }

  protected bool IsSqlServer2008OrNewer() { return IsVersion(10000000); }

  /// <summary>True on an Azure SQL database (the server information's IsSqlAzure).</summary>
  protected bool IsAzure()
  {
    IServerInformation info = GetServerInfo();
    return info != null && true.Equals(info.GetProperty("IsSqlAzure"));
  }

  protected bool jXJx1W7IbS() { return IsAzure(); }

  /// <summary>The location of the models read: the described object's.</summary>
  protected ILocation GetModelContext() { return GetLocation(); }

  protected ILocation GetNamespace() { return GetLocation(); }

  protected ILocation ylgxBwybku() { return GetLocation(); }

  /// <summary>A reference to an object of the described server or database.</summary>
  protected IDbObjectReference CreateReference(string name, DbObjectType type, string description)
  {
    return CreateLocalReference(name, type, description);
  }

  protected IDbObjectReference zxkxIEXRja(string name, DbObjectType type, string description = null)
  {
    return CreateLocalReference(name, type, description);
  }

  /// <summary>A reference to an object under its schema.</summary>
  protected IDbObjectReference OH2x9Wk2yw(string schemaName, string name, DbObjectType type, string description)
  {
    return CreateSchemaReference(schemaName, name, type, description);
  }

  protected IDbObjectReference CreateSchemaReference(string schemaName, string name, DbObjectType type, string description)
  {
    return new DbObjectReference(type, name, CreateLocalReference(schemaName, DbObjectType.Schema), description) { Location = GetLocation() };
  }

  /// <summary>Keeps a model read (under the second kind too where one is given).</summary>
  protected void TgOxA9q9SP(IDbObjectModel model, DbObjectType secondType)
  {
    AddModel(model, secondType);
  }

  /// <summary>An extended property of a row (name, property_value, basetype, precision, scale, maxlength, collation).</summary>
  protected SqlExtendedPropertyModel CreateExtendedPropertyModel(IDataReader reader)
  {
    return DescriberHelper.ReadExtendedProperty(reader, Context.NameConverter, GetLocation());
  }

  protected SqlExtendedPropertyModel ReadExtendedProperty(IDataReader reader) { return CreateExtendedPropertyModel(reader); }

  /// <summary>Keeps an extended property read (under the second kind too where one is given).</summary>
  protected void AddExtendedProperty(IDbObjectModel model, DbObjectType secondType) { AddModel(model, secondType); }

  /// <summary>A reference to an item (a column, an index) of an object under its schema.</summary>
  protected IDbObjectReference CreateParentReference(string schemaName, string objectName, string name, DbObjectType type, string description)
  {
    return new DbObjectReference(type, name, CreateSchemaReference(schemaName, objectName, DbObjectType.SchemaLevelObjects, null), description) { Location = GetLocation() };
  }

  protected bool Is2005OrLater() { return Is2005(); }

  protected bool CheckSqlServer2005() { return Is2005(); }

  protected bool CheckSqlServer2012() { return IsVersion(11000000); }

  protected bool Is2016OrLater() { return IsVersion(13000000); }

  protected bool IsServerVersionEqualOrMoreThanSqlServer2016() { return Is2016OrLater(); }

  protected bool CheckSqlServerAzure() { return IsAzure(); }

  protected bool IsAzureSqlDb() { return IsAzure(); }

  /// <summary>True where the source is a backup file (the server information's IsBackup).</summary>
  protected bool IsBackup
  {
    get
    {
      IServerInformation info = GetServerInfo();
      return info != null && info.IsPropertySupported("IsBackup") && true.Equals(info.GetProperty("IsBackup"));
    }
  }

  /// <summary>Adds a user's default schema (the reference described "DefaultSchema") where one is named.</summary>
  protected void SetDefaultSchema(IDbObjectModel model, string schemaName)
  {
    if (!string.IsNullOrEmpty(schemaName))
      model.AddReference(CreateLocalReference(schemaName, DbObjectType.Schema, "DefaultSchema"));
  }

  protected ILocation GetNextFolderName() { return GetLocation(); }

  /// <summary>The defines the queries' #if(...)# parts test: is_backup, is_2008, is_2012.</summary>
  protected KeyValuePair<string, object> GetIsBackupParameter() { return new KeyValuePair<string, object>("is_backup", IsBackup); }

  protected KeyValuePair<string, object> GetTableNameParameter() { return GetIsBackupParameter(); }

  protected KeyValuePair<string, object> qd5Z63NnK5() { return GetIsBackupParameter(); }

  protected KeyValuePair<string, object> GetIs2008Parameter() { return new KeyValuePair<string, object>("is_2008", IsSqlServer2008OrNewer()); }

  protected KeyValuePair<string, object> GetIs2012Parameter() { return new KeyValuePair<string, object>("is_2012", CheckSqlServer2012()); }

  /// <summary>
  /// The query text with its #if(...)# #else# #endif# parts kept by the boolean defines given, and each #name# of
  /// another define replaced by its value.
  /// </summary>
  protected static string FormatQuery(string query, params KeyValuePair<string, object>[] defines)
  {
    string result = inrNc9y4MVf3h4Hjd8y.ObjectLoaderBase.FormatQuery(query, defines);
    foreach (KeyValuePair<string, object> define in defines)
      if (!(define.Value is bool))
        result = result.Replace("#" + define.Key + "#", System.Convert.ToString(define.Value));
    return result;
  }

  protected static string aV2xV29XcR(string query, params KeyValuePair<string, object>[] defines) { return FormatQuery(query, defines); }

  /// <summary>The sys.objects type codes of a kind, as the query's literals.</summary>
  protected static string ibAxSc99RK(DbObjectType type) { return ObjectDescriber.GetObjectType(type); }

  /// <summary>The kind of a sys.objects type code; Unknown where none is.</summary>
  protected static DbObjectType rEDxgSOl4v(string code, bool trim = true) { return ObjectDescriber.EnsureType(code, trim); }

  /// <summary>Adds to a model a reference to an object by name (a column of its table).</summary>
  protected IDbObjectReference p7UxuvA55I(IDbObjectModel model, string name, DbObjectType type, string description)
  {
    return AddReference(model, name, type, description);
  }

  protected SqlExtendedPropertyModel addxHxXo5A(IDataReader reader) { return CreateExtendedPropertyModel(reader); }

  /// <summary>The cache that keeps the models' long strings (their definitions).</summary>
  protected IPropertiesCache WVkxsrSX7h() { return GetPropertiesCache(); }

  protected bool CheckSqlServer2008() { return IsSqlServer2008OrNewer(); }

  protected bool IsSql2008OrLater() { return IsSqlServer2008OrNewer(); }

  protected bool xgAZdcaITn() { return IsSqlServer2008OrNewer(); }

  protected bool IsVersion9OrLater() { return Is2005(); }

  protected bool IsSql2005OrLater() { return Is2005(); }

  protected bool IsSqlServer2005OrNewer() { return Is2005(); }

  protected bool Is2012() { return CheckSqlServer2012(); }

  protected bool Is2012OrLater() { return CheckSqlServer2012(); }

  protected bool Is2012OrNewer() { return CheckSqlServer2012(); }

  protected bool IsSql2012OrLater() { return CheckSqlServer2012(); }

  protected bool IsVersion11OrLater() { return CheckSqlServer2012(); }

  protected bool Is2014OrLater() { return IsVersion(12000000); }

  protected bool IsVersion12OrLater() { return Is2014OrLater(); }

  protected bool XdqZf4RJYL() { return Is2014OrLater(); }

  protected bool IsAzureServer() { return IsAzure(); }

  protected bool IsCommandForBackup() { return IsBackup; }

  protected KeyValuePair<string, object> GetAzureQueryParameter() { return new KeyValuePair<string, object>("is_azure", IsAzure()); }

  protected KeyValuePair<string, object> GetSqlServerAzureCondition() { return GetAzureQueryParameter(); }

  protected KeyValuePair<string, object> AzureParameter() { return GetAzureQueryParameter(); }

  protected KeyValuePair<string, object> GetParentTypeParameter() { return GetAzureQueryParameter(); }

  protected KeyValuePair<string, object> cSJZ49pMXI() { return GetAzureQueryParameter(); }

  protected KeyValuePair<string, object> BackupParameter() { return GetIsBackupParameter(); }

  protected KeyValuePair<string, object> GetIsBackupDirective() { return GetIsBackupParameter(); }

  protected KeyValuePair<string, object> GetSqlServer2008Condition() { return GetIs2008Parameter(); }

  protected KeyValuePair<string, object> K4RZyJn7KL() { return GetIs2008Parameter(); }

  protected KeyValuePair<string, object> GetSqlServer2012Condition() { return GetIs2012Parameter(); }

  protected KeyValuePair<string, object> Is2012Parameter() { return GetIs2012Parameter(); }

  protected KeyValuePair<string, object> GetParentNameParameter() { return GetIs2012Parameter(); }

  protected KeyValuePair<string, object> XCvZ8lgcTN() { return GetIs2012Parameter(); }

  protected KeyValuePair<string, object> GetIs2014Directive() { return new KeyValuePair<string, object>("is_2014", Is2014OrLater()); }

  protected KeyValuePair<string, object> B93ZaFTMjb() { return GetIs2014Directive(); }

  protected KeyValuePair<string, object> wPJZiQ2SqJ() { return new KeyValuePair<string, object>("is_2016", Is2016OrLater()); }

  protected string PreprocessQuery(string query, params KeyValuePair<string, object>[] defines) { return FormatQuery(query, defines); }

  protected string PrepareQuery(string query, params KeyValuePair<string, object>[] defines) { return FormatQuery(query, defines); }

  protected static string InControl(DbObjectType type) { return ObjectDescriber.GetObjectType(type); }

  protected static string GetSqlValueOfType(DbObjectType type) { return ObjectDescriber.GetObjectType(type); }

  protected static string ToTypeString(DbObjectType type) { return ObjectDescriber.GetObjectType(type); }

  protected static string GetTypeCodes(DbObjectType type) { return ObjectDescriber.GetObjectType(type); }

  protected static string ConvertDbTypesToString(DbObjectType type) { return ObjectDescriber.GetObjectType(type); }

  protected static DbObjectType TypeFromCatalogCode(string code, bool trim = true) { return ObjectDescriber.EnsureType(code, trim); }

  protected static DbObjectType GetTypeFromString(string code, bool trim = true) { return ObjectDescriber.EnsureType(code, trim); }

  /// <summary>A trigger's order among the triggers of an event, from the row's first and last flags.</summary>
  protected static TriggerOrder ReadTriggerOrder(IDataReader reader, string firstColumn, string lastColumn)
  {
    if (DescriberHelper.GetValueOrDefault(reader, firstColumn, false))
      return TriggerOrder.First;
    return DescriberHelper.GetValueOrDefault(reader, lastColumn, false) ? TriggerOrder.Last : TriggerOrder.None;
  }

  /// <summary>The expression a default object binds (its definition).</summary>
  protected void SetBoundValue(SqlDefaultModel model, string expression) { model.Expression = expression; }

  /// <summary>The location of the models read (the readers call it so).</summary>
  protected ILocation GetTypeMap() { return GetLocation(); }

  /// <summary>Keeps a model read under its schema, where one is named, else under the parent it has (under the second kind too where one is given).</summary>
  protected void SetSchemaParent(IDbObjectModel model, string schemaName, DbObjectType secondType = null)
  {
    if (schemaName != null)
      model.Parent = CreateLocalReference(schemaName, DbObjectType.Schema);
    AddModel(model, secondType);
  }

  protected void SetSchemaAsParent(IDbObjectModel model, string schemaName, DbObjectType secondType = null) { SetSchemaParent(model, schemaName, secondType); }

  protected void CQ3dayWpGN(IDbObjectModel model, string schemaName) { SetSchemaParent(model, schemaName); }

  protected void EnsureSchemaAndRegisterInRepository(IDbObjectModel model, string schemaName, DbObjectType secondType = null) { SetSchemaParent(model, schemaName, secondType); }

  /// <summary>Keeps a model read under the object (of its schema) it belongs to.</summary>
  protected void AddChildModel(IDbObjectModel model, string schemaName, string parentName)
  {
    model.Parent = CreateSchemaReference(schemaName, parentName, DbObjectType.SchemaLevelObjects, null);
    AddModel(model, ChildSecondType());
  }

  /// <summary>The kind of object that the items read belong to: they are kept under it too (none here).</summary>
  protected virtual DbObjectType ChildSecondType() { return null; }

  protected void zbxJK8GIG(IDbObjectModel model, string schemaName, string parentName) { AddChildModel(model, schemaName, parentName); }

  protected void SetObjectIdentifier(IDbObjectModel model, string schemaName, string parentName) { AddChildModel(model, schemaName, parentName); }

  protected IDbObjectReference CreateReferenceInType(string name, DbObjectType type, string description, ILocation location)
  {
    return CreateReference(name, type, description, location);
  }

  /// <summary>A reference by name alone, bound later (the readers call it so).</summary>
  protected IDbObjectReference CreateModelStub(string name, DbObjectType type, string description) { return CreateLocalReference(name, type, description); }

  protected void Add(IDbObjectModel model, DbObjectType secondType) { AddModel(model, secondType); }

  /// <summary>Adds to a model a reference to an item (a column) of the object it belongs to.</summary>
  protected IDbObjectReference CreateChildReference(IDbObjectModel model, string name, DbObjectType type, string description)
  {
    return AddReference(model, name, type, description);
  }

  /// <summary>The location of the models read (the database's readers call it so).</summary>
  protected ILocation CreateDatabaseObjectModelConnectionInfo() { return GetLocation(); }

  /// <summary>A reference to an object of the database by name (a role's owner).</summary>
  protected IDbObjectReference CreateReferenceByName(string name, DbObjectType type, string description) { return CreateLocalReference(name, type, description); }

  /// <summary>The server's information, as its properties (SupportsEncryptedColumns...).</summary>
  protected IServerInformation GetServerVersion() { return GetServerInfo(); }

  /// <summary>A reference to an object under its schema (a trigger's table or view).</summary>
  protected IDbObjectReference LookupReference(string schemaName, string name, DbObjectType type, string description)
  {
    return CreateSchemaReference(schemaName, name, type, description);
  }

  /// <summary>The describe's error handler, where the reader context gives one (none: errors are thrown).</summary>
  protected Devart.SytaTor.Repository.IErrorHandler GetErrorHandler() { return Context as Devart.SytaTor.Repository.IErrorHandler; }

  /// <summary>
  /// The columns of both trigger queries (DML and DDL): its name, its definition (kept in the properties cache), CLR
  /// assembly with class and method (2005 and later), EXECUTE AS, ANSI_NULLS, enabled, NOT FOR REPLICATION, and when it fires. A row
  /// whose values don't convert goes to the error handler, and is thrown where none takes it.
  /// </summary>
  protected void ReadTriggerData(SqlTriggerModel trigger, IDataReader reader, Devart.SytaTor.Repository.IErrorHandler errorHandler)
  {
    trigger.Name = reader.GetString(reader.GetOrdinal("trigger_name"));
    try
    {
      string definition = DescriberHelper.GetValueOrDefault<string>(reader, "trigger_definition", null);
      if (definition != null)
        trigger.SetCachedString((byte)ObjectProperty.SourceText, definition, GetPropertiesCache());
      trigger.IsEncrypted = DescriberHelper.GetValueOrDefault(reader, "encrypted", false);
      trigger.AnsiNulls = DescriberHelper.GetValueOrDefault(reader, "uses_ansi_nulls", trigger.AnsiNulls);
      trigger.Enabled = !DescriberHelper.GetValueOrDefault(reader, "is_disabled", false);
      trigger.IsNotForReplication = DescriberHelper.GetValueOrDefault(reader, "is_not_for_replication", false);
      trigger.ExecuteAs = DescriberHelper.GetValueOrDefault<string>(reader, "execute_as", null);
      if (DescriberHelper.GetValueOrDefault(reader, "is_instead_of_trigger", false))
        trigger.ExecutionTime = "INSTEAD OF";
      else if (DescriberHelper.GetValueOrDefault(reader, "after_tr", false))
        trigger.ExecutionTime = "AFTER";
      string assembly = Is2005() ? DescriberHelper.GetValueOrDefault<string>(reader, "assembly_name", null) : null;
      if (!string.IsNullOrEmpty(assembly))
      {
        trigger.Assembly = AddReference(trigger, assembly, DbObjectType.Assembly, "Assembly");
        trigger.EntityName = new List<string> { DescriberHelper.GetValueOrDefault(reader, "assembly_class", string.Empty), DescriberHelper.GetValueOrDefault(reader, "assembly_method", string.Empty) };
      }
    }
    catch (Exception e) when (e is InvalidCastException || e is FormatException)
    {
      if (errorHandler == null || !errorHandler.ProcessException(e, Devart.Shell.ErrorCategory.Error))
        throw;
    }
  }

  protected bool Is2005OrHigher() { return Is2005(); }

  /// <summary>The location of the models read (the view and XML schema collection readers call it so).</summary>
  protected ILocation CreateGenericDbObjectIdentifier() { return GetLocation(); }

  /// <summary>The cache that keeps a view's definition.</summary>
  protected IPropertiesCache IsCacheCompressionEnabled() { return GetPropertiesCache(); }

  /// <summary>A reference to an object's owner by name.</summary>
  protected IDbObjectReference CreateDbOwnerIdentifier(string name, DbObjectType type, string description) { return CreateLocalReference(name, type, description); }

  protected SqlExtendedPropertyModel CreateSqlExtendedPropertyModel(IDataReader reader) { return CreateExtendedPropertyModel(reader); }

  protected IDbObjectReference CreateSchemaObjectIdentifier(string schemaName, string name, DbObjectType type, string description)
  {
    return CreateSchemaReference(schemaName, name, type, description);
  }

  private bool IsVersion(int version)
  {
    IServerInformation info = GetServerInfo();
    return info == null || info.ServerVersionNumber >= version;
  }
}
