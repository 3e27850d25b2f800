/*
 * Builds and reads the query for extended properties attached to indexes of one named object, and
 * attaches each row to the index it describes. The base class receives a single parent type made
 * by combining the owner types with Index. GetQuery supplies the SQL, and Read then handles one
 * returned row per call.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;

namespace Devart.Data.Complete.Descriptions.SqlServer
{
	internal class IndexExtendedPropertiesDescriber : ObjectsOwnerItemDescriber
	{
		public IndexExtendedPropertiesDescriber(DbObjectType ownerTypes, string schemaName, string objectName)
			: base("IndexExtendedProperties", schemaName, objectName, ownerTypes | DbObjectType.Index)
		{
		}

		public override string GetQuery(string database)
		{
			// Class 7 selects properties on indexes, with minor_id holding the index_id. {0} takes
			// the schema and {1} the object name, matching the argument order below.
			return string.Format(
@"SELECT
  SCHEMA_NAME(o.schema_id) AS schema_name,
  o.name AS object_name,
  i.name AS index_name,
  o.type,
  p.name, 
  p.class,
  p.value AS property_value,
  SQL_VARIANT_PROPERTY(p.value, 'BaseType') AS basetype,
  SQL_VARIANT_PROPERTY(p.value, 'Precision') AS precision,
  SQL_VARIANT_PROPERTY(p.value, 'Scale') AS scale,
  SQL_VARIANT_PROPERTY(p.value, 'Collation') AS collation,
  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') AS maxlength
FROM sys.extended_properties AS p WITH(NOLOCK)
JOIN sys.objects AS o WITH(NOLOCK) ON p.major_id = o.object_id
JOIN sys.indexes AS i WITH(NOLOCK) ON p.major_id = i.object_id AND p.minor_id = i.index_id
WHERE p.class = 7 AND p.minor_id > 0 AND o.name = N{1} AND SCHEMA_NAME(o.schema_id) = N{0}
ORDER BY
  schema_name,
  object_name,
  index_name,
  p.name",
              TrimName(SchemaName),
              TrimName(ObjectName)
			);
		}

		public override void Read(IDataReader reader)
		{
			var model = GetModel(reader);
			string objectSchemaName = reader.GetString(reader.GetOrdinal("schema_name"));
			string objectName = reader.GetString(reader.GetOrdinal("object_name"));
			string itemName = reader.GetString(reader.GetOrdinal("index_name"));
			string objectType = reader.GetString(reader.GetOrdinal("type"));
			// The parent is resolved by schema, object and index name as an Index item. So a
			// property on index IX of dbo.T is hung under that index rather than under T.
			model.Parent = GetItemModel(objectSchemaName, objectName, itemName, DbObjectType.Index);
			AddExtendingModel(model);
		}
	}
}
