using System.Collections.Generic;

namespace Devart.SytaTor.Repository
{
  /// <summary>
  /// The context of one describe: the model described, its readers and the models they make.
  /// </summary>
  public interface IServerReaderContext
  {
    IDbObjectModel Parent { get; }

    IServerInformation ServerInfo { get; }

    ISchemaObjectNameConverter NameConverter { get; }

    IPropertiesCache PropertiesCache { get; }

    void AddReader(IServerReader reader);

    void AddModel(IDbObjectModel model);

    string GetDatabaseName();

    /// <summary>The database the connection opens (the describe's where no database model is read).</summary>
    string DefaultDatabase { get; }

    IDbObjectModel GetRootModel(DbObjectType type);

    /// <summary>Makes a model read the root of its kind (the described database, for the readers after it).</summary>
    void SetRootModel(IDbObjectModel model);

    /// <summary>Keeps the models a reader made, by kind, for the readers that depend on it.</summary>
    void SetCollection(IServerReader reader, IDictionary<DbObjectType, IDescribeModelCollection> collection);

    /// <summary>The models of a kind that a reader this one depends on made.</summary>
    IDescribeModelCollection GetCollection(IServerReader reader, DbObjectType type);
  }
}
