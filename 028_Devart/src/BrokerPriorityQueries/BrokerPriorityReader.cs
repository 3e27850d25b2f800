/*
 * Builds a SQL Server catalog query for one Service Broker conversation priority, named by the
 * constructor argument, and turns the result row into a SqlBrokerPriorityModel. GetQuery returns
 * SELECT text that joins sys.conversation_priorities to its contract and local service by id. Read
 * maps a row onto the model, adds the contract and service as references, and then passes the
 * model and reader to the inherited Read overload.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace BrokerPriorityQueries
{
	internal class BrokerPriorityReader: QlttlvIjGmrGjLLpMbb.BrokerObjectQuery
	{
		/// <summary>
		/// Name of the priority to look up; it goes into the WHERE clause as an N-prefixed literal
		/// after the name converter's ValidateString.
		/// </summary>
		private string brokerPriority;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BrokerPriorityReader(string brokerPriority)
			: base("BrokerPriority")
		{
			this.brokerPriority = brokerPriority;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetQuery(string filter)
		{
			// Servers without conversation priority support get a NotSupportedException instead of
			// a query.
			if (SupportsConversationPriorities())
			{
				#region SQL
				// The LEFT JOINs keep a priority row even when it has no contract or local
				// service; those columns then come back NULL.
				return string.Format(@"SELECT
  cp.name,
  cp.remote_service_name,
  cp.priority,
  sc.name AS contract_name,
  s.name AS local_service_name
FROM sys.conversation_priorities AS cp WITH(NOLOCK)
LEFT JOIN sys.service_contracts AS sc WITH(NOLOCK)
  ON sc.service_contract_id = cp.service_contract_id
LEFT JOIN sys.services AS s WITH(NOLOCK)
  ON s.service_id = cp.local_service_id
WHERE cp.priority_id > 65535 AND cp.name = N{0}
ORDER BY cp.service_contract_id", Context.NameConverter.ValidateString(this.brokerPriority));
				#endregion
			}
			else
			{
				throw new NotSupportedException();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Read(IDataReader reader)
		{
			SqlBrokerPriorityModel model = new SqlBrokerPriorityModel(new ObjectModelName(Context.NameConverter), this.CreateModelEnvironment());
			int contractOrdinal = reader.GetOrdinal("contract_name");
			int serviceOrdinal = reader.GetOrdinal("local_service_name");
			string contractName = reader.IsDBNull(contractOrdinal) ? null : reader.GetString(contractOrdinal);
			string serviceName = reader.IsDBNull(serviceOrdinal) ? null : reader.GetString(serviceOrdinal);
			// The remote service name is NULL when no specific remote service is set; it is
			// then read as null.
			int remoteServiceOrdinal = reader.GetOrdinal("remote_service_name");
			model.RemoteService = reader.IsDBNull(remoteServiceOrdinal) ? null : reader.GetString(remoteServiceOrdinal);
			model.PriorityLevel = reader.GetInt32(reader.GetOrdinal("priority"));
			// A NULL or empty name adds no reference of that kind.
			if (!string.IsNullOrEmpty(contractName))
			{
				model.AddReference(CreateDbObject(contractName, DbObjectType.Contract, "Contract"));
			}
			if (!string.IsNullOrEmpty(serviceName))
			{
				model.AddReference(CreateDbObject(serviceName, DbObjectType.Service, "Service"));
			}

			this.Read(model, reader);
		}
	}
}
