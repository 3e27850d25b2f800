/*
 * Builds a rule model for one named rule in one schema and attaches it to that schema. GetQuery
 * picks one of two query texts by R9NO() and fills both name placeholders. Read turns each
 * returned row into a SqlRuleModel and passes a non-null expression text to O9Nc. It then calls
 * SetSchema, which needs the schema collection loaded by BeforeFetch in the base class.
 */
using System.Data;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;

namespace o9CP
{
    internal class SqlRuleModelHandler : SqlSchemaObjectModelHandler
    {
        public SqlRuleModelHandler(string name, string schemaName)
            : base("Rules", name, schemaName)
        {
        }

        /// <summary>
        /// When R9NO() is true the query reads sys.objects, sys.schemas and sys.sql_modules.
        /// Otherwise it reads sysobjects, sysusers joined by uid and syscomments joined by id. Both
        /// texts return the same three column names, so Read works with either result.
        /// </summary>
        public override string GetQuery(string database)
        {
            return string.Format(R9NO() ? "SELECT\r\n  schemas.name AS schema_name,\r\n  o.name AS rule_name,\r\n  dfn.definition AS bound_object_expression\r\nFROM sys.objects AS o WITH (NOLOCK)\r\nINNER JOIN sys.schemas AS schemas WITH(NOLOCK) ON schemas.schema_id = o.schema_id\r\nLEFT JOIN sys.sql_modules AS dfn WITH(NOLOCK) ON dfn.object_id = o.object_id\r\nWHERE RTRIM(o.type) = 'R' AND o.name = N{0} AND schemas.name = N{1}\r\nORDER BY schemas.name, o.name" : "SELECT\r\n  schemas.name AS schema_name,\r\n  o.name AS rule_name,\r\n  dfn.text AS bound_object_expression\r\nFROM sysobjects AS o WITH (NOLOCK)\r\nINNER JOIN dbo.sysusers AS schemas WITH(NOLOCK) ON schemas.uid = o.uid\r\nLEFT JOIN dbo.syscomments AS dfn WITH(NOLOCK) ON dfn.id = o.id\r\nWHERE OBJECTPROPERTY(o.id, N'IsRule') != 0 AND o.name = N{0} AND schemas.name = N{1}\r\nORDER BY schemas.name, o.name", (object)K9N2(ObjectName), (object)K9N2(SchemaName));
        }

        public override void Read(IDataReader reader)
        {
            SqlRuleModel model = new SqlRuleModel(new ObjectModelName(Context.NameConverter), w9Ss());
            // The schema name is taken from the row now but applied last through SetSchema, which
            // links the model only when the schema is found.
            string schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
            ((DbObjectModel)model).Name = reader.GetString(reader.GetOrdinal("rule_name"));
            // The rule's expression text comes from a LEFT JOIN. It is read as a string only when
            // it is not null.
            int expressionOrdinal = reader.GetOrdinal("bound_object_expression");
            if (!reader.IsDBNull(expressionOrdinal))
                O9Nc(model, reader.GetString(expressionOrdinal));
            SetSchema(model, schemaName);
        }
    }
}
