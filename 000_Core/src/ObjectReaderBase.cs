using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;

/// <summary>
/// The base of 021's readers of objects under a schema (views, synonyms, defaults, DML triggers, table types, tables,
/// functions, XML schema collections): a metadata query whose rows become models kept under their schema.
/// </summary>
internal abstract class ObjectReaderBase : CollectionQueryBase
{
  protected ObjectReaderBase(string name)
    : base(name)
  {
  }

  /// <summary>The location of the models read (the readers call it so).</summary>
  protected ILocation GetObjectAccessor() { return GetLocation(); }

  protected ILocation GetModelOwner() { return GetLocation(); }

  /// <summary>The server's information, as its properties (IsSqlAzure, SupportsMemoryOptimizedData...).</summary>
  protected IServerInformation GetServerProperties() { return GetServerInfo(); }

  /// <summary>The cache that keeps the models' definitions.</summary>
  protected IPropertiesCache IsNewVersion() { return GetPropertiesCache(); }

  /// <summary>A reference to an object under its schema.</summary>
  protected IDbObjectReference CreateObjectReference(string schemaName, string name, DbObjectType type, string description)
  {
    return CreateSchemaReference(schemaName, name, type, description);
  }

  /// <summary>A reference to an object of the database (a file group, a partition scheme), at the described object's location where none is given.</summary>
  protected IDbObjectReference CreateObjectReference(string name, DbObjectType type, string description, ILocation location)
  {
    return CreateReference(name, type, description, location ?? GetLocation());
  }

  /// <summary>A reference to a type that a model uses, by name.</summary>
  protected IDbObjectReference CreateUsedTypeReference(string name, DbObjectType type, string description) { return CreateLocalReference(name, type, description); }

  /// <summary>A reference to the object a row's column names (none where it is NULL or empty).</summary>
  protected IDbObjectReference ReadObjectReference(DbObjectType type, string description, IDataReader reader, string column)
  {
    return CreateReference(type, description, reader, column);
  }

  /// <summary>Keeps a model read: under the object of its schema where one is named, else under its schema, else where its parent is already set.</summary>
  protected void SetPermission(IDbObjectModel model, string schemaName, string parentName = null)
  {
    if (parentName != null)
      AddChildModel(model, schemaName, parentName);
    else if (schemaName != null)
      SetSchemaParent(model, schemaName);
    else
      AddModel(model);
  }

  /// <summary>Keeps a model read under its schema (under the second kind too where one is given).</summary>
  protected void AddModel(IDbObjectModel model, string schemaName, DbObjectType secondType) { SetSchemaParent(model, schemaName, secondType); }
}
