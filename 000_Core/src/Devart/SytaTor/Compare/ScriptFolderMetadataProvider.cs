using System.Collections.Generic;
using System.IO;
using System.Linq;
using Devart.Shell;

namespace Devart.SytaTor.Compare
{
  /// <summary>
  /// A side of a schema comparison read from a folder of object scripts (020's source control compares its source and
  /// database folders through it, <c>ComparisonUtils.CreateScriptFolderMetadataProvider</c>): the scripts are read as
  /// 020 reads a linked folder, into the container's object repository through its folder source and folder mapper
  /// (014/016, with the provider's script object builder), the database (<see cref="SchemaName"/>) and the server's
  /// default schema (with no server, dbo) taken for names written without them; the models of the kinds the provider's transformer makes,
  /// under the database's schemas, are its objects.
  /// </summary>
  public class ScriptFolderMetadataProvider : IScriptFolderMetadataProvider
  {
    private static readonly DbObjectType Kinds = DbObjectType.Table | DbObjectType.View | DbObjectType.Procedure | DbObjectType.Function | DbObjectType.Trigger;

    private readonly IIocContainer container;

    public ScriptFolderMetadataProvider(IIocContainer container)
    {
      this.container = container;
    }

    public StorageTypes Type
    {
      get { return StorageTypes.ScriptsFolder; }
    }

    public string SchemaName { get; set; }

    public string FolderPath { get; set; }

    public string Collation { get; set; }

    public IServerInformation ServerInformation { get; private set; }

    public void SetServerInformation(IServerInformation serverInformation)
    {
      ServerInformation = serverInformation;
    }

    /// <summary>The objects that the folder's scripts create in the database, as 020's source control repository reads a folder.</summary>
    public IList<IDbObject> ReadObjects()
    {
      var source = container.Resolve<IDbObjectSourceConnection>("FolderSource", new DirectoryInfo(FolderPath));
      source.DefaultOwners.Add(DbObjectType.Database, SchemaName);
      // With no server (a comparison of two folders from the start), SQL Server's default schema, dbo, as 037/038 take it then.
      source.DefaultOwners.Add(DbObjectType.Schema, ServerInformation != null && ServerInformation.IsPropertySupported("DefaultSchema") ? (string)ServerInformation.GetProperty("DefaultSchema") : "dbo");
      var converter = container.Resolve<ISchemaObjectNameConverter>();
      var transformer = container.Resolve<DbObjects.IDbObjectTransformer>();
      using (IObjectRepository repository = container.Resolve<IObjectRepository>(new RepositoryOptions(source)))
      {
        repository.Mapper = container.Resolve<IObjectMapper>("FolderMapper", source);
        repository.Fill();
        return repository.GetRootObjects(DbObjectType.Database).Where(database => converter.Compare(database.Name, SchemaName, ValidateOptions.None) == 0)
          .SelectMany(database => database.Members.GetMembersOfType(DbObjectType.Schema)).SelectMany(schema => schema.Members.GetMembersByMask(Kinds))
          .Select(model => transformer.ToDbObjectFromModel(container, model, ServerInformation)).ToList();
      }
    }
  }
}
