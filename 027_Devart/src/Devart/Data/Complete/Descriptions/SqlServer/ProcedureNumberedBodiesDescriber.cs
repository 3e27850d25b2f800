/*
 * Reads the numbered bodies of one procedure, each as a procedure model carrying its number,
 * encryption flag and definition text. These models are registered as extensions of that
 * procedure. GetQuery picks between two query texts by IsNewServerVersion; both filter on
 * procedure {0} and schema {1} and sort by procedure_number.
 */
using System.Collections.Generic;
using System.Data;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace Devart.Data.Complete.Descriptions.SqlServer
{
	internal class ProcedureNumberedBodiesDescriber : ObjectDescriber
	{
		private readonly string procedureName;
		private readonly string schemaName;

		public ProcedureNumberedBodiesDescriber(string procedureName, string schemaName)
			: base("ProcedureNumberedBodies")
		{
			this.procedureName = procedureName;
			this.schemaName = schemaName;
		}

		public override string GetQuery(string database)
		{
			// The placeholders take the procedure name, then the schema. COALESCE turns a NULL
			// IsEncrypted result into bit 0.
			return string.Format(IsNewServerVersion()
				? @"SELECT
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
  procedure_number"
				: @"SELECT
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
  procedure_number",
	TrimName(procedureName), TrimName(schemaName));
		}

		public override void Read(IDataReader reader)
		{
			var desc = new SqlProcedureModel(new ObjectModelName(Context.NameConverter), GetDescription());
			var procName = reader.GetString(reader.GetOrdinal("procedure_name"));
			var schName = reader.GetString(reader.GetOrdinal("schema_name"));
			desc.Name = procName;
			// A missing number defaults to 0, and a missing encrypted flag defaults to false.
			desc.Number = DescriberHelper.GetValueOrDefault(reader, "procedure_number", 0);
			// Each body keeps the base procedure's name and points to it by schema and name. So
			// all numbered bodies of dbo.P, e.g. numbers 1 and 2, share that parent.
			desc.Parent = GetIdentifierModel(schName, procName, DbObjectType.Procedure);
			desc.IsEncrypted = DescriberHelper.GetValueOrDefault(reader, "encrypted", false);
			// Slot 2 of the description cache holds the body text; an encrypted body's definition
			// is NULL and gives no text.
			desc.SetCachedString(2, DescriberHelper.GetValueOrDefault<string>(reader, "definition", null), GetDescriptionCache());

			// Registered as extending a Procedure, not as a separate object.
			AddExtendingModel(desc, DbObjectType.Procedure);
		}
	}
}
