using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace SqlServer.ServiceQueues
{
	internal class ServiceQueueLoader : SchemaObjectLoaderBase
	{
		public ServiceQueueLoader(string name, string schemaName)
			: base("Queue", name, schemaName)
		{
		}

		public override string GetQuery(string schemaObjectTypeSelection)
		{
			return string.Format(PreprocessQuery(@"SELECT
  q.name,
  q.is_enqueue_enabled,
  q.is_receive_enabled,
  q.is_retention_enabled,
  q.max_readers,
  q.is_activation_enabled,
  q.activation_procedure,
#if(is_2008R2)#
  q.is_poison_message_handling_enabled,
#endif#
  p.name AS execution_user_name,
  s.name AS schema_name,
  fg.name AS filegroup_name,
  fg.is_default
FROM sys.service_queues AS q WITH(NOLOCK)
INNER JOIN sys.schemas AS s WITH(NOLOCK)
  ON q.schema_id = s.schema_id
LEFT JOIN sys.database_principals AS p WITH(NOLOCK)
  ON q.execute_as_principal_id = p.principal_id
LEFT JOIN sys.database_principals pr WITH(NOLOCK)
  ON pr.principal_id = q.principal_id
LEFT JOIN sys.data_spaces ds WITH (NOLOCK)
  ON q.object_id = ds.data_space_id
LEFT JOIN sys.internal_tables AS it WITH(NOLOCK)
  ON q.object_id = it.parent_object_id
LEFT JOIN sys.indexes AS ind WITH(NOLOCK)
  ON ind.object_id = it.object_id and ind.index_id < 2
LEFT JOIN sys.filegroups AS fg WITH(NOLOCK)
  ON fg.data_space_id = ind.data_space_id
WHERE q.is_ms_shipped = 0 AND q.name = N{0} AND s.name = N{1}
ORDER BY q.object_id", new KeyValuePair<string, object>[] { CreateSql2008R2Condition() }), Context.NameConverter.ValidateString(GetObjectName()), Context.NameConverter.ValidateString(GetSchemaName()));
		}

		public override void Read(IDataReader reader)
		{
			SqlQueueModel queue = new SqlQueueModel(new ObjectModelName(Context.NameConverter), GetProviderFactory());
			queue.QueueStatus = reader.GetBoolean(reader.GetOrdinal("is_enqueue_enabled"));
			queue.Retention = reader.GetBoolean(reader.GetOrdinal("is_retention_enabled"));
			queue.MaxQueueReaders = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("max_readers")));
			queue.ActivationStatus = reader.GetBoolean(reader.GetOrdinal("is_activation_enabled"));
			if (IsSql2008R2OrLater())
			{
				queue.PoisonMessageHandling = reader.GetBoolean(reader.GetOrdinal("is_poison_message_handling_enabled"));
			}
			queue.ExecuteAs = reader.IsDBNull(reader.GetOrdinal("execution_user_name")) ? null : reader.GetString(reader.GetOrdinal("execution_user_name"));
			queue.Name = reader.GetString(reader.GetOrdinal("name"));

			string activationProc = reader.IsDBNull(reader.GetOrdinal("activation_procedure")) ? null : reader.GetString(reader.GetOrdinal("activation_procedure"));
			if (!string.IsNullOrEmpty(activationProc))
			{
				string[] procParts = Context.NameConverter.Split(activationProc, true);
				queue.AddReference(SearchForObject(procParts[procParts.Length - 2], procParts[procParts.Length - 1], DbObjectType.Procedure, "TargetProcedure"));
			}

			queue.AddReference(GetOrCreateReferencedModel(reader.GetString(reader.GetOrdinal("filegroup_name")), DbObjectType.FileGroup, "Storage"));
			AddUdsMembers(queue, reader.GetString(reader.GetOrdinal("schema_name")), null);
		}
	}
}
