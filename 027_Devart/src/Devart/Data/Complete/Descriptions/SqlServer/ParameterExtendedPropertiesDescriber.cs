/*
 * Reads extended properties on parameters of one named object and hangs each one on its parameter.
 * Parents are searched in the Parameter collection and in the collection for the combined
 * Procedure and Parameter type.
 */
using System.Data;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;

namespace Devart.Data.Complete.Descriptions.SqlServer
{
	internal class ParameterExtendedPropertiesDescriber : ObjectsOwnerItemDescriber
	{
		public ParameterExtendedPropertiesDescriber(string schemaName, string objectName)
			: base("ParameterExtendedProperties", schemaName, objectName,
				DbObjectType.Parameter,
				DbObjectType.Procedure | DbObjectType.Parameter)
		{
		}

		public override string GetQuery(string database)
		{
			// Class 2 selects parameter properties, with minor_id as the parameter_id, and the
			// filter drops id 0. Sorting by parameter_id yields properties in parameter order,
			// e.g. @a (id 1) before @b (id 2). {0} is the schema and {1} the object.
			return string.Format(
@"SELECT
  SCHEMA_NAME(o.schema_id) AS schema_name,
  o.name AS object_name,
  pm.name AS parameter_name,
  p.class,
  o.type,
  p.name,
  p.value AS property_value,
  SQL_VARIANT_PROPERTY(p.value, 'BaseType') AS basetype,
  SQL_VARIANT_PROPERTY(p.value, 'Precision') AS precision,
  SQL_VARIANT_PROPERTY(p.value, 'Scale') AS scale,
  SQL_VARIANT_PROPERTY(p.value, 'Collation') AS collation,
  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') AS maxlength
FROM sys.extended_properties AS p WITH(NOLOCK)
JOIN sys.objects AS o WITH(NOLOCK) ON p.major_id = o.object_id
JOIN sys.parameters AS pm WITH(NOLOCK) ON p.major_id = pm.object_id AND p.minor_id = pm.parameter_id
WHERE p.class = 2 AND p.minor_id > 0 AND o.name = N{1} AND SCHEMA_NAME(o.schema_id) = N{0}
ORDER BY
  schema_name,
  object_name,
  pm.parameter_id,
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
			string itemName = reader.GetString(reader.GetOrdinal("parameter_name"));
			string objectType = reader.GetString(reader.GetOrdinal("type"));
			// The parent is the parameter item named in the row, found under its schema and
			// object.
			model.Parent = GetItemModel(objectSchemaName, objectName, itemName, DbObjectType.Parameter);
			AddExtendingModel(model);
		}
	}
}
