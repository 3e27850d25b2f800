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

  private bool IsVersion(int version)
  {
    IServerInformation info = GetServerInfo();
    return info == null || info.ServerVersionNumber >= version;
  }
}
