/*
 * Loads extended properties for default, unique key, check and foreign key constraints and
 * attaches each one to its constraint model. GetQuery builds a catalog-view query, quoting in the
 * parent and schema names given to the constructor. Read is then called once per row. It turns the
 * row into a property model, resolves the owning constraint by schema, parent, name and type code,
 * and adds the model. Only properties with class 1 and minor_id 0 are read, and properties named
 * microsoft_database_tools_support are skipped.
 */
using Devart.SytaTor.Repository;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.DbObjectModels;
using System.Data;
using Devart.SytaTor;
using inrNc9y4MVf3h4Hjd8y;

namespace I2evANVZa8N3K5OPyVM
{
    class SqlServerConstraintPropertiesQuery : jvwydgq3wQG4xXEDJ6w.ExtendedPropertyFetcherBase
    {
        /// <summary>
        /// GetObjectTypes expands this flag combination into the type-code list used in the IN
        /// clause, independently of the constructor's types.
        /// </summary>
        private const DbObjectType OBJECT_TYPES = DbObjectType.DefaultConstraint | DbObjectType.UniqueKey | DbObjectType.CheckConstraint | DbObjectType.ForeignKey;

        /// <summary>
        /// Each entry ORs the caller's type with one constraint kind, so a type T yields four
        /// targets: T|UniqueKey, T|DefaultConstraint, T|CheckConstraint and T|ForeignKey.
        /// </summary>
        public SqlServerConstraintPropertiesQuery(DbObjectType type, string parentName, string schemaName)
            : base("ConstraintExtendedProperties", parentName, schemaName,
                                    new DbObjectType[] { type | DbObjectType.UniqueKey, type | DbObjectType.DefaultConstraint, 
                                                        type | DbObjectType.CheckConstraint, type | DbObjectType.ForeignKey })
        { }

        public override string GetQuery(string database)
        {
            // Only servers that expose the sys catalog views are handled; all others fall through
            // to NotSupportedException.
            if (SupportSysCIs())
            {
                string objectTypes = ObjectLoaderBase.GetObjectTypes(OBJECT_TYPES);
                // RTRIM strips the padding of the char(2) type codes so that one-letter codes such
                // as D match. Ordering by schema, object and property name keeps each constraint's
                // rows together. The sql_variant metadata is returned alongside the raw value.
                return string.Format(
@"SELECT
  SCHEMA_NAME(o.schema_id) AS schema_name,
  o.name AS object_name,
  o.type,
  po.name AS parent_name,
  po.type AS parent_type,
  p.name,
  p.class,
  p.value AS property_value,
  SQL_VARIANT_PROPERTY(p.value, 'BaseType') AS basetype,
  SQL_VARIANT_PROPERTY(p.value, 'Precision') AS [precision],
  SQL_VARIANT_PROPERTY(p.value, 'Scale') AS scale,
  SQL_VARIANT_PROPERTY(p.value, 'Collation') AS collation,
  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') AS maxlength
FROM sys.extended_properties AS p WITH(NOLOCK)
JOIN sys.objects AS o WITH(NOLOCK) ON p.major_id = o.object_id
JOIN sys.objects AS po WITH(NOLOCK) ON po.object_id = o.parent_object_id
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
  p.name", objectTypes, this.SQuoted(GetParentName()), this.SQuoted(GetSchemaName()));
            }

            throw new System.NotSupportedException();
        }

        public override void Read(IDataReader reader)
        {
            // The property is built from the row first; the columns read after it only locate its
            // owner.
            SqlExtendedPropertyModel dbObject = this.ReadExtendedProperty(reader);
            string schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
            string parentName = reader.GetString(reader.GetOrdinal("parent_name"));
            string objectName = reader.GetString(reader.GetOrdinal("object_name"));
            string type = reader.GetString(reader.GetOrdinal("type"));
            string parentType = reader.GetString(reader.GetOrdinal("parent_type"));
            // The owner's type is derived from the row's own type code rather than from the
            // constructor's types.
            dbObject.Parent = GetObject(schemaName, parentName, objectName, ObjectLoaderBase.GetTypeFromCode(
                type, true), null);

            // The model is added only after Parent is set, so it arrives already linked to its
            // constraint.
            AddModel(dbObject, null);
        }
    }
}
