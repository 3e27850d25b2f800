/*
 * Loads the events of database-level triggers (parent_class = 0) for one named trigger and merges
 * them into the matching SqlTriggerModel. Each row adds its event to the trigger's ExecutionEvents
 * and records that event's first/last firing order in TriggerOrders.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace TriggerEvents
{
	internal class TriggerEventLoader : ExtendedPropertyFetcherBase
	{
		
		public TriggerEventLoader(string connectionString)
			: base("TriggersEvents", connectionString, null, new[] {DbObjectType.Trigger | DbObjectType.Database})
		{
		}

		
		public override string GetQuery(string serverVersion)
		{
			if (IsZeroCompat())
			{
				// This variant adds DISTINCT and also sorts by type_desc, so duplicate event rows
				// are removed before Read sees them.
				return string.Format(@"SELECT DISTINCT
  e.type_desc as type_desc,
  t.name AS trigger_name,
  e.is_first,
  e.is_last
FROM sys.trigger_events AS e WITH(NOLOCK)
  LEFT JOIN sys.triggers AS t WITH(NOLOCK) ON t.object_id = e.object_id
WHERE parent_class = 0 AND t.name = N{0}
ORDER BY trigger_name, type_desc", 
 EscapeString(GetObjectName()));
			}

			if (Is80Compat())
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
 EscapeString(GetObjectName()));
			}

			throw new NotSupportedException();
		}

		
		public override void Read(IDataReader dataReader)
		{
			var s = dataReader.GetString(dataReader.GetOrdinal("trigger_name"));
			var iModel = FindModel(s, Context.GetDatabaseName()) as SqlTriggerModel;
			// Rows whose trigger is not found, or is not a SqlTriggerModel, are skipped.
			if (iModel != null)
			{
				var @event = SqlTriggerEvent.FromString(dataReader.GetString(dataReader.GetOrdinal("type_desc")));
				var q = (SqlTriggerEvent) iModel.ExecutionEvents;
				// Events accumulate with |, so a trigger with two event rows ends up with both
				// events combined.
				q |= @event;
				iModel.ExecutionEvents = q;

				var dictionary = iModel.TriggerOrders;

				// The order dictionary is created on first use. The indexer assignment overwrites
				// the entry for a repeated event instead of throwing.
				if (dictionary == null)
				{
					iModel.TriggerOrders = dictionary = new Dictionary<SqlTriggerEvent, TriggerOrder>();
				}
				dictionary[@event] = ObjectLoaderBase.ReadTriggerOrder(dataReader, "is_first", "is_last");
			}
		}
	}

}
