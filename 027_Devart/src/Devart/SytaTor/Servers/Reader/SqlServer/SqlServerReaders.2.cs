/*
 * Fetches one DML trigger, chosen by trigger name and schema, and turns each returned row into a
 * SqlTriggerModel attached to its schema. GetQuery picks one of three SQL texts: a
 * sysobjects-based query for older metadata, a sys.triggers query for Azure, and a sys.triggers
 * query that also joins assembly modules for other servers on the 2008 provider. Read then maps
 * the columns that all three texts share onto the model, links the model to its parent table or
 * view, and folds the insert, update and delete flags into its execution events.
 */
using System;
using System.Data;

using Devart.SytaTor;
using Devart.SytaTor.Repository;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace Devart.SytaTor.Servers.Reader.SqlServer
{
  partial class SqlServerReaders
  {
    /// <summary>
    /// Reads DML trigger metadata for a single trigger, identified by the ObjectName and SchemaName
    /// of this reader.
    /// </summary>
    internal class DmlTriggerModelReader : ModelReaderBase
    {
      public DmlTriggerModelReader(string server, string database)
        : base("DmlTriggers", server, database)
      {
      }

      /// <summary>
      /// Placeholder {0} takes the allowed parent types, {1} takes the trigger name and {2} takes
      /// the schema name. The N prefix in each template marks the substituted literal as a Unicode
      /// string.
      /// </summary>
      public override string GetQuery(string objectName)
      {
        // This is the legacy text, used when SqlServerMetadataProvider2008 is off. Dates,
        // definition and execute_as come back as NULL here, so every variant returns the same
        // column names. Only the first syscomments chunk (colid = 1) is joined.
        string query = @"SELECT
  st.name AS schema_name,
  t.name AS trigger_name,
  po.name AS parent_object_name,
  po.type AS parent_object_type,
  t.parent_obj AS parent_id,
  NULL AS create_date,
  NULL AS modify_date,
  t.id AS object_id,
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
  LEFT JOIN (SELECT id, CAST(text AS varchar(4000)) AS text, colid FROM dbo.syscomments WITH (NOLOCK) WHERE colid = 1) AS c ON t.id = c.id
WHERE t.type = 'TR' AND t.name = N{1} AND st.name = N{2}
ORDER BY st.name, t.name, c.colid";

        // Newer servers expose sys.triggers, which replaces the legacy text.
        if (SqlServerMetadataProvider2008)
        {
          // The Azure text reports encrypted when a 'TR' trigger has no visible definition, and it
          // returns assembly_name as NULL.
          if (IsAzureServerType)
          {
            query = @"SELECT
  schemas.name AS schema_name,
  triggers.name AS trigger_name,
  objects.name AS parent_object_name,
  RTRIM(objects.type) AS parent_object_type,
  triggers.parent_id AS parent_id,
  triggers.create_date AS create_date,
  triggers.modify_date AS modify_date,
  triggers.parent_class AS parent_class,
  triggers.object_id,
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
WHERE RTRIM(objects.type) IN ({0}) AND parent_class = 1 AND triggers.name = N{1} AND schemas.name = N{2}
ORDER BY schema_name, trigger_name";
          }
          else
          {
            // Here sql_modules is joined only for T-SQL triggers ('TR') and assembly_modules only
            // for 'TA' triggers. Execute-as therefore comes from whichever of the two matched.
            query = @"SELECT
      SCHEMA_NAME(o.schema_id) AS schema_name
    , t.name AS trigger_name
    , o.name AS parent_object_name
    , RTRIM(o.type) AS parent_object_type
    , t.parent_id
    , t.create_date
    , t.modify_date
    , t.parent_class
    , t.type
    , t.object_id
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
WHERE RTRIM(o.type) IN ({0}) AND parent_class = 1 AND t.name = N{1} AND SCHEMA_NAME(o.schema_id) = N{2}
ORDER BY schema_name, trigger_name";
          }
        }

        // RTRIM in the templates strips the padding from the char type codes so they compare equal
        // to the list built from Table | View. That list limits parents to tables and views.
        query = String.Format(query, ModelReaderBase.FromObjectType(DbObjectType.Table | DbObjectType.View), EscapeLiteral(ObjectName), EscapeLiteral(SchemaName));
        return query;
      }

      /// <summary>
      /// Maps one result row to a trigger model and registers it under its schema.
      /// </summary>
      public override void Read(IDataReader reader)
      {
        string schema = reader.GetString(reader.GetOrdinal("schema_name"));
        var model = new SqlTriggerModel(new ObjectModelName(Context.NameConverter), CreateObjectReference());

        // ReadTrigger fills the fields shared by the trigger readers before the parent and event
        // details are added here.
        ReadTrigger(model, reader, NullResourceManager);

        var parentName = reader.GetString(reader.GetOrdinal("parent_object_name"));
        // Converts the trimmed type code of the parent into a DbObjectType, so the reference below
        // points at a table or a view.
        DbObjectType parentObjectType = ModelReaderBase.ToObjectType(reader.GetString(reader.GetOrdinal("parent_object_type")), true);
        model.Target = CreateReference(schema, parentName, parentObjectType, "TargetObject");
        // Stores the server object id under property key 255. A NULL id becomes -1.
        model.Properties.SetProperty<long>(255, reader.GetNullable<Int32>("object_id", -1));

        // Starts from the events ReadTrigger already set, so the flags below are added to those
        // events and never clear them.
        var evt = (SqlTriggerEvent)model.ExecutionEvents;
        // OBJECTPROPERTY returns 1 for true, and NULL defaults to 0 here, so only an exact 1 sets
        // a flag. For example, ins_event = 1, upd_event = 0 and del_event = 1 add Insert | Delete.
        if (reader.GetNullable<Int32>("ins_event", 0) == 1)
          evt |= SqlTriggerEvent.Insert;
        if (reader.GetNullable<Int32>("upd_event", 0) == 1)
          evt |= SqlTriggerEvent.Update;
        if (reader.GetNullable<Int32>("del_event", 0) == 1)
          evt |= SqlTriggerEvent.Delete;
        model.ExecutionEvents = (TriggerEvent)evt;

        // The trigger is attached to its schema rather than to its parent table. The parent is
        // kept only as the Target reference.
        AddModel(model, schema, DbObjectType.Schema);
      }
    }
  }
}
