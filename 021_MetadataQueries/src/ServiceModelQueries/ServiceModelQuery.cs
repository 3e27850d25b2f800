/*
 * Builds a model for each service row, with a reference to its queue. It then hands the model to
 * the authorizable base, which may add an owner.
 */
using AuthorizableQueries;

namespace ServiceModelQueries
{
	internal class ServiceModelQuery : AuthorizableQueryBase
	{
		public ServiceModelQuery()
			: base("Service")
		{
		}

		public override string GetQuery(string filter)
		{
			// The filter argument is ignored. The query joins the owner principal, the service
			// queue and that queue's schema, so each row carries everything Read needs.
			return @"SELECT
  s.service_id,
  s.name,
  p.name AS owner,
  q.name AS queue_name,
  sc.name AS queue_schema
FROM
  sys.services AS s WITH(NOLOCK)
LEFT JOIN sys.database_principals AS p WITH(NOLOCK)
  ON p.principal_id = s.principal_id
LEFT JOIN sys.service_queues AS q WITH(NOLOCK)
  ON q.object_id = s.service_queue_id
LEFT JOIN sys.schemas as sc WITH(NOLOCK)
  ON q.schema_id = sc.schema_id
WHERE
  s.service_id > 65535";
		}

		public override void Read(System.Data.IDataReader reader)
		{
			Devart.SytaTor.DbObjectModels.SqlServer.SqlServiceModel model = new Devart.SytaTor.DbObjectModels.SqlServer.SqlServiceModel(new Devart.SytaTor.DbObjectModels.ObjectModelName(Context.NameConverter), GetLocation());
			// The queue is referenced by schema and name under the reference name "Queue". Both
			// columns are read with GetString, with no null check.
			model.AddReference(CreateSchemaReference(reader.GetString(reader.GetOrdinal("queue_schema")), reader.GetString(reader.GetOrdinal("queue_name")), Devart.SytaTor.DbObjectType.Queue, "Queue"));
			// Calls the inherited Read(model, reader) overload, which runs the base reading and
			// then sets Owner from the owner column when Is2005() returns true.
			Read(model, reader);
		}
	}
}
