/*
 * Adds contract references to an already loaded service model for one named service. BeforeFetch
 * loads the Service collection from Context. Read then finds the service for each row through
 * y9SL.u9Sy and adds a reference to the contract named in that row, labelled Contract.
 */
using System.Data;
using Devart.SytaTor.Repository;

namespace o9CP
{
    internal class SqlServiceContractModelHandler : M9Ni
    {
        private IDescribeModelCollection services;
        /// <summary>
        /// Passed by ref to u9Sy, so it carries over from one row to the next.
        /// </summary>
        private int serviceIndex;
        private string serviceName;

        public SqlServiceContractModelHandler(string name)
            : base("ServiceContract")
        {
            serviceName = name;
        }

        public override string GetQuery(string database)
        {
            // The query returns one row per contract the service uses, sorted by service id, then
            // contract name. Services with ids of 65535 or below are excluded.
            return string.Format("SELECT\r\n  ss.name AS service_name,\r\n  c.name AS contract_name\r\nFROM\r\n  sys.service_contract_usages AS scu WITH(NOLOCK)\r\nINNER JOIN sys.service_contracts as c WITH(NOLOCK)\r\n  ON scu.service_contract_id = c.service_contract_id\r\nLEFT JOIN sys.services AS ss WITH (NOLOCK)\r\n  ON ss.service_id = scu.service_id\r\nWHERE\r\n  scu.service_id > 65535 AND ss.name = N{0}\r\nORDER BY\r\n  scu.service_id, c.name", (object)K9N2(serviceName));
        }

        public override void BeforeFetch()
        {
            base.BeforeFetch();
            services = Context.GetCollection((IServerReader)this, Devart.SytaTor.DbObjectType.Service);
        }

        public override void Read(IDataReader reader)
        {
            // The result of u9Sy is used with no null check, so the service named in the row must
            // already be in the collection.
            y9SL.u9Sy(services, reader.GetString(reader.GetOrdinal("service_name")), ref serviceIndex).AddReference(G9SX(reader.GetString(reader.GetOrdinal("contract_name")), Devart.SytaTor.DbObjectType.Contract, "Contract"));
        }
    }
}
