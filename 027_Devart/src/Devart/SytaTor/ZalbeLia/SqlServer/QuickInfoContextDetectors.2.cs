/*
 * Reads the first/last firing order of one trigger on a table or view, named by Referee, into its
 * SqlTriggerModel. GetQuery chooses between two SQL texts by IsOrder2008. The catalog-view text
 * returns one row per trigger event. The older sysobjects text returns one row per trigger, with
 * separate flags for insert, update and delete. Read runs for each row, looks up the trigger under
 * that name and schema, and fills its TriggerOrders dictionary keyed by event; a row is ignored
 * when GetDbObject does not return a SqlTriggerModel for it.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Text;
using Devart.Common.Dml;
using Devart.Data;
using Devart.SytaTor;
using Devart.SytaTor.Common.SqlServer;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Interfaces;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.SqlServer;
using Devart.SytaTor.Resources.SqlServer;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Context;
using Devart.SytaTor.ZalbeLia.SqlServer;
using Devart.SytaTor.Utils;
using Devart.Shell;
using SysDbType = System.Data.DbType;
using SqlDbType = System.Data.SqlDbType;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  partial class QuickInfoContextDetectors
  {
    #region Classes (1)

    /// <summary>
    /// Query for detection of trigger definition
    /// </summary>
    private sealed class TriggersOrderQuickInfoDetector : CommonSchemaObjectContext
    {
      #region Constructors (1)

      /// <summary>
      /// Initializes a new instance of the <see cref="TriggersOrderQuickInfoDetector"/> class.
      /// </summary>
      public TriggersOrderQuickInfoDetector(string name, string referee)
        : base(DbObjectType.Schema | DbObjectType.Trigger, "TriggersOrder", name, referee)
      {
      }

      #endregion Constructors

      #region Methods (2)

      // Public methods (2) 

      /// <summary>
      /// Gets the query.
      /// </summary>
      /// <param name="name">The name.</param>
      /// <returns></returns>
      public override string GetQuery(string name)
      {
        // {0} is the list MakeList builds for tables and views, so only triggers whose parent is
        // one of those match. {1} and {2} are the trigger name and schema taken from Referee; the
        // N prefix before each means they must come out as quoted string literals. In the first
        // text, parent_class = 1 keeps object-level triggers and leaves out database-level ones.
        return string.Format(IsOrder2008 ? @"SELECT
  schemas.name AS schema_name,
  triggers.name AS trigger_name,
  trigger_events.type_desc AS event_type,
  trigger_events.is_first AS is_first,
  trigger_events.is_last AS is_last
FROM sys.triggers as triggers WITH (NOLOCK)
  INNER JOIN sys.trigger_events as trigger_events WITH(NOLOCK)
    ON triggers.object_id = trigger_events.object_id
  INNER JOIN sys.objects AS objects WITH(NOLOCK)
    ON objects.object_id = triggers.parent_id
  INNER JOIN sys.schemas AS schemas WITH(NOLOCK)
    ON schemas.schema_id = objects.schema_id
WHERE
  RTRIM(objects.type) IN ({0}) AND parent_class = 1 AND triggers.name = N{1} AND schemas.name = N{2}
ORDER BY schemas.name, triggers.name" : @"SELECT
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
  objects.type = 'TR' AND RTRIM(owners.type) IN ({0}) AND objects.name = N{1} AND users.name = N{2}
ORDER BY users.name, objects.name",
          MakeList(DbObjectType.Table | DbObjectType.View),
          NameStr(Referee),
          SchemaStr(Referee));
      }

      /// <summary>
      /// Reads the current row.
      /// </summary>
      /// <param name="reader">The reader.</param>
      public override void Read(System.Data.IDataReader reader)
      {
        // Both queries alias their columns to schema_name and trigger_name so this code serves
        // either result. In the older query, trigger_name comes from the trigger's own row,
        // objects.name.
        string schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
        string triggerName = reader.GetString(reader.GetOrdinal("trigger_name"));

        // The as cast gives null both when nothing is found and when the found object is some
        // other model type.
        SqlTriggerModel trigger = GetDbObject(triggerName, schemaName) as SqlTriggerModel;

        if (trigger == null)
          return;

        // The dictionary is created only when missing and is reused afterwards, because the newer
        // query delivers one row per event and each row must add to the same dictionary rather
        // than replace it.
        var orders = trigger.TriggerOrders;
        if (orders == null)
          trigger.TriggerOrders = orders = new System.Collections.Generic.Dictionary<SqlTriggerEvent, TriggerOrder>();

        if (IsOrder2008)
        {
          var eventType = SqlTriggerEvent.FromString(reader.GetString(reader.GetOrdinal("event_type")));
          // Indexer assignment overwrites an entry already present for that event instead of
          // throwing, as Add would.
          orders[eventType] = Parse(reader, "is_first", "is_last");
        }
        else
        {
          // The older query packs all three events into one row, and an entry is added only for
          // events the trigger fires on, each parsed from its own first/last pair. For a trigger
          // on insert and delete, is_insert and is_delete are set and is_update is not, so the
          // dictionary gets Insert and Delete entries.
          if (reader.GetBoolean(reader.GetOrdinal("is_insert")))
            orders[SqlTriggerEvent.Insert] = Parse(reader, "is_first_insert", "is_last_insert");

          if (reader.GetBoolean(reader.GetOrdinal("is_update")))
            orders[SqlTriggerEvent.Update] = Parse(reader, "is_first_update", "is_last_update");

          if (reader.GetBoolean(reader.GetOrdinal("is_delete")))
            orders[SqlTriggerEvent.Delete] = Parse(reader, "is_first_delete", "is_last_delete");
        }
      }

      #endregion Methods
    }

    #endregion Classes
  }
}
