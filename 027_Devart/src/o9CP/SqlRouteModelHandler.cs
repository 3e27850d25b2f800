using System.Data;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace o9CP
{
    /// <summary>
    /// Builds the editor model for one Service Broker route, looked up by its exact name.
    /// </summary>
    internal class SqlRouteModelHandler : E9O9
    {
        private string routeName;

        public SqlRouteModelHandler(string name)
            : base("Route")
        {
            routeName = name;
        }

        public override string GetQuery(string database)
        {
            // The lifetime column is the number of seconds from the current UTC time to the
            // route's lifetime, or NULL when the route has none. The owner comes from a LEFT JOIN,
            // so a route with no matching principal still returns a row.
            return string.Format("SELECT\r\n  r.route_id,\r\n  r.name,\r\n  r.remote_service_name,\r\n  r.broker_instance,\r\n  DATEDIFF(\"s\", GETUTCDATE(), CAST(r.lifetime AS DATETIME)) as lifetime,\r\n  r.address,\r\n  r.mirror_address,\r\n  p.name AS owner\r\nFROM\r\n  sys.routes AS r WITH(NOLOCK)\r\nLEFT JOIN sys.database_principals as p WITH(NOLOCK)\r\n  ON p.principal_id = r.principal_id\r\nWHERE r.name = N{0}\r\nORDER BY\r\n  r.route_id", (object)K9N2(routeName));
        }

        public override void Read(IDataReader reader)
        {
            SqlRouteModel model = new SqlRouteModel(new ObjectModelName(Context.NameConverter), w9Ss());
            if (!reader.IsDBNull(reader.GetOrdinal("remote_service_name")))
            {
                model.ServiceName = reader.GetString(reader.GetOrdinal("remote_service_name"));
            }
            if (!reader.IsDBNull(reader.GetOrdinal("broker_instance")))
            {
                model.BrokerInstance = reader.GetString(reader.GetOrdinal("broker_instance"));
            }
            // Lifetime is read only when present, so a route without a lifetime keeps the model's
            // default value.
            if (!reader.IsDBNull(reader.GetOrdinal("lifetime")))
            {
                model.Lifetime = reader.GetInt32(reader.GetOrdinal("lifetime"));
            }
            model.Address = reader.GetString(reader.GetOrdinal("address"));
            if (!reader.IsDBNull(reader.GetOrdinal("mirror_address")))
            {
                model.MirrorAddress = reader.GetString(reader.GetOrdinal("mirror_address"));
            }
            // The shared Read fills in the name and owner. IsSystem must be set afterwards because
            // it compares against the name that this call assigns.
            Read(model, reader);
            ((DbObjectModel)model).IsSystem = ((DbObjectModel)model).Name == "AutoCreatedLocal";
        }
    }
}
