/*
 * Builds event notification models for the server or the current database, as chosen by the
 * constructor flag. BeforeFetch caches the database and server root models, which Read needs to
 * set a notification's parent, so it must run first. GetQuery returns one of two queries that
 * share column aliases, and it refuses Azure and servers where Is2005 is false. Read fills the
 * model, picks its parent from parent_class and adds it under the Server or Database collection.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;

namespace EventNotifications
{
    internal class EventNotificationLoader : CollectionQueryBase
    {
        IDbObjectModel databaseModel = null;
        IDbObjectModel serverModel = null;
        bool isServer = false;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventNotificationLoader(bool server)
            : base(DbObjectType.ToString(server ? DbObjectType.Server : DbObjectType.Database, true) + nameof(DbObjectType.EventNotification))
        {
            isServer = server;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void BeforeFetch()
        {
            base.BeforeFetch();

            databaseModel = Context.GetRootModel(DbObjectType.Database);
            serverModel = Context.GetRootModel(DbObjectType.Server);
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
  s.name as schema_name,
  en.object_id as obj_id,
  q.name as queue_name,
  en.name,
  en.parent_id,
  en.parent_class,
  en.service_name,
  en.broker_instance,
  CASE WHEN en.creator_sid IS NULL THEN CAST(0 AS bit) ELSE CAST(1 AS bit) END AS Fan_in
FROM sys.event_notifications AS en WITH(NOLOCK)
LEFT JOIN sys.service_queues q ON q.object_id = en.parent_id
LEFT JOIN sys.schemas s ON q.schema_id = s.schema_id
ORDER BY obj_id";
                }

                // The server query selects NULL as queue_name and has no schema_name column. Only
                // the parent_class 1 branch reads those columns.
                return
@"SELECT
  en.object_id as obj_id,
  NULL as queue_name, 
  en.name,
  en.parent_id,
  en.parent_class,
  en.service_name,
  en.broker_instance,
  CASE WHEN en.creator_sid IS NULL THEN CAST(0 AS bit) ELSE CAST(1 AS bit) END AS Fan_in
FROM sys.server_event_notifications AS en WITH(NOLOCK)
ORDER BY obj_id";
            }

            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Read(IDataReader r)
        {
            var model = new SqlEventNotificationModel(new ObjectModelName(Context.NameConverter), GetModelContext())
            {
                Name = r.GetString(r.GetOrdinal("name")),
                WithFanIn = r.GetBoolean(r.GetOrdinal("Fan_in")),
                BrokerService = r.GetString(r.GetOrdinal("service_name")),
                BrokerInstance = r.GetString(r.GetOrdinal("broker_instance")),
            };

            // parent_class picks the parent. 0 binds to the database root model, 1 to the queue
            // named by schema_name and queue_name, and 100 to the server root model. Any other
            // value leaves Parent unset.
            int parentClass = r.GetInt32(r.GetOrdinal("parent_class"));
            if (parentClass == 0)
            {
                model.Parent = CreateReference(databaseModel.Name, DbObjectType.Database, nameof(model.Parent));
                // Only database-level notifications get RootUID and ParentUID, and both are set to
                // the database model's UID.
                model.RootUID = model.ParentUID = databaseModel.UID;
            }
            else if (parentClass == 1/*QUEUE*/)
            {
                model.Parent = CreateSchemaReference(r.GetString(r.GetOrdinal("schema_name")),
                    r.GetString(r.GetOrdinal("queue_name")),
                    DbObjectType.Queue, null);
            }
            else if (parentClass == 100/*SERVER*/)
            {
                // The server parent reference is built directly from the cached serverModel and
                // holds the object itself, rather than going through CreateReference.
                model.Parent = new DbObjectReference()
                {
                    Name = serverModel.Name,
                    Type = serverModel.Type,
                    Object = serverModel,
                };
            }

            AddModel(model, isServer ? DbObjectType.Server : DbObjectType.Database);
        }
    }
}
