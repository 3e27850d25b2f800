/*
 * Reads backup set history rows for one database into BackupSetInfo objects and adds each one to
 * the shared ServerBackupSetContext. GetQuery picks one of two query texts by server version
 * number. ReadRow reads the recovery fork, family and differential base columns only on the newer
 * branch, so both version checks must keep the same 9000000 boundary. The one-letter backup type
 * is turned into an enum by GetBackupType. This statement fills the same context as the media set
 * and media family statements, and the records are linked through media set ids.
 */
using System;
using System.Data;

namespace Devart.SytaTor.Wizards.SqlServer
{
  internal class ServerBackupsStatement : NamedStatement
  {
    public ServerBackupsStatement(
      string name,
      IDataConnectionSupport connectionSupport,
      ServerBackupSetContext context)
      : base(name, connectionSupport, (IJobGroup) context)
    {
    }

    /// <summary>
    /// Typed view of Group. The constructor only accepts a ServerBackupSetContext, so the cast
    /// matches what was passed in.
    /// </summary>
    public ServerBackupSetContext Context
    {
      get
      {
        return (ServerBackupSetContext) Group;
      }
    }

    public override string GetQuery(IServerInformation serverInformation)
    {
      // A version number of 8000000 selects ServerBackupSets2000, while 9000000 or above selects
      // ServerBackupSets.
      return NamedStatement.WrapToSpExecute(serverInformation.ServerVersionNumber < 9000000 ? RestoreQueries.ServerBackupSets2000 : RestoreQueries.ServerBackupSets,
        Context.Database);
    }

    public override void ReadRow(IDataReader reader, IServerInformation serverInformation)
    {
      var backupSetInfo = new BackupSetInfo();
      // The set id falls back to 0 but the position falls back to -1, so the two fields use
      // different fallback values.
      backupSetInfo.SetId = NamedStatement.GetValue(reader, "backup_set_id", new Func<int, int>(reader.GetInt32), 0);
      backupSetInfo.SetUID = NamedStatement.GetValue(reader, "backup_set_uuid", new Func<int, Guid>(reader.GetGuid), default(Guid));
      backupSetInfo.MediaSetId = NamedStatement.GetValue(reader, "media_set_id", new Func<int, int>(reader.GetInt32), 0);
      backupSetInfo.Position = NamedStatement.GetValue(reader, "position", new Func<int, int>(reader.GetInt32), -1);
      backupSetInfo.Name = NamedStatement.GetValue(reader, "name", new Func<int, string>(reader.GetString), null);
      backupSetInfo.Description = NamedStatement.GetValue(reader, "description", new Func<int, string>(reader.GetString), null);
      backupSetInfo.UserName = NamedStatement.GetValue(reader, "user_name", new Func<int, string>(reader.GetString), null);
      // LSN columns are read as Decimal, with 0 as the fallback.
      backupSetInfo.FirstLsn = NamedStatement.GetValue(reader, "first_lsn", new Func<int, Decimal>(reader.GetDecimal), default(Decimal));
      backupSetInfo.LastLsn = NamedStatement.GetValue(reader, "last_lsn", new Func<int, Decimal>(reader.GetDecimal), default(Decimal));
      backupSetInfo.StartDate = NamedStatement.GetValue(reader, "backup_start_date", new Func<int, DateTime>(reader.GetDateTime), default(DateTime));
      backupSetInfo.FinishDate = NamedStatement.GetValue(reader, "backup_finish_date", new Func<int, DateTime>(reader.GetDateTime), default(DateTime));
      // The type column is handled apart from the other columns because its letter must be
      // translated into an enum.
      backupSetInfo.Type = this.GetBackupType(reader);
      backupSetInfo.Size = NamedStatement.GetValue(reader, "backup_size", new Func<int, Decimal>(reader.GetDecimal), default(Decimal));
      backupSetInfo.DatabaseName = NamedStatement.GetValue(reader, "database_name", new Func<int, string>(reader.GetString), null);
      backupSetInfo.ServerName = NamedStatement.GetValue(reader, "server_name", new Func<int, string>(reader.GetString), null);
      backupSetInfo.CheckpointLsn = NamedStatement.GetValue(reader, "checkpoint_lsn", new Func<int, Decimal>(reader.GetDecimal), default(Decimal));
      backupSetInfo.DatabaseBackupLsn = NamedStatement.GetValue(reader, "database_backup_lsn", new Func<int, Decimal>(reader.GetDecimal), default(Decimal));
      // Must match the check in GetQuery: asking for these columns on a server below 9000000 would
      // read columns the older query text was never picked for. On that branch these six fields
      // are not set here.
      if (serverInformation.ServerVersionNumber >= 9000000)
      {
        backupSetInfo.FirstRecoveryForkId = NamedStatement.GetValue(reader, "first_recovery_fork_guid", new Func<int, Guid>(reader.GetGuid), default(Guid));
        backupSetInfo.LastRecoveryForkId = NamedStatement.GetValue(reader, "last_recovery_fork_guid", new Func<int, Guid>(reader.GetGuid), default(Guid));
        backupSetInfo.ForkPointLsn = NamedStatement.GetValue(reader, "fork_point_lsn", new Func<int, Decimal>(reader.GetDecimal), default(Decimal));
        backupSetInfo.FamilyId = NamedStatement.GetValue(reader, "family_guid", new Func<int, Guid>(reader.GetGuid), default(Guid));
        backupSetInfo.DifferentialBaseLsn = NamedStatement.GetValue(reader, "differential_base_lsn", new Func<int, Decimal>(reader.GetDecimal), default(Decimal));
        backupSetInfo.DifferentialBaseUID = NamedStatement.GetValue(reader, "differential_base_guid", new Func<int, Guid>(reader.GetGuid), default(Guid));
      }
      // Added only after every field is filled, so the context never holds a half-read record.
      Context.AddBackupSet(backupSetInfo);
    }

    private BackupSetType GetBackupType(IDataReader reader)
    {
      // The type column is read as a single char, with '\0' as the fallback.
      char type = NamedStatement.GetValue(reader, "type", new Func<int, char>(reader.GetChar), '\0');
      // Starts at None, so '\0' or any letter not listed below is returned as None.
      BackupSetType backupSetType = BackupSetType.None;
      switch (type)
      {
        // For example, 'I' gives DifferentialDatabase and 'L' gives Log, while 'X' stays None.
        case 'D':
          backupSetType = BackupSetType.Database;
          break;
        case 'F':
          backupSetType = BackupSetType.FileFilegroup;
          break;
        case 'G':
          backupSetType = BackupSetType.DifferentialFile;
          break;
        case 'I':
          backupSetType = BackupSetType.DifferentialDatabase;
          break;
        case 'L':
          backupSetType = BackupSetType.Log;
          break;
        case 'P':
          backupSetType = BackupSetType.Partial;
          break;
        case 'Q':
          backupSetType = BackupSetType.DifferentialPartial;
          break;
      }
      return backupSetType;
    }
  }
}
