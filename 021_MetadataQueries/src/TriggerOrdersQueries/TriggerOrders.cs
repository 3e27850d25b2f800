/*
 * Reads the first/last firing order of triggers on tables and views and stores it per event in
 * each SqlTriggerModel's TriggerOrders. GetQuery and Read switch on the same CheckSqlServer2005
 * check. The newer query returns one row per trigger event with event_type. The older one returns
 * one row per trigger, with insert/update/delete flags and a first/last pair for each. Read finds
 * the trigger by schema and name and skips rows without a model.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace TriggerOrdersQueries
{
  internal class TriggerOrders : ExtendedPropertyReaderBase
  {
    public TriggerOrders()
      : base(DbObjectType.Schema | DbObjectType.Trigger, "TriggersOrder")
    {
    }

    #region Overrides

    public override string GetQuery(string databaseName)
    {
      // {0} in both queries takes the type-code list that ConvertDbTypesToString builds for tables
      // and views, which limits results to triggers whose parent object is one of those types.
      return this.CheckSqlServer2005()
        ? String.Format(
@"SELECT
  schemas.name AS schema_name,
  triggers.name AS trigger_name,
  trigger_events.type_desc AS event_type,
  trigger_events.is_first AS is_first,
  trigger_events.is_last AS is_last
FROM sys.triggers as triggers
  INNER JOIN sys.trigger_events as trigger_events WITH(NOLOCK)
    ON triggers.object_id = trigger_events.object_id
  INNER JOIN sys.objects AS objects WITH(NOLOCK)
    ON objects.object_id = triggers.parent_id
  INNER JOIN sys.schemas AS schemas WITH(NOLOCK)
    ON schemas.schema_id = objects.schema_id
WHERE
  RTRIM(objects.type) IN ({0}) AND parent_class = 1
ORDER BY schemas.name, triggers.name",
CollectionQueryBase.ConvertDbTypesToString(DbObjectType.Table | DbObjectType.View))

        : String.Format(
@"SELECT
  users.name AS schema_name,
  objects.name AS trigger_name,
  OBJECTPROPERTY(objects.id, 'ExecIsInsertTrigger')      as is_insert,
  OBJECTPROPERTY(objects.id, 'ExecIsUpdateTrigger')      as is_update,
  OBJECTPROPERTY(objects.id, 'ExecIsDeleteTrigger')      as is_delete,
  OBJECTPROPERTY(objects.id, 'ExecIsFirstInsertTrigger') as is_first_insert,
  OBJECTPROPERTY(objects.id, 'ExecIsLastInsertTrigger')  as is_last_insert,
  OBJECTPROPERTY(objects.id, 'ExecIsFirstUpdateTrigger') as is_first_update,
  OBJECTPROPERTY(objects.id, 'ExecIsLastUpdateTrigger')  as is_last_update,
  OBJECTPROPERTY(objects.id, 'ExecIsFirstDeleteTrigger') as is_first_delete,
  OBJECTPROPERTY(objects.id, 'ExecIsLastDeleteTrigger')  as is_last_delete
FROM dbo.sysobjects as objects WITH(NOLOCK)
  INNER JOIN dbo.sysusers AS users WITH(NOLOCK) ON objects.uid = users.uid
  INNER JOIN dbo.sysobjects AS owners WITH(NOLOCK) ON owners.id = objects.parent_obj
WHERE
  objects.type = 'TR' AND RTRIM(owners.type) IN ({0})
ORDER BY users.name, objects.name",
CollectionQueryBase.ConvertDbTypesToString(DbObjectType.Table | DbObjectType.View));
    }

    public override void Read(IDataReader reader)
    {
      var schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
      var triggerName = reader.GetString(reader.GetOrdinal("trigger_name"));

      // The trigger model must already exist; otherwise the row is dropped.
      var trigger = FindSqlObjectModel(triggerName, schemaName) as SqlTriggerModel;
      if (trigger == null)
        return;

      var triggerOrders = trigger.TriggerOrders;
      // The dictionary is created lazily and shared with TriggerEvents, which writes into the same
      // property.
      if (triggerOrders == null)
        trigger.TriggerOrders = triggerOrders =
          new Dictionary<SqlTriggerEvent, TriggerOrder>();

      // This must match the branch taken in GetQuery, because event_type exists only in the newer
      // query and the per-event columns only in the older one.
      if (this.CheckSqlServer2005())
      {
        var sqlOrder = SqlTriggerEvent.FromString(reader.GetString(reader.GetOrdinal("event_type")));
        triggerOrders[sqlOrder] = CollectionQueryBase.ReadTriggerOrder(reader, "is_first", "is_last");
      }
      else
      {
        // One older-query row can yield up to three entries. A trigger with is_insert and
        // is_update set gets Insert and Update keys, each with its own first/last pair, and events
        // whose flag is false get no entry.
        if (reader.GetBoolean(reader.GetOrdinal("is_insert")))
          triggerOrders[SqlTriggerEvent.Insert] = CollectionQueryBase.ReadTriggerOrder(reader, "is_first_insert", "is_last_insert");

        if (reader.GetBoolean(reader.GetOrdinal("is_update")))
          triggerOrders[SqlTriggerEvent.Update] = CollectionQueryBase.ReadTriggerOrder(reader, "is_first_update", "is_last_update");

        if (reader.GetBoolean(reader.GetOrdinal("is_delete")))
          triggerOrders[SqlTriggerEvent.Delete] = CollectionQueryBase.ReadTriggerOrder(reader, "is_first_delete", "is_last_delete");
      }
    }

    #endregion
  }
}
