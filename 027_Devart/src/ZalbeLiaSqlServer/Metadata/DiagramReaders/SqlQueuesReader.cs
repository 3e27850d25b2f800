using System;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using System.Data;
using System.Collections.Generic;

namespace ZalbeLiaSqlServer.Metadata.DiagramReaders
{
  internal class SqlQueuesReader : SqlSchemaObjectReader
  {
    public SqlQueuesReader(string schema, string instance)
      : base("Queue", schema, instance)
    {
    }

    public override string GetQuery(string objectName)
    {
      return
          string.Format(
              GetTemplatedQuery(
              @"SELECT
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
ORDER BY q.object_id", new KeyValuePair<string, object>[] { GetIs2008R2Parameter() }), QuoteString(GetName()),
              QuoteString(GetObjectOwner()));
    }

    public override void Read(IDataReader reader)
    {
      var model = new SqlQueueModel(new ObjectModelName(Context.NameConverter), GetIdentifier2());

      model.QueueStatus = reader.GetBoolean(reader.GetOrdinal("is_enqueue_enabled"));
      model.Retention = reader.GetBoolean(reader.GetOrdinal("is_retention_enabled"));
      model.MaxQueueReaders = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("max_readers")));
      model.ActivationStatus = reader.GetBoolean(reader.GetOrdinal("is_activation_enabled"));
      if (IsSql10Plus2())
      {
        model.PoisonMessageHandling =
            reader.GetBoolean(reader.GetOrdinal("is_poison_message_handling_enabled"));
      }
      model.ExecuteAs = reader.IsDBNull(reader.GetOrdinal("execution_user_name"))
          ? null
          : reader.GetString(reader.GetOrdinal("execution_user_name"));
      model.Name = reader.GetString(reader.GetOrdinal("name"));

      var proc = reader.IsDBNull(reader.GetOrdinal("activation_procedure"))
          ? null
          : reader.GetString(reader.GetOrdinal("activation_procedure"));

      if (!string.IsNullOrEmpty(proc))
      {
        var parts = Context.NameConverter.Split(proc, true);

        model.AddReference(CreateReference(parts[parts.Length - 2], parts[parts.Length - 1], DbObjectType.Procedure,
                                           "TargetProcedure"));
      }

      model.AddReference(
        CreateInternalEmbeddedObjectReference(reader.GetString(reader.GetOrdinal("filegroup_name")),
                                              DbObjectType.FileGroup, "Storage"));

      ReadModel(model, reader.GetString(reader.GetOrdinal("schema_name")));
    }
  }

}
