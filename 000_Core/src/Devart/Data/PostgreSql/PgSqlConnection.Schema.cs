using System;
using System.Data;
using System.Data.Common;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// The connection's metadata collections (GetSchema), which no file of the provider holds; written from their
  /// callers: the function call's parameters ("Arguments": Name, DataTypeOID, DataType, Direction), the composite
  /// types ("Types": schema, name, oid; "CompositeTypeAttributes": name, oid, typetype, columnlength, typelength) and
  /// the schema list ("Schemas": name, nsptyp, 2 for a user's schema) and the tables that the provider's collection
  /// names list ("Tables": schema, name). A restriction is a LIKE pattern; null or a
  /// missing one matches all.
  /// </summary>
  internal partial class PgSqlConnection
  {
    static readonly string[][] SchemaQueries =
    {
      new[] { "Schemas", "SELECT n.nspname AS name, CASE WHEN n.nspname LIKE 'pg\\_%' OR n.nspname = 'information_schema' THEN 1 ELSE 2 END AS nsptyp FROM pg_namespace n WHERE n.nspname LIKE :r0 ORDER BY 1" },
      new[] { "Tables", "SELECT t.table_schema AS schema, t.table_name AS name FROM information_schema.tables t WHERE t.table_type = 'BASE TABLE' AND t.table_schema LIKE :r0 AND t.table_name LIKE :r1 ORDER BY 1, 2" },
      new[] { "Types", "SELECT n.nspname AS schema, t.typname AS name, t.oid::int AS oid FROM pg_type t JOIN pg_namespace n ON n.oid = t.typnamespace JOIN pg_roles o ON o.oid = t.typowner " +
        "WHERE n.nspname LIKE :r0 AND t.typname LIKE :r1 AND o.rolname LIKE :r2 AND t.typtype::text LIKE :r3 AND t.oid::text LIKE :r4 ORDER BY 1, 2" },
      new[] { "CompositeTypeAttributes", "SELECT a.attname AS name, a.atttypid::int AS oid, CASE at.typtype WHEN 'c' THEN 'composite' ELSE 'base' END AS typetype, a.atttypmod AS columnlength, at.typlen::int AS typelength " +
        "FROM pg_type t JOIN pg_namespace n ON n.oid = t.typnamespace JOIN pg_attribute a ON a.attrelid = t.typrelid JOIN pg_type at ON at.oid = a.atttypid " +
        "WHERE t.typname LIKE :r0 AND n.nspname LIKE :r1 AND t.oid::text LIKE :r2 AND a.attnum > 0 AND NOT a.attisdropped ORDER BY a.attnum" },
      new[] { "Arguments", "SELECT coalesce(a.name, '') AS \"Name\", a.typ::int AS \"DataTypeOID\", format_type(a.typ, NULL) AS \"DataType\", " +
        "CASE a.mode WHEN 'o' THEN 'OUT' WHEN 'b' THEN 'INOUT' WHEN 't' THEN 'TABLE' ELSE 'IN' END AS \"Direction\" " +
        "FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace JOIN pg_roles o ON o.oid = p.proowner JOIN pg_type r ON r.oid = p.prorettype, " +
        "unnest(coalesce(p.proallargtypes, p.proargtypes::oid[]), p.proargmodes, p.proargnames) WITH ORDINALITY AS a(typ, mode, name, pos) " +
        "WHERE a.typ IS NOT NULL AND n.nspname LIKE :r0 AND p.proname LIKE :r1 AND o.rolname LIKE :r2 AND r.typname LIKE :r3 AND p.oid::text LIKE :r4 ORDER BY a.pos" },
    };

    public override DataTable GetSchema(string collectionName)
    {
      return GetSchema(collectionName, null);
    }

    public override DataTable GetSchema(string collectionName, string[] restrictionValues)
    {
      foreach (string[] query in SchemaQueries)
      {
        if (!string.Equals(query[0], collectionName, StringComparison.OrdinalIgnoreCase))
          continue;
        using (PgSqlCommand command = new PgSqlCommand(query[1], this))
        {
          for (int i = 0; query[1].Contains(":r" + i); i++)
            command.Parameters.Add(new PgSqlParameter("r" + i, restrictionValues != null && i < restrictionValues.Length && restrictionValues[i] != null ? restrictionValues[i] : "%"));
          DataTable table = new DataTable(query[0]);
          using (DbDataReader reader = command.ExecuteReader())
          {
            for (int i = 0; i < reader.FieldCount; i++)
              table.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
            object[] values = new object[reader.FieldCount];
            while (reader.Read())
            {
              reader.GetValues(values);
              table.Rows.Add(values);
            }
          }
          return table;
        }
      }
      throw new ArgumentException("The collection " + collectionName + " is not defined.", "collectionName");
    }
  }
}
