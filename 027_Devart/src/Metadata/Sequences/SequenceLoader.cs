/*
 * Reads one named sequence on SQL Server 2012 or later and adds it as a sequence model under its
 * schema, with its range, step, cycling and cache settings, owner and data type.
 */
namespace Metadata.Sequences
{
    using System.Data;
    using System.Runtime.CompilerServices;
    using Devart.SytaTor.DbObjectModels.SqlServer;
    using clRBOsqhlpjiLABc77D;

    internal class SequenceLoader : ObjectLoaderBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SequenceLoader(string objectName, string schemaName)
            : base("Sequence", objectName, schemaName)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetQuery(string parameter)
        {
            // Sequences are queried only from 2012 on; any earlier server throws
            // NotSupportedException.
            if (IsServer2012OrLater())
            {
                // The type join uses user_type_id, so a sequence built on a user-defined type
                // reports that type and its schema. Precision comes from the sequence row itself.
                return string.Format(
                    @"SELECT
  sq.name,
  schemas.name AS schema_name,
  p.name as owner,
  sq.start_value,
  sq.increment,
  sq.minimum_value,
  sq.maximum_value,
  sq.is_cycling,
  sq.is_cached,
  sq.cache_size,
  sq.current_value,
  tSchemas.name as type_schema_name,
  types.name as type_name,
  types.scale as type_scale,
  types.is_user_defined,
  types.max_length as type_length,
  sq.precision as type_precision
FROM 
  sys.sequences AS sq WITH (NOLOCK)
INNER JOIN sys.schemas AS schemas WITH (NOLOCK) ON schemas.schema_id = sq.schema_id
INNER JOIN sys.types AS types WITH (NOLOCK) ON types.user_type_id = sq.user_type_id
INNER JOIN sys.schemas AS tSchemas WITH (NOLOCK) ON tSchemas.schema_id = types.schema_id
LEFT JOIN sys.database_principals p WITH(NOLOCK) ON p.principal_id = sq.principal_id
WHERE sq.name = N{0} AND schemas.name = N{1}
ORDER BY schemas.name, sq.name",
                    QuoteString(GetObjectName()), QuoteString(GetSchemaName()));
            }

            throw new System.NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Read(IDataReader reader)
        {
            // start_value, increment, minimum_value and maximum_value are sql_variant columns, so
            // each is read as an object and converted to decimal. cache_size may be NULL, in which
            // case Cache stays null.
            SqlSequenceModel model = new SqlSequenceModel(new Devart.SytaTor.DbObjectModels.ObjectModelName(Context.NameConverter), GetLocation()) { Name = reader.GetString(reader.GetOrdinal("name")), MinValue = System.Convert.ToDecimal(reader.GetValue(reader.GetOrdinal("minimum_value"))), MaxValue = System.Convert.ToDecimal(reader.GetValue(reader.GetOrdinal("maximum_value"))), StartWith = System.Convert.ToDecimal(reader.GetValue(reader.GetOrdinal("start_value"))), IncrementBy = System.Convert.ToDecimal(reader.GetValue(reader.GetOrdinal("increment"))), IsCycle = reader.GetBoolean(reader.GetOrdinal("is_cycling")), IsCached = reader.GetBoolean(reader.GetOrdinal("is_cached")), Cache = ReadValue<int?>(reader, "cache_size", default(int?)) };
            SqlSequenceModel sequence = model;
            // Owner is set only when the principal join found a row, and the reference may resolve
            // to a user, a database role or an application role.
            if (!reader.IsDBNull(reader.GetOrdinal("owner")))
                sequence.Owner = CreateLocalReference(reader.GetString(reader.GetOrdinal("owner")), Devart.SytaTor.DbObjectType.User | Devart.SytaTor.DbObjectType.DatabaseRole | Devart.SytaTor.DbObjectType.ApplicationRole, null);
            sequence.DataType = ReadDataType(reader, "type_name", false);
            // The schema name is read from the row and passed along rather than set on the model.
            AddSchemaObject(sequence, reader.GetString(reader.GetOrdinal("schema_name")), null);
        }
    }
}
