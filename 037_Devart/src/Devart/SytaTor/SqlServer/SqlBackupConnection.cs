/*
 * Provides a data connection whose data comes from a SQL Server backup set rather than a live
 * server. SetConnectionInfo supplies the backup files and either a set ID, resolved through
 * GetBackupSets, or the set object itself. Before opening, the set must exist, be unencrypted and
 * be a full or differential backup. After opening, the set date and each file's last write time
 * are recorded. NeedReopenConnection compares these values to detect changed files. Each
 * underlying connection is a SqlBackupReader connection that receives the set object instead of a
 * connection string.
 */
namespace Devart.SytaTor.SqlServer
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Globalization;

    using Devart.Shell;
    using Devart.SytaTor;
    using Devart.SytaTor.Data;
    using static Devart.SytaTor.DataConnectionSupport;

    using Devart.SqlBackupReader;

    class SqlBackupConnection : SqlDataConnectionSupport, ISqlBackupConnectionSupport
    {
        public SqlBackupConnection() : base()
        {
            // every connection action should be protected by lock for every another connection instance
            ConnectionLockingMode = ConnectionLockingMode.Global;
        }

        #region Properties

        [Browsable(false)]
        public override string Database
        {
            get
            {
                lock (SyncRoot)
                {
                    // Returns an empty string until a backup set has been resolved or assigned.
                    return backupSet != null ? backupSet.DatabaseName : string.Empty;
                }
            }
        }

        public override bool PromptForPassword
        {
            get { return false; }
        }

        [Browsable(false)]
        public override Devart.SytaTor.SchemaType SchemaType
        {
            get { return Devart.SytaTor.SchemaType.NotSet; }
        }

        override protected bool IsBackup { get { return true; } }

        #endregion

        #region Methods

        override protected string GetDefaultNameInternal() { return BackupName; }

        /// <summary>
        /// No connection error is treated as fatal for backup-based connections.
        /// </summary>
        override protected bool IsFatalError(DbConnectionErrorEventArgs e)
        {
            return false;
        }

        public override void Ping() { }

        #region Virtual Methods

        public override IDbConnectionExtension CreateIDbConnection()
        {
            // LiteMetadata is copied when each connection is created, so a later change affects
            // only connections created after it.
            return new Devart.SqlBackupReader.SqlBackupConnection() { LiteMetadata = liteMetadata };
        }

       public override IDbCommandExtension CreateCommand(string commandText)
        {
            // The command is created without a connection.
            return new SqlBackupCommand((Devart.SqlBackupReader.SqlBackupConnection)null, commandText);
        }

        #endregion //Virtual Methods

        #region UNTESTED INTERFACE IMPLEMENTATIONS

        public override bool LoginEquivalentTo(string connectionString) { return false; }

        #endregion //UNTESTED INTERFACE IMPLEMENTATIONS

        #endregion //Methods

        #region Data Loader Support

        ICollection<string> backupFiles;
        Devart.SqlBackupReader.SqlBackupSet backupSet;
        DateTime opened;
        /// <summary>
        /// Used by BackupName only while no backup set object is present.
        /// </summary>
        string _backupName = string.Empty;
        /// <summary>
        /// Maps each backup file path to its last write time as recorded at open;
        /// NeedReopenConnection compares against these values.
        /// </summary>
        Dictionary<string, DateTime> fileDatesAtOpen = new Dictionary<string, DateTime>();
        Guid backupSetId = Guid.Empty;
        bool liteMetadata = false;

        /// <summary>
        /// This reads the backup set attributes (e.g. date)
        /// </summary>
        private void OnAfterConnectionOpen()
        {
            opened = backupSet.Date;
            fileDatesAtOpen.Clear();
            backupSet.GetFiles().ForEach(FillFileDates);
        }

        /// <summary>
        /// A null set is reported as not present; an existing set is rejected if encrypted or if
        /// its type is neither FullDatabase nor DatabaseDifferential. The base class runs only
        /// after these checks pass.
        /// </summary>
        override protected void OnBeforeConnectionOpen(AsyncOperationState asyncOperationState)
        {
            if (backupSet != null && backupSet.IsEncrypted)
                throw new MessageException(string.Format(MsSqlSR.BackupSetIsEncrypted, backupSet.Name));
            if (backupSet == null)
                throw new MessageException(MsSqlSR.BackupSetNotPresent);
            if (backupSet.BackupType != Devart.SqlBackupReader.BackupType.FullDatabase && backupSet.BackupType != Devart.SqlBackupReader.BackupType.DatabaseDifferential)
                throw new MessageException(String.Format(MsSqlSR.UnsupportedBackupSetType, backupSet.Name));
            base.OnBeforeConnectionOpen(asyncOperationState);
        }

        override protected void InternalOpenCallback()
        {
            // The base open runs first so the set's date and file times are read after the
            // connection is open.
            base.InternalOpenCallback();
            OnAfterConnectionOpen();
        }

        override protected void OnIDbConnectionUnlocking(IDbConnection connection, bool doCommit)
        {
        }

        /// <summary>
        /// At least one backup file must be set; the connection string itself carries no data.
        /// </summary>
        override protected void CheckConnectionString()
        {
            if (BackupFiles.Count == 0)
                throw new MessageException(DbErrorsRes.EmptyFileName);
        }

        override protected void AssignConnectionStringToIDbConnection(IDbConnection connection, string connectionString)
        {
            ((Devart.SqlBackupReader.SqlBackupConnection)connection).BackupSet = backupSet;
        }

        override protected void SetConnectionString(string newConnectionString)
        {
            // Any new connection string only clears the object hierarchy; its text is not stored
            // here.
            ClearHierarchy(false);
        }

        override protected void ClearConnectionList(List<ConnectionEntry> connections)
        {
            for (int i = 0; i < connections.Count; i++)
            {
                IDbConnectionExtension connection = connections[i].Connection;
                // Each open connection is closed and detached from error events before the list is
                // emptied.
                if (connection.State != ConnectionState.Closed)
                    connection.Close();

                UnsubscribeConnectionError(connection);
            }

            connections.Clear();
        }

        override protected bool NeedReopenConnection
        {
            get
            {
                // A reopen is needed when the set date differs from the date recorded at open.
                bool needReopen = !opened.Equals(backupSet.Date);

                if (!needReopen)
                {
                    foreach (string fileName in backupSet.GetFiles())
                    {
                        // A file whose time was never recorded, or whose current last write time
                        // differs, forces a reopen; for example, a file recorded at 10:00 and now
                        // dated 10:05 returns true.
                        DateTime lastWriteTime = new FileInfo(fileName).LastWriteTime;
                        if (fileDatesAtOpen.ContainsKey(fileName))
                        {
                            if (fileDatesAtOpen[(fileName)].Equals(lastWriteTime))
                                continue;
                        }

                        needReopen = true;
                        break;
                    }
                }
                return needReopen;
            }
        }

        public bool LiteMetadata
        {
            get { return liteMetadata; }
            set { liteMetadata = value; }
        }
        #endregion Data Loader Support

        public void InvalidateConnections()
        {
            ClearConnections();
        }

        public void SetConnectionInfo(ICollection<string> backupFiles, Guid backupSetId, string databaseName)
        {
            // A null file list or an empty ID is rejected before any state changes.
            if (backupFiles == null)
                throw new ArgumentNullException("backupFiles");
            if (backupSetId == Guid.Empty)
                throw new ArgumentException("backupSetId");

            this.backupFiles = backupFiles;
            this.backupSetId = backupSetId;
            // The set is cleared so that InitBackupSet resolves it again from the files by ID.
            this.backupSet = null;

            _backupName = databaseName;

            // A placeholder string goes through the base setter; SetConnectionString then clears
            // the hierarchy.
            base.ConnectionString = "dummyConnectionString";

            InitBackupSet();
        }

        public void SetConnectionInfo(ICollection<string> backupFiles, object backupSet)
        {
            if (backupFiles == null)
                throw new ArgumentNullException("backupFiles");
            if (backupSet == null)
                throw new ArgumentNullException("backupSet");

            this.backupFiles = backupFiles;
            // The set is taken as given, with no ID lookup or encryption check here;
            // OnBeforeConnectionOpen checks encryption before opening.
            this.backupSet = (Devart.SqlBackupReader.SqlBackupSet)backupSet;

            base.ConnectionString = "dummyConnectionString";
        }

        void InitBackupSet()
        {
            if (backupSet == null && this.backupFiles != null && backupSetId != Guid.Empty)
            {
                // A null result means no backup set could be read and raises FailedFindBackupSet;
                // a result with no matching ID raises BackupSetNotPresent.
                SqlBackupSet[] backupSets = Devart.SqlBackupReader.SqlBackupConnection.GetBackupSets(backupFiles, null);

                if (backupSets != null)
                {
                    backupSet = Array.Find(backupSets, delegate(SqlBackupSet set) 
                    {
                        return set.ID == backupSetId;
                    });
                    if(backupSet == null)
                        throw new MessageException(MsSqlSR.BackupSetNotPresent);
                }
                else
                    throw new MessageException(MsSqlSR.FailedFindBackupSet);
            }

            // Encrypted sets are rejected even when they were already assigned.
            if (backupSet.IsEncrypted)
                throw new MessageException(string.Format(MsSqlSR.BackupSetIsEncrypted, backupSet.Name)); 
        }

        public object BackupSet
        {
            get { return backupSet; }
        }

        public ICollection<string> BackupFiles
        {
            get { return backupFiles; }
        }

        public string BackupName
        {
            get
            {
                string name;
                DateTime date;

                if (backupSet != null)
                {
                    name = backupSet.DatabaseName;
                    date = backupSet.Date;
                }
                else
                {
                    name = _backupName;
                    date = opened;
                }

                // Produces the database name followed by the date in the current culture, such as
                // "Sales (date)"; without a set, the stored name and the open date are used.
                return name + String.Format(" ({0})", date.ToString(DateTimeFormatInfo.CurrentInfo));
            }
        }

        public Guid BackupSetId
        {
            get
            {
                // The resolved set's ID takes precedence over the ID passed to SetConnectionInfo.
                if (backupSet != null)
                    return backupSet.ID;
                return backupSetId;
            }
        }
                
        void FillFileDates(string fileName)
        {
            // The indexer overwrites a path recorded by an earlier open.
            fileDatesAtOpen[fileName] = new FileInfo(fileName).LastWriteTime;
        }
    }
}
