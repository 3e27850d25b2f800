/*
 * Reads the extended properties attached to one named schema and hangs each one under that schema.
 * GetQuery has a query only for the case where R9NO() is true. Read builds the property through
 * g9NA, finds the schema with D95a and, on a match, copies the schema's UID into RootUID and
 * ParentUID before handing the property to e9SK.
 */
using System;
using System.Data;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace o9CP
{
    internal class SqlSchemaExtendedPropertyModelHandler : j9HL
    {
        /// <summary>
        /// The base gets Schema as the object type and null as its last argument.
        /// </summary>
        public SqlSchemaExtendedPropertyModelHandler(string name)
            : base(Devart.SytaTor.DbObjectType.Schema, "SchemaExtendedProperties", name, null)
        {
        }

        public override string GetQuery(string database)
        {
            if (R9NO())
            {
                // The value of H9H2() fills the schema-name filter. Rows come sorted by schema
                // name, then property name.
                return string.Format("SELECT\r\n  SCHEMA_NAME(p.major_id) as schema_name,\r\n  p.name,\r\n  p.class,\r\n  p.value AS property_value,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') AS basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') AS precision,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') AS scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') AS collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') AS maxlength\r\nFROM sys.extended_properties AS p WITH(NOLOCK)\r\nWHERE\r\n  p.class = 3 AND\r\n  SCHEMA_NAME(p.major_id) = N{0}\r\nORDER BY\r\n  schema_name,\r\n  p.name", (object)K9N2(H9H2()));
            }
            // Any case where R9NO() is false ends here, so no query is run.
            throw new NotSupportedException();
        }

        public override void Read(IDataReader reader)
        {
            SqlExtendedPropertyModel property = g9NA(reader);
            string schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
            Devart.SytaTor.IDbObjectModel schema = D95a(schemaName, null);
            // When D95a returns null the property is dropped: no parent is set and e9SK is not
            // called.
            if (schema != null)
            {
                ((DbObjectModel)property).RootUID = ((DbObjectModel)property).ParentUID = schema.UID;
                ((DbObjectModel)property).Parent = G9SX(schema.Name, Devart.SytaTor.DbObjectType.Schema, null);
                e9SK(property, null);
            }
        }
    }
}
