/*
 * Reads backup media set rows for the database named by a ServerBackupSetContext and adds one
 * BackupMediaSet per row to that context. GetQuery passes RestoreQueries.ServerBackupMediaSets and
 * the context's Database to WrapToSpExecute. ReadRow copies the id, GUID, family count, name and
 * description columns, each with its own fallback.
 */
using System;
using System.Data;

namespace Devart.SytaTor.Wizards.SqlServer
{
  internal class ServerBackupMediaSetsStatement : NamedStatement
  {
    public ServerBackupMediaSetsStatement(
      string name,
      IDataConnectionSupport connectionSupport,
      ServerBackupSetContext context)
      : base(name, connectionSupport, (IJobGroup) context)
    {
    }

    public override string GetQuery(IServerInformation serverInformation)
    {
      return NamedStatement.WrapToSpExecute(RestoreQueries.ServerBackupMediaSets,
        ((ServerBackupSetContext) Group).Database);
    }

    public override void ReadRow(IDataReader reader, IServerInformation serverInformation)
    {
      var backupMediaSet = new BackupMediaSet();
      // The media_set_id column also appears in the media family and backup set rows, so this id
      // is what links those records to this set.
      backupMediaSet.MediaSetId = NamedStatement.GetValue(reader, "media_set_id", new Func<int, int>(reader.GetInt32), -1);
      backupMediaSet.MediaSetGuid = NamedStatement.GetValue(reader, "media_uuid", new Func<int, Guid>(reader.GetGuid), default(Guid));
      backupMediaSet.MediaFamilyCount = NamedStatement.GetValue(reader, "media_family_count", new Func<int, int>(reader.GetInt32), 0);
      backupMediaSet.Name = NamedStatement.GetValue(reader, "name", new Func<int, string>(reader.GetString), null);
      backupMediaSet.Description = NamedStatement.GetValue(reader, "description", new Func<int, string>(reader.GetString), null);
      ((ServerBackupSetContext) Group).AddMediaSet(backupMediaSet);
    }
  }
}
