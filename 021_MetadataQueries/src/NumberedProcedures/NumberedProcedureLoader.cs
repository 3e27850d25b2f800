/*
 * Loads the extra bodies of numbered stored procedures from sys.numbered_procedures and models
 * each one as a SqlProcedureModel. Each model carries the number, the encryption flag and the
 * definition text. Its Parent points to the base procedure with the same schema and name. Rows are
 * sorted by schema, procedure name and number, so the bodies of one procedure arrive together and
 * in order.
 */
using System.Data;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using oQuQM9L337QXXlfbaKa;
using YC0ZmmLLYFtonxqY3OV;

namespace NumberedProcedures
{
  internal class NumberedProcedureLoader : SqlObjectReaderBase
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public NumberedProcedureLoader()
      : base("ProcedureNumberedBodies")
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetQuery(string filter)
    {
      // COALESCE turns a NULL from OBJECTPROPERTY into a false bit, so the encrypted column is
      // never NULL.
      if (!this.IsMsSqlAzure())
        return "SELECT\r\n  n.object_id AS object_id,\r\n  procedure_number,\r\n  definition,\r\n  s.name AS schema_name,\r\n  p.name AS procedure_name,\r\n  COALESCE(OBJECTPROPERTY(p.object_id, 'IsEncrypted'), CAST(0 AS bit)) encrypted\r\nFROM\r\n  sys.numbered_procedures AS n WITH(NOLOCK)\r\nLEFT JOIN\r\n  sys.procedures AS p WITH(NOLOCK)\r\n  ON n.object_id = p.object_id\r\nLEFT JOIN\r\n  sys.schemas AS s WITH(NOLOCK)\r\n  ON p.schema_id = s.schema_id\r\nORDER BY\r\n  schema_name,\r\n  procedure_name,\r\n  procedure_number";
      return "SELECT\r\n  n.object_id AS object_id,\r\n  procedure_number,\r\n  definition,\r\n  s.name AS schema_name,\r\n  p.name AS procedure_name,\r\n  COALESCE(OBJECTPROPERTY(p.object_id, 'IsEncrypted'), CAST(0 AS bit)) encrypted\r\nFROM\r\n  sys.numbered_procedures AS n WITH(NOLOCK)\r\nLEFT JOIN\r\n  sys.procedures AS p WITH(NOLOCK)\r\n  ON n.object_id = p.object_id\r\nLEFT JOIN\r\n  sys.schemas AS s WITH(NOLOCK)\r\n  ON p.schema_id = s.schema_id\r\nORDER BY\r\n  schema_name,\r\n  procedure_name,\r\n  procedure_number";
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Read(IDataReader reader)
    {
      SqlProcedureModel model = new SqlProcedureModel(new Devart.SytaTor.DbObjectModels.ObjectModelName(this.Context.NameConverter), this.CreateDatabaseObjectModelConnectionInfo());
      // Name and schema come from the LEFT JOINs on sys.procedures and sys.schemas. Both are read
      // with GetString, so each row must match a procedure.
      string name = reader.GetString(reader.GetOrdinal("procedure_name"));
      string schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
      ((DbObjectModel) model).Name = name;
      // Convert.ToInt32 accepts the numeric column whatever its exact integer type; a body
      // numbered 2 yields Number 2.
      model.Number = System.Convert.ToInt32(reader.GetValue(reader.GetOrdinal("procedure_number")));
      ((DbObjectModel) model).Parent = this.GetSqlObjectReference(schemaName, name, DbObjectType.Procedure, (string) null);
      ((SqlStoredRoutineModel) model).IsEncrypted = ReaderValueHelper.GetValueOrDefault<bool>(reader, "encrypted", false);
      // The definition is checked for NULL, which the catalog returns for some bodies, such as
      // encrypted ones. The text is then stored through the shared string cache from
      // GetStringCache.
      DbObjectModelExtensions.SetCachedString((IDbObjectModel) model, (byte) 2, reader.IsDBNull(reader.GetOrdinal("definition")) ? (string) null : reader.GetString(reader.GetOrdinal("definition")), this.GetStringCache());
      // Extended properties are looked up for this model as a Procedure; no inherited Read is
      // called here.
      this.FillExtendedProperties((IDbObjectModel) model, DbObjectType.Procedure);
    }
  }
}
