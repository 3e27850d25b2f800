/*
 * Attaches event type names to event notification models that another query has already loaded.
 * The constructor flag chooses the server or the current database. BeforeFetch fetches the
 * matching notification collection, so it must run before Read. Each row then finds its
 * notification by name and appends type_desc to its Events.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;

namespace EventNotificationEvents
{
    internal class EventNotificationEventsLoader : CollectionQueryBase
    {
        /// <summary>
        /// Search position kept across rows and passed by ref to FindModelByName. Both queries
        /// order by obj_id, so the rows of one notification arrive together.
        /// </summary>
        int lastIndex;
        IDescribeModelCollection notifications = null;
        bool isServer = false;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventNotificationEventsLoader(bool server)
            : base(DbObjectType.ToString(server ? DbObjectType.Server : DbObjectType.Database, true) + "EventNotificationEvents")
        {
            isServer = server;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void BeforeFetch()
        {
            base.BeforeFetch();

            notifications = Context.GetCollection(this, DbObjectType.EventNotification | (isServer ? DbObjectType.Server : DbObjectType.Database));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetQuery(string version)
        {
            if (!IsAzure() && Is2005())
            {
                if (!isServer)
                {
                    return
@"SELECT
  e.object_id,
  en.name,
  en.object_id as obj_id,
  e.type_desc
FROM sys.events AS e WITH(NOLOCK)
LEFT JOIN sys.event_notifications AS en WITH(NOLOCK)
  ON en.object_id = e.object_id
WHERE e.is_trigger_event = 0
ORDER BY obj_id";
                }

                return
@"SELECT 
  e.object_id,
  en.name,
  en.object_id as obj_id,
  e.type_desc
FROM sys.server_events e 
LEFT JOIN sys.server_event_notifications en
  ON e.object_id = en.object_id
WHERE en.object_id IS NOT NULL
ORDER BY obj_id";
            }

            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Read(IDataReader r)
        {
            // The database query's LEFT JOIN also returns events that have no notification. Those
            // rows have a NULL name and are skipped here, while the server query filters them out
            // in SQL.
            if (r.IsDBNull(r.GetOrdinal("name")))
                return;
            var model = (SqlEventNotificationModel)DataReaderHelper.FindModelByName(notifications, r.GetString(r.GetOrdinal("name")), ref lastIndex);
            model.Events.Add(r.GetString(r.GetOrdinal("type_desc")));
        }
    }
}
