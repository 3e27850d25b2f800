/*
 * Reads one sequence by name and schema into a SqlSequenceModel, covering its numeric settings,
 * owner, data type and schema link. GetQuery returns the catalog query only when f9NL() is true.
 * Read fills the model from one row and resolves the owner through G9SX when the owner column is
 * not null. It takes the data type from f9N8 and ends with SetSchema, which relies on the schema
 * collection loaded by BeforeFetch.
 */
using System;
using System.Data;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;

namespace o9CP
{
    internal class SqlSequenceModelHandler : SqlSchemaObjectModelHandler
    {
        public SqlSequenceModelHandler(string name, string schemaName)
            : base("Sequence", name, schemaName)
        {
        }

        public override string GetQuery(string database)
        {
            if (f9NL())
            {
                // The type is joined by user_type_id, and the type's own schema is returned as
                // type_schema_name. The inner joins drop a sequence with no matching schema or
                // type. The owner comes from a LEFT JOIN and may be NULL.
                return string.Format("SELECT\r\n  sq.name,\r\n  schemas.name AS schema_name,\r\n  p.name as owner,\r\n  sq.start_value,\r\n  sq.increment,\r\n  sq.minimum_value,\r\n  sq.maximum_value,\r\n  sq.is_cycling,\r\n  sq.is_cached,\r\n  sq.cache_size,\r\n  sq.current_value,\r\n  tSchemas.name as type_schema_name,\r\n  types.name as type_name,\r\n  types.scale as type_scale,\r\n  types.is_user_defined,\r\n  types.max_length as type_length,\r\n  sq.precision as type_precision\r\nFROM \r\n  sys.sequences AS sq WITH (NOLOCK)\r\nINNER JOIN sys.schemas AS schemas WITH (NOLOCK) ON schemas.schema_id = sq.schema_id\r\nINNER JOIN sys.types AS types WITH (NOLOCK) ON types.user_type_id = sq.user_type_id\r\nINNER JOIN sys.schemas AS tSchemas WITH (NOLOCK) ON tSchemas.schema_id = types.schema_id\r\nLEFT JOIN sys.database_principals p WITH(NOLOCK) ON p.principal_id = sq.principal_id\r\nWHERE sq.name = N{0} AND schemas.name = N{1}\r\nORDER BY schemas.name, sq.name", (object)K9N2(ObjectName), (object)K9N2(SchemaName));
            }
            // With f9NL() false, no query is returned and the call throws.
            throw new NotSupportedException();
        }

        public override void Read(IDataReader reader)
        {
            SqlSequenceModel sequence = new SqlSequenceModel(new ObjectModelName(Context.NameConverter), w9Ss());
            ((DbObjectModel)sequence).Name = reader.GetString(reader.GetOrdinal("name"));
            // These values are read through GetValue and Convert.ToDecimal, so whatever numeric
            // type the server returns is stored as decimal. For example, a bigint start_value of 1
            // becomes 1m.
            sequence.MinValue = Convert.ToDecimal(reader.GetValue(reader.GetOrdinal("minimum_value")));
            sequence.MaxValue = Convert.ToDecimal(reader.GetValue(reader.GetOrdinal("maximum_value")));
            sequence.StartWith = Convert.ToDecimal(reader.GetValue(reader.GetOrdinal("start_value")));
            sequence.IncrementBy = Convert.ToDecimal(reader.GetValue(reader.GetOrdinal("increment")));
            sequence.IsCycle = reader.GetBoolean(reader.GetOrdinal("is_cycling"));
            sequence.IsCached = reader.GetBoolean(reader.GetOrdinal("is_cached"));
            // cache_size goes through y9SL.j9Sj with default(int?) as the fallback value.
            sequence.Cache = (y9SL.j9Sj<int?>(reader, "cache_size", default(int?)));
            // model and sequence refer to the same object.
            SqlSequenceModel model = sequence;
            // The owner is looked up with User, DatabaseRole and ApplicationRole combined in one
            // type mask.
            if (!reader.IsDBNull(reader.GetOrdinal("owner")))
                model.Owner = G9SX(reader.GetString(reader.GetOrdinal("owner")), Devart.SytaTor.DbObjectType.User | Devart.SytaTor.DbObjectType.DatabaseRole | Devart.SytaTor.DbObjectType.ApplicationRole, null);
            model.DataType = f9N8(reader, "type_name", false);
            // SetSchema comes last, after every other field is filled.
            SetSchema(model, reader.GetString(reader.GetOrdinal("schema_name")));
        }
    }
}
