/*
 * Reads object-level extended properties for one named object of the configured type and links
 * each one to that object. GetQuery works only on SQL Server 2005 or later and otherwise throws
 * NotSupportedException. Read builds the property model and sets its parent from the row's schema,
 * name and type code.
 */
using System;
using System.Data;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;

namespace Devart.Data.Complete.Descriptions.SqlServer
{
	internal class ObjectExtendedPropertiesDescriber : ObjectExtendedPropertiesDescriberImplementation
	{
		public ObjectExtendedPropertiesDescriber(DbObjectType objectType, string schemaName, string objectName)
			: base(objectType, "ObjectExtendedProperties", schemaName, objectName)
		{
		}

		public override string GetQuery(string database)
		{
			if (IsSqlServer2005OrLater())
			{
				var objectTypeStr = GetObjectType(objectType);
				// Class 1 with minor_id 0 keeps properties on the object itself and not on its
				// columns. RTRIM strips padding from the type code before it is matched against
				// the list in {0}. Here {1} is the object and {2} the schema.
				return string.Format(
@"SELECT
  SCHEMA_NAME(o.schema_id) AS schema_name,
  o.name AS object_name,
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
WHERE
  p.class = 1 AND
  p.minor_id = 0 AND
  RTRIM(o.type) IN ({0}) AND
  p.name <> 'microsoft_database_tools_support' AND
  o.name = N{1} AND
  SCHEMA_NAME(o.schema_id) = N{2}
ORDER BY
  schema_name,
  object_name,
  p.name",
					objectTypeStr, TrimName(ObjectName), TrimName(SchemaName));
			}

			throw new NotSupportedException();
		}

		public override void Read(IDataReader reader)
		{
			var model = GetModel(reader);
			string objectSchemaName = reader.GetString(reader.GetOrdinal("schema_name"));
			string objectName = reader.GetString(reader.GetOrdinal("object_name"));
			string objectType = reader.GetString(reader.GetOrdinal("type"));
			// The type code is passed through EnsureType to pick the parent's object type.
			model.Parent = GetIdentifierModel(objectSchemaName, objectName, EnsureType(objectType, true));
			AddExtendingModel(model);
		}
	}
}
