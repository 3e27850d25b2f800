/*
 * Lists synonyms, splits each base object name into its parts, and builds a chain of references
 * from the object up to its schema, database and server. The innermost reference gets its type
 * from the catalog BaseType property, and the synonym itself is parented to its own schema.
 */
using System.Data;

using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace MetadataQueries.Synonyms
{
  /// <summary>
  /// Fetches synonyms
  /// </summary>
  internal class SynonymQuery : ObjectReaderBase
  {
    /// <summary>
    /// Initializes a new instance of <see cref="SynonymQuery"/> class.
    /// </summary>
    public SynonymQuery()
      : base("Synonym")
    {
    }

    public override string GetQuery(string text)
    {
      return @"SELECT
  syn.name,
  schemas.name AS schema_name,
  syn.base_object_name,
  OBJECTPROPERTYEX(syn.object_id, N'BaseType') AS base_object_type
FROM sys.synonyms AS syn WITH (NOLOCK)
INNER JOIN sys.schemas AS schemas WITH (NOLOCK) ON schemas.schema_id = syn.schema_id
ORDER BY schemas.name, syn.name";
    }

    public override void Read(IDataReader idr)
    {
      var synonymModel = new SqlSynonymModel(new ObjectModelName(Context.NameConverter), GetLocation());
      var iDbObjectModel = synonymModel;
      synonymModel.Name = idr.GetString(idr.GetOrdinal("name"));
      
      var nameParts = Context.NameConverter.Split(idr.GetString(idr.GetOrdinal("base_object_name")), true);
      var baseObjectType = ReadBaseObjectType(idr);
            
      // With "db.sch.tbl" the parts are [db, sch, tbl] and lastIndex is 2. The loop walks right to
      // left, so tbl gets NamePartTypes[0], sch gets Schema and db gets Database.
      var lastIndex = nameParts.Length - 1;
      IDbObjectReference parentReference = null;
      for (var i = lastIndex; i >= 0; i--)
      {
        var name = nameParts[i];
        var reference = CreateLocalReference(name, NamePartTypes[lastIndex - i]);
        if(parentReference == null)
        {
          // Only the object part, which is visited first, carries the real base type. The parts
          // above it keep their positional types.
          reference.Type = baseObjectType;
          iDbObjectModel.Target = parentReference = reference;
        }
        else
        {
          // The receiver of .Parent is evaluated before the inner assignment runs, so the old
          // reference gets the new one as its parent and the cursor then moves up to the new one.
          parentReference.Parent = parentReference = reference;
        }
      }

      // The schema here is the synonym's own schema, which can differ from the schema part inside
      // the target chain.
      SetSchemaParent(iDbObjectModel, idr.GetString(idr.GetOrdinal("schema_name")));
    }

    DbObjectType ReadBaseObjectType(IDataReader idr)
    {
      int typeOrdinal = idr.GetOrdinal("base_object_type");
      // OBJECTPROPERTYEX returns NULL when the base object cannot be resolved, for example when it
      // lives on another server.
      if (idr.IsDBNull(typeOrdinal))
      {
        return DbObjectType.SchemaLevelObjects;
      }

      string typeName = idr.GetString(typeOrdinal);
      DbObjectType objectType = TypeFromCatalogCode(typeName);
      if (objectType != DbObjectType.Unknown)
      {
        return objectType;
      }

      // Catalog codes that the converter does not recognise also fall back to the generic
      // schema-level type.
      return DbObjectType.SchemaLevelObjects;
    }

    /// <summary>
    /// Indexed by distance from the right end of the name, so the four entries cover names up to
    /// server.database.schema.object.
    /// </summary>
    private static readonly DbObjectType[] NamePartTypes = {
      DbObjectType.SchemaLevelObjects,
      DbObjectType.Schema,
      DbObjectType.Database,
      DbObjectType.Server
    };
  }
} 
