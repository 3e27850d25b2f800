/*
 * Reads backup media family rows for one database and adds each one, as a BackupMediaFamily, to
 * the ServerBackupSetContext passed to the constructor. GetQuery passes
 * RestoreQueries.ServerBackupMediaFamily and the context's Database to WrapToSpExecute. ReadRow
 * copies the row's columns into a BackupMediaFamily, turns the numeric device type into a
 * BackupDeviceType and stores the result in the context. The context is also the statement's
 * Group, which is why both methods can cast Group back to ServerBackupSetContext.
 */
using System;
using System.Data;

namespace Devart.SytaTor.Wizards.SqlServer
{
  internal class ServerBackupMediaFamiliesStatement : NamedStatement
  {
    public ServerBackupMediaFamiliesStatement(
      string name,
      IDataConnectionSupport connectionSupport,
      ServerBackupSetContext context)
      : base(name, connectionSupport, (IJobGroup) context)
    {
    }

    /// <summary>
    /// The database comes from the shared context, so the context must already name its database
    /// before this query is built.
    /// </summary>
    public override string GetQuery(IServerInformation serverInformation)
    {
      return NamedStatement.WrapToSpExecute(RestoreQueries.ServerBackupMediaFamily,
        ((ServerBackupSetContext) Group).Database);
    }

    public override void ReadRow(IDataReader reader, IServerInformation serverInformation)
    {
      var backupMediaFamily = new BackupMediaFamily();
      // Each field gets its own fallback argument: -1 for the media set id, an empty Guid, 0 for
      // the sequence number and null for both names.
      backupMediaFamily.MediaSetId = NamedStatement.GetValue(reader, "media_set_id", new Func<int, int>(reader.GetInt32), -1);
      backupMediaFamily.MediaFamilyId = NamedStatement.GetValue(reader, "media_family_id", new Func<int, Guid>(reader.GetGuid), default(Guid));
      backupMediaFamily.SequenceNumber = NamedStatement.GetValue(reader, "family_sequence_number", new Func<int, int>(reader.GetInt32), 0);
      backupMediaFamily.LogicalName = NamedStatement.GetValue(reader, "logical_device_name", new Func<int, string>(reader.GetString), null);
      backupMediaFamily.PhysicalName = NamedStatement.GetValue(reader, "physical_device_name", new Func<int, string>(reader.GetString), null);
      // The fallback of 0 is not one of the mapped codes, so it ends up as File in GetDeviceType.
      byte type = NamedStatement.GetValue(reader, "device_type", new Func<int, byte>(reader.GetByte), (byte) 0);
      backupMediaFamily.DeviceType = this.GetDeviceType(type);
      ((ServerBackupSetContext) Group).AddMediaFamily(backupMediaFamily);
    }

    /// <summary>
    /// Turns the stored device code into the enum. Codes 2, 5 and 6 map to File, Tape and Pipe, and
    /// 102, 105 and 106 all map to LogicalDevice.
    /// </summary>
    private BackupDeviceType GetDeviceType(byte type)
    {
      switch (type)
      {
        case 2:
          return BackupDeviceType.File;
        case 5:
          return BackupDeviceType.Tape;
        case 6:
          return BackupDeviceType.Pipe;
        case 102:
        case 105:
        case 106:
          return BackupDeviceType.LogicalDevice;
        // Any other code falls back to File. For example, 0 or 7 gives the same result as 2.
        default:
          return BackupDeviceType.File;
      }
    }
  }
}
