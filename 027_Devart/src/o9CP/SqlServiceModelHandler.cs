/*
 * Reads one service with a service_id above 65535 by name, together with its owner and the queue
 * it uses, and builds a SqlServiceModel. Read adds a reference to the queue, resolved through s9Nx
 * from the queue schema and queue name. It then passes the model and the row to Read(model,
 * reader).
 */
using System.Collections.Generic;
using System.Data;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace o9CP
{
    internal class SqlServiceModelHandler : E9O9
    {
        private string serviceName;

        public SqlServiceModelHandler(string name)
            : base("Service")
        {
            serviceName = name;
        }

        public override string GetQuery(string database)
        {
            // The owner, queue and queue schema come from LEFT JOINs. Read calls GetString on
            // queue_name and queue_schema directly, so a row needs both values to be non-null.
            return string.Format("SELECT\r\n  s.service_id,\r\n  s.name,\r\n  p.name AS owner,\r\n  q.name AS queue_name,\r\n  sc.name AS queue_schema\r\nFROM\r\n  sys.services AS s WITH(NOLOCK)\r\nLEFT JOIN sys.database_principals AS p WITH(NOLOCK)\r\n  ON p.principal_id = s.principal_id\r\nLEFT JOIN sys.service_queues AS q WITH(NOLOCK)\r\n  ON q.object_id = s.service_queue_id\r\nLEFT JOIN sys.schemas as sc WITH(NOLOCK)\r\n  ON q.schema_id = sc.schema_id\r\nWHERE\r\n  s.service_id > 65535 AND s.name = N{0}", (object)K9N2(serviceName));
        }

        public override void Read(IDataReader reader)
        {
            SqlServiceModel model = new SqlServiceModel(new ObjectModelName(Context.NameConverter), w9Ss());
            ((DbObjectModel)model).AddReference(s9Nx(reader.GetString(reader.GetOrdinal("queue_schema")), reader.GetString(reader.GetOrdinal("queue_name")), Devart.SytaTor.DbObjectType.Queue, "Queue"));
            // The queue reference is added before this call, which receives the model along with
            // the row.
            Read(model, reader);
        }
    }
}
