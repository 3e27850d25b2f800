/*
 * Reads table and view triggers into trigger models parented to their schema, each pointing at the
 * table or view it fires on. GetQuery chooses among three queries: a legacy sysobjects query, an
 * Azure sys.triggers query and a non-Azure sys.triggers query. It fills each query's {0} with the
 * catalog type codes for tables and views. Read fills the model through ReadTriggerData, resolves
 * the parent object as a reference and merges the insert, update and delete flags into
 * ExecutionEvents.
 */
namespace DmlTriggers
{
    using System.Collections.Generic;
    using System.Data;
    using System.Text;
    using Devart.SytaTor.DbObjectModels.SqlServer;
    using Devart.SytaTor.DbObjectModels;

    using System.Runtime.CompilerServices;

    internal class DmlTriggerReader : ObjectReaderBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DmlTriggerReader()
            : base("DmlTriggers")
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetQuery(string schema)
        {
            // Fallback for servers before 2005. Columns the old catalog lacks (dates, definition,
            // execute_as) come back as NULL, and parent_class is fixed at 1, all under the same
            // aliases the newer queries use. Most flags come from OBJECTPROPERTY. Only parent
            // objects whose type is in {0} and whose status is positive are joined.
            string triggerQuery = @"SELECT
  st.name AS schema_name,
  t.name AS trigger_name,
  po.name AS parent_object_name,
  po.type AS parent_object_type,
  t.parent_obj AS parent_id,
  NULL AS create_date,
  NULL AS modify_date,
  CAST(1 AS tinyint) AS parent_class,
  t.type,
  NULL AS trigger_definition,
  NULL AS execute_as,
  OBJECTPROPERTY(t.id, 'ExecIsTriggerDisabled') AS is_disabled,
  OBJECTPROPERTY(t.id, 'ExecIsTriggerNotForRepl') AS is_not_for_replication,
  OBJECTPROPERTY(t.id, 'ExecIsInsteadOfTrigger') AS is_instead_of_trigger,
  OBJECTPROPERTY(t.id, 'ExecIsDeleteTrigger') AS del_event,
  OBJECTPROPERTY(t.id, 'ExecIsInsertTrigger') AS ins_event,
  OBJECTPROPERTY(t.id, 'ExecIsUpdateTrigger') AS upd_event,
  OBJECTPROPERTY(t.id, 'ExecIsAfterTrigger') AS after_tr,
  OBJECTPROPERTY(t.id, 'IsEncrypted') AS encrypted,
  CAST(COALESCE(OBJECTPROPERTYEX(t.id, 'IsQuotedIdentOn'),1) AS bit) AS uses_quoted_identifier,
  CAST(OBJECTPROPERTY(t.id, 'ExecIsAnsiNullsOn') AS bit) AS uses_ansi_nulls,
  t.uid AS principal_id
FROM dbo.sysobjects AS t WITH(NOLOCK)
  INNER JOIN dbo.sysusers AS st WITH(NOLOCK) ON t.uid = st.uid
  INNER JOIN (SELECT * FROM dbo.sysobjects WITH(NOLOCK) 
              WHERE RTRIM(type) IN ({0}) AND status > 0
    ) AS po
    ON po.id = t.parent_obj
  LEFT JOIN (SELECT id, CAST(text AS varchar(4000)) AS text, colid FROM dbo.syscomments WHERE colid = 1) AS c ON t.id = c.id
WHERE t.type = 'TR'
ORDER BY st.name, t.name, c.colid";
            
            // Built for both Azure and non-Azure servers, but returned only when Is2005OrLater
            // holds; otherwise the legacy query is used.
            string dmlTriggerQuery;
            if (this.IsAzure())
            {
                // In the Azure variant, the definition is kept only for 'TR' triggers, and a 'TR'
                // trigger with a NULL definition is flagged encrypted. No assembly modules are
                // joined, so assembly_name is NULL and the execute-as principal comes only from
                // sql_modules.
                dmlTriggerQuery = @"SELECT
  schemas.name AS schema_name,
  triggers.name AS trigger_name,
  objects.name AS parent_object_name,
  RTRIM(objects.type) AS parent_object_type,
  triggers.parent_id AS parent_id,
  triggers.create_date AS create_date,
  triggers.modify_date AS modify_date,
  triggers.parent_class AS parent_class,
  RTRIM(triggers.type) AS type,
  CASE WHEN triggers.type = 'TR' THEN sql_modules.definition ELSE NULL END AS trigger_definition,
--  COALESCE(OBJECTPROPERTY(triggers.object_id, 'IsEncrypted'), CAST(0 AS bit)) encrypted,
  CASE WHEN triggers.type = 'TR' AND sql_modules.definition IS NULL THEN CAST(1 AS bit) ELSE CAST(0 AS bit) END AS encrypted, 
  NULL AS assembly_name,
  sql_modules.execute_as_principal_id,
  sql_modules.uses_quoted_identifier AS uses_quoted_identifier,
  sql_modules.uses_ansi_nulls AS uses_ansi_nulls,
  triggers.is_disabled AS is_disabled,
  triggers.is_instead_of_trigger AS is_instead_of_trigger,
  triggers.is_not_for_replication AS is_not_for_replication,
  principals.name AS execute_as,
  OBJECTPROPERTY(triggers.object_id, 'ExecIsDeleteTrigger') AS del_event,
  OBJECTPROPERTY(triggers.object_id, 'ExecIsInsertTrigger') AS ins_event,
  OBJECTPROPERTY(triggers.object_id, 'ExecIsUpdateTrigger') AS upd_event,
  OBJECTPROPERTY(triggers.object_id, 'ExecIsAfterTrigger') AS after_tr,
  objects.principal_id AS principal_id
FROM sys.triggers AS triggers WITH(NOLOCK)
  INNER JOIN sys.objects AS objects WITH(NOLOCK) ON objects.object_id = triggers.parent_id
  INNER JOIN sys.schemas AS schemas WITH(NOLOCK) ON schemas.schema_id = objects.schema_id
  LEFT JOIN sys.sql_modules AS sql_modules WITH(NOLOCK) ON sql_modules.object_id = triggers.object_id
  LEFT JOIN sys.database_principals AS principals WITH(NOLOCK) ON principals.principal_id = sql_modules.execute_as_principal_id
WHERE RTRIM(objects.type) IN ({0}) AND parent_class = 1
ORDER BY schema_name, trigger_name";
            }
            else
            {
                // Joining sql_modules only for 'TR' and assembly_modules only for 'TA' leaves
                // exactly one source non-null per trigger. ISNULL then picks the EXECUTE AS
                // principal from whichever module exists. With this join a CLR trigger always has
                // a NULL definition, so only 'TR' triggers are checked for encryption.
                dmlTriggerQuery = @"SELECT
      SCHEMA_NAME(o.schema_id) AS schema_name
    , t.name AS trigger_name
    , o.name AS parent_object_name
    , RTRIM(o.type) AS parent_object_type
    , t.parent_id
    , t.create_date
    , t.modify_date
    , t.parent_class
    , t.type
    , sm.definition AS trigger_definition
    , CAST(CASE WHEN t.type = 'TR' AND sm.definition IS NULL THEN 1 ELSE 0 END AS BIT) AS encrypted
    , am.assembly_class
    , am.assembly_method
    , a.name AS assembly_name
    , isnull(am.execute_as_principal_id, sm.execute_as_principal_id) AS execute_as_principal_id
    , sm.uses_quoted_identifier
    , sm.uses_ansi_nulls
    , t.is_disabled
    , t.is_instead_of_trigger
    , t.is_not_for_replication
    , p.name AS execute_as
    , OBJECTPROPERTY(t.object_id, 'ExecIsDeleteTrigger') AS del_event
    , OBJECTPROPERTY(t.object_id, 'ExecIsInsertTrigger') AS ins_event
    , OBJECTPROPERTY(t.object_id, 'ExecIsUpdateTrigger') AS upd_event
    , OBJECTPROPERTY(t.object_id, 'ExecIsAfterTrigger') AS after_tr
    , o.principal_id
FROM sys.triggers t WITH(NOLOCK)
JOIN sys.objects o WITH(NOLOCK) ON o.object_id = t.parent_id
LEFT JOIN sys.sql_modules sm WITH(NOLOCK) ON sm.object_id = t.object_id AND t.type = 'TR' 
LEFT JOIN sys.assembly_modules am WITH(NOLOCK) ON am.object_id = t.object_id AND t.type = 'TA'
LEFT JOIN sys.assemblies a WITH(NOLOCK) ON a.assembly_id = am.assembly_id
LEFT JOIN sys.database_principals p WITH(NOLOCK) ON p.principal_id = am.execute_as_principal_id OR p.principal_id = sm.execute_as_principal_id
WHERE RTRIM(o.type) IN ({0}) AND parent_class = 1
ORDER BY schema_name, trigger_name";
            }

            // string.Format fills {0} in whichever query applies. InControl receives Table | View,
            // so only triggers on tables and views are listed. The only braces in these queries
            // are {0}; any other brace would make the format call throw.
            if (this.Is2005OrLater())
            {
                return string.Format(dmlTriggerQuery, CollectionQueryBase.InControl(Devart.SytaTor.DbObjectType.Table | Devart.SytaTor.DbObjectType.View));
            }

            return string.Format(triggerQuery, CollectionQueryBase.InControl(Devart.SytaTor.DbObjectType.Table | Devart.SytaTor.DbObjectType.View));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Read(IDataReader reader)
        {
            // schema_name is read first and is used at the end both for the parent object lookup
            // and for the schema parent.
            string schema = reader.GetString(reader.GetOrdinal("schema_name"));
            Devart.SytaTor.DbObjectModels.SqlServer.SqlTriggerModel trigger = new Devart.SytaTor.DbObjectModels.SqlServer.SqlTriggerModel(new ObjectModelName(this.Context.NameConverter), this.GetTypeMap());

            // ReadTriggerData fills the common trigger fields from the row, passing the handler
            // from GetErrorHandler.
            this.ReadTriggerData(trigger, reader, this.GetErrorHandler());

            string parent = reader.GetString(reader.GetOrdinal("parent_object_name"));
            // The parent's catalog type code is mapped to an object type, so LookupReference can
            // resolve schema and parent name as the trigger's TargetObject reference.
            Devart.SytaTor.DbObjectType type = CollectionQueryBase.TypeFromCatalogCode(reader.GetString(reader.GetOrdinal("parent_object_type")), true);
            trigger.Target = this.LookupReference(schema, parent, type, "TargetObject");

            // Flags are added to whatever ExecutionEvents already holds and are never removed. A
            // column counts only when its value is 1, with 0 passed as the default. With ins_event
            // = 1, upd_event = 1 and del_event = 0, Insert | Update is added.
            Devart.SytaTor.DbObjectModels.SqlServer.SqlTriggerEvent ev = (Devart.SytaTor.DbObjectModels.SqlServer.SqlTriggerEvent)trigger.ExecutionEvents;
            if (DataReaderHelper.GetValueOrDefault<int>(reader, "ins_event", 0) == 1)
            {
                ev |= Devart.SytaTor.DbObjectModels.SqlServer.SqlTriggerEvent.Insert;
            }

            if (DataReaderHelper.GetValueOrDefault<int>(reader, "upd_event", 0) == 1)
            {
                ev |= Devart.SytaTor.DbObjectModels.SqlServer.SqlTriggerEvent.Update;
            }

            if (DataReaderHelper.GetValueOrDefault<int>(reader, "del_event", 0) == 1)
            {
                ev |= Devart.SytaTor.DbObjectModels.SqlServer.SqlTriggerEvent.Delete;
            }

            // The merged SqlTriggerEvent flags are cast back to TriggerEvent for storage on the
            // model.
            trigger.ExecutionEvents = (TriggerEvent)ev;

            // The trigger's parent is its schema, not the table or view; that object is held in
            // Target instead.
            this.SetSchemaAsParent(trigger, schema, Devart.SytaTor.DbObjectType.Schema);
        }
    }
}
