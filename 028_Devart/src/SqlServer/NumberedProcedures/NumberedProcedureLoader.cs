/*
 * Loads the numbered bodies of one SQL Server procedure group, identified by procedure and schema
 * name, and turns each returned row into a SqlProcedureModel. GetQuery builds a statement filtered
 * to that name pair and ordered by procedure number. Read is then called once per row, links each
 * body to its parent procedure and hands it on through ReadInternal.
 */
using System.Data;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;

namespace SqlServer.NumberedProcedures
{
	internal class NumberedProcedureLoader : SqlLoaderBase
    {
		/// <summary>
		/// The name pair captured by the constructor; both pass through ValidateString and are
		/// placed after an N prefix in the WHERE clause.
		/// </summary>
		private string objectName;
		private string schemaName;

        public NumberedProcedureLoader(string objectName, string schemaName)
			: base("ProcedureNumberedBodies")
        {
			this.objectName = objectName;
			this.schemaName = schemaName;
        }

        public override string GetQuery(string schemaObjectTypeSelection)
        {
			if (IsSql2005OrLater())
			{
				return string.Format(@"SELECT
  n.object_id AS object_id,
  procedure_number,
  definition,
  s.name AS schema_name,
  p.name AS procedure_name,
  COALESCE(OBJECTPROPERTY(p.object_id, 'IsEncrypted'), CAST(0 AS bit)) encrypted
FROM
  sys.numbered_procedures AS n WITH(NOLOCK)
LEFT JOIN
  sys.procedures AS p WITH(NOLOCK)
  ON n.object_id = p.object_id
LEFT JOIN
  sys.schemas AS s WITH(NOLOCK)
  ON p.schema_id = s.schema_id
WHERE p.name = N{0} AND s.name = N{1}
ORDER BY
  schema_name,
  procedure_name,
  procedure_number", Context.NameConverter.ValidateString(objectName), Context.NameConverter.ValidateString(schemaName));
			}
			return string.Format(@"SELECT
  n.object_id AS object_id,
  procedure_number,
  definition,
  s.name AS schema_name,
  p.name AS procedure_name,
  COALESCE(OBJECTPROPERTY(p.object_id, 'IsEncrypted'), CAST(0 AS bit)) encrypted
FROM
  sys.numbered_procedures AS n WITH(NOLOCK)
LEFT JOIN
  sys.procedures AS p WITH(NOLOCK)
  ON n.object_id = p.object_id
LEFT JOIN
  sys.schemas AS s WITH(NOLOCK)
  ON p.schema_id = s.schema_id
WHERE p.name = N{0} AND s.name = N{1}
ORDER BY
  schema_name,
  procedure_name,
  procedure_number", Context.NameConverter.ValidateString(objectName), Context.NameConverter.ValidateString(schemaName));
        }

        public override void Read(IDataReader reader)
        {
			SqlProcedureModel procedure = new SqlProcedureModel(new ObjectModelName(Context.NameConverter), GetProviderFactory());
			string sprocName = reader.GetString(reader.GetOrdinal("procedure_name"));
			string schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
			procedure.Name = sprocName;
			// Convert.ToInt32 is used rather than GetInt32, so the value is accepted whatever
			// integral type the provider returns for procedure_number.
			procedure.Number = System.Convert.ToInt32(reader.GetValue(reader.GetOrdinal("procedure_number")));
			// The parent is the procedure object with the same name, so every numbered body hangs
			// under its group.
			procedure.Parent = SearchForObject(schemaName, sprocName, DbObjectType.Procedure, null);
			procedure.IsEncrypted = ModelHelpers.GetField<bool>(reader, "encrypted", false);
			// A DBNull definition is cached as null instead of being passed to GetString.
			procedure.SetCachedString(2, reader.IsDBNull(reader.GetOrdinal("definition")) ? null : reader.GetString(reader.GetOrdinal("definition")), GetCacheType());
			
			ReadInternal(procedure, DbObjectType.Procedure);
        }
	}
}
