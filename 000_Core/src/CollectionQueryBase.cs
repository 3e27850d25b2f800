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
  protected static DbObjectType rEDxgSOl4v(string code, bool trim) { return ObjectDescriber.EnsureType(code, trim); }

  /// <summary>Adds to a model a reference to an object by name (a column of its table).</summary>
  protected IDbObjectReference p7UxuvA55I(IDbObjectModel model, string name, DbObjectType type, string description)
  {
    return AddReference(model, name, type, description);
  }

  protected SqlExtendedPropertyModel addxHxXo5A(IDataReader reader) { return CreateExtendedPropertyModel(reader); }

  /// <summary>The cache that keeps the models' long strings (their definitions).</summary>
  protected IPropertiesCache WVkxsrSX7h() { return GetPropertiesCache(); }

  private bool IsVersion(int version)
  {
    IServerInformation info = GetServerInfo();
    return info == null || info.ServerVersionNumber >= version;
  }
}
