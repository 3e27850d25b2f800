
/*
 * Links each service to the contracts it uses by adding contract references to already-loaded
 * service models. BeforeFetch must run before any Read, since Read looks services up in the
 * collection it fetches.
 */
namespace ServiceContractUsageQueries
{
	internal class ServiceContractUsageQuery : CollectionQueryBase
	{
		private Devart.SytaTor.Repository.IDescribeModelCollection serviceCollection;
		/// <summary>
		/// Lookup position passed by ref to the name search, so it carries over from one row to the
		/// next.
		/// </summary>
		private int servicePosition;

		public ServiceContractUsageQuery()
			: base("ServiceContract")
		{
		}

		public override string GetQuery(string filter)
		{
			// The filter argument is not used. The service_id > 65535 condition is the same one
			// the service model query applies.
			return @"SELECT
  ss.name AS service_name,
  c.name AS contract_name
FROM
  sys.service_contract_usages AS scu WITH(NOLOCK)
INNER JOIN sys.service_contracts as c WITH(NOLOCK)
  ON scu.service_contract_id = c.service_contract_id
LEFT JOIN sys.services AS ss
  ON ss.service_id = scu.service_id
WHERE
  scu.service_id > 65535
ORDER BY
  scu.service_id, c.name";
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			// Fetches the Service collection that Read searches by name; without this call the
			// field is still null.
			serviceCollection = Context.GetCollection(this, Devart.SytaTor.DbObjectType.Service);
		}

		public override void Read(System.Data.IDataReader reader)
		{
			// The contract is added as a local reference under the name "Contract" on the service
			// model found by name.
			DataReaderHelper.FindModelByName(serviceCollection, reader.GetString(reader.GetOrdinal("service_name")), ref servicePosition).AddReference(CreateLocalReference(reader.GetString(reader.GetOrdinal("contract_name")), Devart.SytaTor.DbObjectType.Contract, "Contract"));
		}
	}
}
