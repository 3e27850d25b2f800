/*
 * Reads which events a database-level trigger, named by Referee, fires on, and its first/last
 * order for each event. GetQuery builds SQL only for SQL Server 2005 and 2008/Azure and throws
 * NotSupportedException otherwise; parent_class = 0 limits both texts to triggers defined on the
 * database. Read handles one row per event, folding each event into the trigger's ExecutionEvents
 * and recording its order.
 */
using System;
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
    /// Trigger events query
    /// </summary>
    private class TriggerEvensQuickInfoDetector : DatabaseObjectContext
    {
      #region Constructors (1)

      public TriggerEvensQuickInfoDetector(string referee)
        : base("TriggersEvents", referee, null, DbObjectType.Trigger | DbObjectType.Database)
      {
      }

      #endregion Constructors

      #region Methods (2)

      // Public methods (2) 

      public override string GetQuery(string objectName)
      {
        // IsSql2005 is tested first, so its text wins if the 2008 flags are also set. It differs
        // from the 2008 text only by DISTINCT and the extra sort on type_desc.
        if (IsSql2005)
        {
          return string.Format(@"SELECT DISTINCT
  e.type_desc as type_desc,
  t.name AS trigger_name,
  e.is_first,
  e.is_last
FROM sys.trigger_events AS e WITH(NOLOCK)
  LEFT JOIN sys.triggers AS t WITH(NOLOCK) ON t.object_id = e.object_id
WHERE parent_class = 0 AND t.name = N{0}
ORDER BY trigger_name, type_desc",
            NameStr(Referee));
        }
        
        if (IsSql2008 || IsSql2008Azure)
        {
          return string.Format(@"SELECT
  e.type_desc,
  t.name AS trigger_name,
  e.is_first,
  e.is_last
FROM sys.trigger_events AS e WITH(NOLOCK)
  LEFT JOIN sys.triggers AS t WITH(NOLOCK) ON t.object_id = e.object_id
WHERE parent_class = 0 AND t.name = N{0}
ORDER BY trigger_name",
            NameStr(Referee));
        }

        throw new NotSupportedException();
      }

      public override void Read(System.Data.IDataReader reader)
      {
        // Despite its name, schemaName holds the trigger name. The second argument, which
        // TriggersOrderQuickInfoDetector fills with the schema, is the database name here because
        // database-level triggers have no schema.
        string schemaName = reader.GetString(reader.GetOrdinal("trigger_name"));
        var trigger = GetDbObject(schemaName, Context.GetDatabaseName()) as SqlTriggerModel;

        if (trigger != null)
        {
          var triggerEvent = SqlTriggerEvent.FromString(reader.GetString(reader.GetOrdinal("type_desc")));
          // Events accumulate with a bitwise OR, so bits set before this read or by earlier rows
          // are kept. For example, rows for two different events leave both bits set in
          // ExecutionEvents.
          SqlTriggerEvent events = (SqlTriggerEvent)trigger.ExecutionEvents;
          events = events | triggerEvent;
          trigger.ExecutionEvents = events;

          Dictionary<SqlTriggerEvent, TriggerOrder> orders = trigger.TriggerOrders;
          if (orders == null)
          {
            trigger.TriggerOrders = orders = new Dictionary<SqlTriggerEvent, TriggerOrder>();
          }
          orders[triggerEvent] = Parse(reader, "is_first", "is_last");
        }
      }

      #endregion Methods
    }

    #endregion Classes
  }

  
}
