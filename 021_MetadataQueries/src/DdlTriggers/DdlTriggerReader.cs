/*
 * Reads database-level DDL triggers (parent_class = 0) into trigger models whose parent is the
 * database. GetQuery picks an Azure query or a 2005-or-later query, and throws
 * NotSupportedException for older servers. Read builds one model per result row, fills it through
 * the shared ReadTriggerData helper and links it to the database.
 */
namespace DdlTriggers
{
    using System;
    using System.Data;
    using System.Runtime.CompilerServices;
    using Devart.SytaTor.DbObjectModels.SqlServer;
    using Devart.SytaTor.DbObjectModels;
    using MetadataQueries.Base;

    internal class DdlTriggerReader : DatabaseChildQuery
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DdlTriggerReader()
            : base("DdlTriggers")
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetQuery(string schema)
        {
            // The Azure branch is tested first. Its query joins no assembly modules, so
            // assembly_name is a NULL column, assembly_class and assembly_method are absent, and
            // the execute-as principal comes only from sql_modules.
            if (this.IsAzure())
            {
                return @"SELECT
  t.name AS trigger_name,
  t.create_date AS create_date,
  t.modify_date AS modify_date,
  t.parent_class AS parent_class,
  RTRIM(t.type) AS type,
  CASE WHEN t.type = 'TR' THEN sm.definition ELSE NULL END AS trigger_definition,
  CASE WHEN t.type = 'TR' AND sm.definition IS NULL THEN CAST(1 AS bit) ELSE CAST(0 AS bit) END AS encrypted,
  NULL AS assembly_name,
  sm.execute_as_principal_id,
  sm.uses_quoted_identifier AS uses_quoted_identifier,
  sm.uses_ansi_nulls AS uses_ansi_nulls,
  t.is_disabled as is_disabled,
  t.is_instead_of_trigger AS is_instead_of_trigger,
  t.is_not_for_replication AS is_not_for_replication,
  principals.name AS execute_as,
  OBJECTPROPERTY(t.object_id, 'ExecIsAfterTrigger') AS after_tr
FROM sys.triggers AS t WITH(NOLOCK)
  LEFT JOIN sys.sql_modules AS sm WITH(NOLOCK) ON t.object_id = sm.object_id
  LEFT JOIN sys.database_principals AS principals WITH(NOLOCK) ON principals.principal_id = sm.execute_as_principal_id
WHERE parent_class = 0
ORDER BY trigger_name";
            }

            if (this.Is2005OrLater())
            {
                // Definitions are kept only for 'TR' triggers and assembly details only for 'TA'
                // triggers. A 'TR' trigger with a NULL definition is flagged encrypted, while a
                // 'TA' trigger never is. The principal join matches either module's execute-as id,
                // so execute_as names the principal from whichever module supplied it.
                return @"SELECT
  t.name AS trigger_name,
  t.create_date AS create_date,
  t.modify_date AS modify_date,
  t.parent_class AS parent_class,
  RTRIM(t.type) AS type,
  CASE WHEN t.type = 'TR' THEN sm.definition ELSE NULL END AS trigger_definition,
  CASE WHEN t.type = 'TR' AND sm.definition IS NULL THEN CAST(1 AS bit) ELSE CAST(0 AS bit) END AS encrypted,
  CASE WHEN t.type = 'TA' THEN am.assembly_class ELSE NULL END AS assembly_class,
  CASE WHEN t.type = 'TA' THEN am.assembly_method ELSE NULL END AS assembly_method,
  CASE WHEN t.type = 'TA' THEN assemblies.name ELSE NULL END AS assembly_name,
  CASE WHEN t.type = 'TA' THEN am.execute_as_principal_id ELSE sm.execute_as_principal_id END AS execute_as_principal_id,
  sm.uses_quoted_identifier AS uses_quoted_identifier,
  sm.uses_ansi_nulls AS uses_ansi_nulls,
  t.is_disabled as is_disabled,
  t.is_instead_of_trigger AS is_instead_of_trigger,
  t.is_not_for_replication AS is_not_for_replication,
  principals.name AS execute_as,
  OBJECTPROPERTY(t.object_id, 'ExecIsAfterTrigger') AS after_tr
FROM sys.triggers AS t WITH(NOLOCK)
  LEFT JOIN sys.sql_modules AS sm WITH(NOLOCK) ON t.object_id = sm.object_id
  LEFT JOIN sys.assembly_modules AS am WITH(NOLOCK) ON t.object_id = am.object_id
  LEFT JOIN sys.assemblies AS assemblies WITH(NOLOCK) ON assemblies.assembly_id = am.assembly_id
  LEFT JOIN sys.database_principals AS principals WITH(NOLOCK) ON principals.principal_id = sm.execute_as_principal_id OR principals.principal_id = am.execute_as_principal_id
WHERE parent_class = 0
ORDER BY trigger_name";
            }

            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Read(IDataReader reader)
        {
            // A fresh model is created for each row, and ReadTriggerData fills it from the current
            // row, passing the handler from GetErrorHandler.
            Devart.SytaTor.DbObjectModels.SqlServer.SqlTriggerModel trigger = new Devart.SytaTor.DbObjectModels.SqlServer.SqlTriggerModel(new ObjectModelName(this.Context.NameConverter), this.GetTypeMap());

            this.ReadTriggerData(trigger, reader, this.GetErrorHandler());

            // Attaches the trigger to the database rather than to a schema, matching the
            // parent_class = 0 filter in both queries.
            this.SetDatabaseParent(trigger, Devart.SytaTor.DbObjectType.Database);
        }
    }
}
