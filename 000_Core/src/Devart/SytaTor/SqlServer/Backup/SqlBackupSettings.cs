using System;
using System.Collections.Generic;
using Devart.SqlBackupReader;
using Devart.SytaTor.DbObjects.SqlServer;

namespace Devart.SytaTor.SqlServer.Backup
{
  /// <summary>
  /// What the backup wizard's pages choose for one backup of a database: its kind, the files it goes to and their
  /// media set, the backup set's name, expiry, compression and encryption, and the checks around it.
  /// </summary>
  public class SqlBackupSettings
  {
    private readonly List<SqlDbFile> files = new List<SqlDbFile>();
    private readonly List<SqlDbFileGroup> fileGroups = new List<SqlDbFileGroup>();

    public SqlBackupSettings()
    {
      BackupType = BackupType.Full;
      FilesList = new List<string>();
      FullDbBackup = true;
      AddBatchDelimeter = true;
      BackupToExisting = true;
      AppendToExisting = true;
      BackupSetExpireType = BackupSetExpireType.ByDay;
      BackupSetExpireDate = DateTime.Today;
      TruncateTransactionLog = true;
      RecoverTransactionLog = true;
    }

    /// <summary>The connection to the server of the database.</summary>
    public IDataConnectionSupport ConnectionSupport { get; set; }

    /// <summary>The name of the database backed up.</summary>
    public string Database { get; set; }

    public BackupType BackupType { get; set; }

    /// <summary>The files of the database backed up, where only some are (where FullDbBackup is false).</summary>
    public IList<SqlDbFile> Files
    {
      get { return files; }
    }

    /// <summary>The filegroups backed up, where only some are (where FullDbBackup is false).</summary>
    public IList<SqlDbFileGroup> FileGroups
    {
      get { return fileGroups; }
    }

    /// <summary>Whether the whole database is backed up (false: the Files and FileGroups alone).</summary>
    public bool FullDbBackup { get; set; }

    /// <summary>Whether a GO ends the BACKUP statement, so that the script runs as batches.</summary>
    public bool AddBatchDelimeter { get; set; }

    /// <summary>The percent steps at which the server reports the backup's progress (0: none).</summary>
    public int Stats { get; set; }

    /// <summary>A copy-only backup, which leaves the server's backup sequence as it is.</summary>
    public bool CopyOnlyBackup { get; set; }

    /// <summary>The files (or devices) the backup is written to.</summary>
    public List<string> FilesList { get; set; }

    /// <summary>Write to the existing media set (false: format a new one).</summary>
    public bool BackupToExisting { get; set; }

    /// <summary>Append to the existing backup sets (false: overwrite them).</summary>
    public bool AppendToExisting { get; set; }

    public bool CheckMediaSetName { get; set; }

    public string MediaSetName { get; set; }

    public string MediaSetDescription { get; set; }

    public bool VerifyBackup { get; set; }

    public bool PerformChecksum { get; set; }

    public bool ContinueOnError { get; set; }

    public bool TruncateTransactionLog { get; set; }

    public bool RecoverTransactionLog { get; set; }

    public string BackupSetName { get; set; }

    public string BackupSetDescription { get; set; }

    public BackupSetExpireType BackupSetExpireType { get; set; }

    /// <summary>The days after which the backup set expires (BackupSetExpireType.ByDay).</summary>
    public int BackupSetExpireDay { get; set; }

    /// <summary>The date on which the backup set expires (BackupSetExpireType.ByDate).</summary>
    public DateTime BackupSetExpireDate { get; set; }

    public bool CompressBackup { get; set; }

    public bool EncryptBackup { get; set; }

    public EncryptAlgorithm EncryptAlgorithm { get; set; }

    /// <summary>The certificate or asymmetric key that encrypts the backup.</summary>
    public string CertificateName { get; set; }

    /// <summary>Whether CertificateName names a certificate or an asymmetric key (the server's object type).</summary>
    public string CertificateType { get; set; }
  }
}
