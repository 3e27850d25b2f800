/*
 * Loads the contracts used by one named service and attaches each one as a Contract reference to
 * that service's model. BeforeFetch must run first to fetch the service collection that Read
 * searches.
 */
using System.Data;

using Devart.SytaTor;
using Devart.SytaTor.Repository;

using ServerRepository;

namespace ServiceContracts
{
	internal class ServiceContractLoader : ObjectLoaderBase
	{
		private IDescribeModelCollection serviceCollection;
		/// <summary>
		/// Passed by ref to FindModelByName and kept in a field, so whatever position that call
		/// leaves is carried over to the next row.
		/// </summary>
		private int serviceIndex;
		private string serviceName;
		
		public ServiceContractLoader(string serviceName)
			: base("ServiceContract")
		{
			this.serviceName = serviceName;
		}

		public override string GetQuery(string connectionString)
		{
			// Returns only usages whose service_id is above 65535, one row per contract, sorted by
			// service id and then contract name.
			return string.Format(@"SELECT
  ss.name AS service_name,
  c.name AS contract_name
FROM
  sys.service_contract_usages AS scu WITH(NOLOCK)
INNER JOIN sys.service_contracts as c WITH(NOLOCK)
  ON scu.service_contract_id = c.service_contract_id
LEFT JOIN sys.services AS ss
  ON ss.service_id = scu.service_id
WHERE
  scu.service_id > 65535 AND ss.name = N{0}
ORDER BY
  scu.service_id, c.name", EscapeString(serviceName));
		}

		
		public override void BeforeFetch()
		{
			base.BeforeFetch();
			serviceCollection = Context.GetCollection(this, DbObjectType.Service);
		}

		
		public override void Read(IDataReader dataReader)
		{
			ServerReaderBase.FindModelByName(serviceCollection, dataReader.GetString(dataReader.GetOrdinal("service_name")), ref serviceIndex).AddReference(CreateLocalReference(dataReader.GetString(dataReader.GetOrdinal("contract_name")), DbObjectType.Contract, "Contract"));
		}
	}
}
