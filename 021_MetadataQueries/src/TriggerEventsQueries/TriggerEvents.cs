/*
 * Reads events of database-level triggers (parent_class = 0) and merges each row into a
 * SqlTriggerModel that was already loaded and is found by name in the current database. Each event
 * is OR-ed into the trigger's ExecutionEvents. Its first/last firing order is stored under that
 * event in TriggerOrders.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

#endregion

namespace TriggerEventsQueries
{
  internal class TriggerEvents : ParameterQueryBase
  {
    public TriggerEvents()
      : base("TriggersEvents", new[] { DbObjectType.Trigger | DbObjectType.Database })
    {
    }

    public override string GetQuery(string databaseName)
    {
      // The 2008 variant adds DISTINCT and also orders by type_desc; the 2005 variant orders by
      // trigger name only.
      if (this.CheckSqlServer2008())
      {
        return 
@"SELECT DISTINCT
  e.type_desc as type_desc,
  t.name AS trigger_name,
  e.is_first,
  e.is_last
FROM sys.trigger_events AS e WITH(NOLOCK)
  LEFT JOIN sys.triggers AS t WITH(NOLOCK) ON t.object_id = e.object_id
WHERE parent_class = 0
ORDER BY trigger_name, type_desc";
      }

      if (this.CheckSqlServer2005())
      {
        return
@"SELECT
  e.type_desc,
  t.name AS trigger_name,
  e.is_first,
  e.is_last
FROM sys.trigger_events AS e WITH(NOLOCK)
  LEFT JOIN sys.triggers AS t WITH(NOLOCK) ON t.object_id = e.object_id
WHERE parent_class = 0
ORDER BY trigger_name";
      }

      throw new NotSupportedException();
    }

    public override void Read(IDataReader reader)
    {
      var triggerName = reader.GetString(reader.GetOrdinal("trigger_name"));

      var trigger = FindSqlObjectModel(triggerName, Context.GetDatabaseName()) as SqlTriggerModel;
      // Rows for triggers that have no model are ignored.
      if (trigger == null)
        return;

      var triggerEvent = SqlTriggerEvent.FromString(reader.GetString(reader.GetOrdinal("type_desc")));

      // The round trip through SqlTriggerEvent lets flags accumulate across rows. For example, an
      // Insert row followed by an Update row leaves both flags set.
      var executionEvents = (SqlTriggerEvent)((TriggerModel)trigger).ExecutionEvents;
      executionEvents |= triggerEvent;
      ((TriggerModel)trigger).ExecutionEvents = (TriggerEvent)executionEvents;

      var triggerOrders = trigger.TriggerOrders;
      // TriggerOrders also fills this dictionary, so whichever reader sees the trigger first
      // creates it.
      if (triggerOrders == null)
        trigger.TriggerOrders = triggerOrders =
          new Dictionary<SqlTriggerEvent, TriggerOrder>();

      // The indexer overwrites, so a repeated event keeps the order from its last row.
      triggerOrders[triggerEvent] = CollectionQueryBase.ReadTriggerOrder(reader, "is_first", "is_last");
    }
  }
}
