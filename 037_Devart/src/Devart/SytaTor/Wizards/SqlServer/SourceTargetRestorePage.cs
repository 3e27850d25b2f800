/*
 * Lets the user pick a SQL Server connection, a restore source (a server database's backup history
 * or a set of backup files), a target database, and which backup sets to restore. Server work is
 * queued as named jobs on one executor, and executor_JobExecuted dispatches each finished job by
 * its name constant to fill the source list, the backup grid, the file-database list, cached
 * per-database file lists and default folders. Results land in Settings and in base-page
 * properties such as SourceDatabaseName and TargetDatabaseName. The grid is kept in step with the
 * restore-to date: choosing a date checks the restore sequence of the latest backup not after it,
 * while ticking a row checks or clears its linked sets. While a job runs, the layout is disabled
 * and a centered wait control is shown.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;
using System.Windows.Forms;
using System.IO;

using Devart.Shell;
using Devart.Shell.Controls;
using Devart.SytaTor;
using Devart.SytaTor.UI;
using Devart.SytaTor.Controls;
using Devart.SytaTor.SqlServer;
using Devart.SytaTor.Sql;
using Devart.SytaTor.UI.Interfaces;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace Devart.SytaTor.Wizards.SqlServer
{
    internal partial class SourceTargetRestorePage : RestoreBaseWizardPage
    {
        /// <summary>
        /// Every server query runs through this executor. Its three events are wired in the
        /// constructor and unwired in Dispose, and a finished job is recognised only by the name
        /// string given to its statement.
        /// </summary>
        private NamedJobExecutor executor = new NamedJobExecutor();

        /// <summary>
        /// Cache of file lists returned by DatabaseFiles jobs, keyed by database name with the
        /// default case-sensitive comparer. Settings.DatabaseFiles is pointed at an entry whenever
        /// the source database changes.
        /// </summary>
        private Dictionary<string, List<DatabaseFileInfo>> databaseFiles = new Dictionary<string, List<DatabaseFileInfo>>();

        /// <summary>
        /// The in-place check editor of the Restore column while it is shown. It is kept so its
        /// EditValueChanged handler can be detached when the editor changes or hides.
        /// </summary>
        private BaseEdit activeEditor;
        /// <summary>
        /// Paths taken from the Files box. Null when the box is empty or the last validation
        /// failed; GetBackupsFromFiles then clears the grid instead of queuing jobs.
        /// </summary>
        private string[] backupFiles;

        /// <summary>
        /// Supported backup sets of the current source, sorted by backupsComparer. Grid rows are
        /// added in this order, and indexes from GetLatestBackupIndex point into this list. Null
        /// when nothing is loaded.
        /// </summary>
        private List<BackupSetInfo> backupList;
        /// <summary>
        /// Sets in the current restore sequence. While it is non-null, gvMainView_CustomRowFilter
        /// hides every row not in it; null lets all rows show.
        /// </summary>
        private HashSet<BackupSetInfo> filterItems;
        private BackupSetComparer backupsComparer = new BackupSetComparer();

        /// <summary>
        /// When true, SaveState leaves the RestoreAs paths of database files as they are.
        /// LoadStateInternal sets it to !reload, and a change of target database clears it.
        /// </summary>
        private bool ignoreSaveDatabaseFilesNames = false;

        /// <summary>
        /// Job names matched in executor_JobExecuted. ServerMediaSets, ServerMediaFamilies,
        /// FileMediaSets and FileBackups have no case there, so their completion only refreshes the
        /// buttons. FileBackupsLast tags the last file's backups job, whose shared context by then
        /// holds the results for all files.
        /// </summary>
        private const string ServerDatabases = "ServerDatabases";
        private const string ServerMediaSets = "ServerMediaSets";
        private const string ServerMediaFamilies = "ServerMediaFamilies";
        private const string ServerBackups = "ServerBackups";
        private const string FileMediaSets = "FileMediaSets";
        private const string FileBackups = "FileBackups";
        private const string FileBackupsLast = "FileBackupsLast";
        private const string DatabaseFiles = "DatabaseFiles";
        private const string DefaultDatabaseFolders = "DefaultDatabaseFolders";
        private const string DescribeDatabaseObject = "DescribeDatabaseObject";

        /// <summary>
        /// Names given to the designer's DataColumns in InitializeColumns. The grid's field names
        /// come from them, and rows and grid columns are indexed by them throughout.
        /// </summary>
        private const string RestoreColumn = "Restore";
        private const string NameColumn = "Name";
        private const string TypeColumn = "Type";
        private const string StartDateColumn = "StartDate";
        private const string FinishDateColumn = "FinishDate";
        private const string SizeColumn = "Size";
        private const string DatabaseColumn = "Database";
        private const string ServerColumn = "Server";
        private const string UserNameColumn = "UserName";
        private const string PositionColumn = "Position";
        private const string BackupColumn = "Backup";

        /// <summary>
        /// InitializeComponent must run first so the controls exist. Presenters come from the SQL
        /// provider's container. The target combo gets no connection here; UpdateConnectionDatabase
        /// supplies it later.
        /// </summary>
        public SourceTargetRestorePage(IWizard wizard)
            : base(wizard)
        {
            InitializeComponent();
            IIocContainer container = ServiceManager.GetContainer(Devart.Shell.Constants.SqlProviderId);
            cbTargetDatabase.Presenter = container.Resolve<IDatabaseComboBoxPresenter>();
            cbTargetDatabase.ConnectionSupport = null;

            InitializeStrings();
            InitializeColumns();
            SetSubscription(true);

            cbConnection.DestinationPresenter = container.Resolve<IDestinationPresenter>();
            cbConnection.SetProperty(DestinationProperty.Provider, Devart.Shell.Constants.SqlProviderId);
        }

        /// <summary>
        /// Attaches or detaches this page's three handlers on the executor; true is passed once
        /// from the constructor and false once from Dispose.
        /// </summary>
        private void SetSubscription(bool subscribe)
        {
            if (subscribe)
            {
                executor.StartOperation += executor_StartOperation;
                executor.Done += executor_Done;
                executor.JobExecuted += executor_JobExecuted;
            }
            else
            {
                executor.StartOperation -= executor_StartOperation;
                executor.Done -= executor_Done;
                executor.JobExecuted -= executor_JobExecuted;
            }
        }

        #region Columns
        /// <summary>
        /// Column names must be set before PopulateColumns, because the grid builds its columns and
        /// field names from the DataColumn names at that moment.
        /// </summary>
        private void InitializeColumns()
        {
            clRestore.ColumnName = RestoreColumn;
            clName.ColumnName = NameColumn;
            clType.ColumnName = TypeColumn;
            clStartDate.ColumnName = StartDateColumn;
            clFinishDate.ColumnName = FinishDateColumn;
            clSize.ColumnName = SizeColumn;
            clDatabase.ColumnName = DatabaseColumn;
            clServer.ColumnName = ServerColumn;
            clUserName.ColumnName = UserNameColumn;
            clPosition.ColumnName = PositionColumn;
            clBackupSet.ColumnName = BackupColumn;
            
            gvMainView.PopulateColumns(gridTable);

            // Every column starts read-only, fixed in position and unsortable, so row order stays
            // the backupList order that the check and uncheck walks rely on.
            foreach (GridColumn column in gvMainView.Columns)
            {
                column.OptionsColumn.AllowEdit = false;
                column.OptionsColumn.AllowMove = false;
                column.OptionsColumn.AllowSort = DefaultBoolean.False;
                column.OptionsColumn.AllowSize = true;
                column.OptionsColumn.AllowFocus = true;
            }

            // Restore is the only editable column; changing it raises gvMainView_CellValueChanged,
            // which applies the linked-backup rules.
            gvMainView.Columns[RestoreColumn].MinWidth = 20;
            gvMainView.Columns[RestoreColumn].OptionsColumn.AllowEdit = true;
            gvMainView.Columns[NameColumn].Width = 200;
            gvMainView.Columns[TypeColumn].Width = 150;
            gvMainView.Columns[StartDateColumn].DisplayFormat.FormatType = FormatType.DateTime;
            gvMainView.Columns[StartDateColumn].DisplayFormat.FormatString = "G"; // general date-time
            gvMainView.Columns[FinishDateColumn].DisplayFormat.FormatType = FormatType.DateTime;
            gvMainView.Columns[FinishDateColumn].DisplayFormat.FormatString = "G"; // general date-time
            gvMainView.Columns[DatabaseColumn].Width = 100;
            gvMainView.Columns[ServerColumn].Width = 200;
            gvMainView.Columns[UserNameColumn].Width = 150;
            // The hidden Backup column holds the BackupSetInfo object itself, and GetBackup reads
            // it back from any row.
            gvMainView.Columns[BackupColumn].Visible = false;
        }
        #endregion Columns

        #region LoadState
        /// <summary>
        /// A reload rebuilds the connection list, preselects the wizard's connection and then
        /// refreshes databases and source controls. Returning without reload on a repeated run only
        /// re-describes the source database and renews the timestamped standby and tail-log names
        /// while keeping their folders.
        /// </summary>
        protected override void LoadStateInternal(bool reload)
        {
            base.LoadStateInternal(reload);

            if (reload)
            {
                // The page's current connection is read before the connection list is rebuilt and
                // is then set on the control as the predefined connection.
                IDataConnectionSupport newConnectionSupport = ConnectionSupport;
                
                cbConnection.InitializeConnections();
                if (newConnectionSupport != null)
                    cbConnection.SetProperty(DestinationProperty.PredefinedDataConnection, newConnectionSupport.DataConnection);

                UpdateConnectionDatabase();
                UpdateSourceControls();
            }
            else
            {
                if (IsRepeating)
                {
                    GetDatabaseObject();
                    UpdateSettingsFiles(false);
                }
            }

            // After a reload, SaveState rewrites file names; after a plain return it does not,
            // until the target database changes.
            ignoreSaveDatabaseFilesNames = !reload;
            UpdateButtons();
        }
        #endregion LoadState

        #region Resize

        /// <summary>
        /// Keeps the wait control centered while it is visible.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            UpdateWaitControlPosition(false);
        }
        #endregion Resize

        /// <summary>
        /// Handlers are detached and any running job is cancelled before the base class disposes
        /// the controls those handlers touch.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                SetSubscription(false);
                executor.Cancel();
            }
            base.Dispose(disposing);
        }

        #region Updates
        /// <summary>
        /// While loading, or when a non-empty source name is chosen on the same connection, the
        /// combo is cleared and forced to that name, so the target follows the source: picking
        /// "Sales" as source makes "Sales" the target. On a connection change or an empty name,
        /// TryRestoreSelectedDatabase decides, and its result becomes TargetDatabaseName.
        /// </summary>
        private void SetTargetDatabase(string newDatabase, bool connectionChanged)
        {
            if (IsLoading || (!connectionChanged && !String.IsNullOrEmpty(newDatabase)))
            {
                cbTargetDatabase.Clear();
                cbTargetDatabase.SetValue(newDatabase);
                TargetDatabaseName = newDatabase;
            }
            else
            {
                TargetDatabaseName = cbTargetDatabase.TryRestoreSelectedDatabase(newDatabase);
            }
        }

        /// <summary>
        /// Fills comboboxes with databases names
        /// </summary>
        private void UpdateConnectionDatabase()
        {
            // Outside loading, ConnectionSupport is taken from the connection control. During
            // loading the base property already holds the connection, so it is left untouched.
            if (!IsLoading)
            {
                var connection = (IDataConnection)cbConnection.GetProperty(DestinationProperty.PredefinedDataConnection);
                ConnectionSupport = (connection != null) ? connection.ConnectionSupport : null;
            }
            IDataConnectionSupport connectionSupport = ConnectionSupport;

            // The connection must be open because ServerInformation is read next and jobs are
            // queued against it.
            if (connectionSupport != null && !connectionSupport.IsOpen)
                connectionSupport.Open();

            bool isAzure = false;
            if (connectionSupport != null)
                isAzure = ((SqlServerInformation)connectionSupport.ServerInformation).IsAzure;

            // All three group boxes are disabled when the connection control is invalid or the
            // server is Azure.
            bool ok = cbConnection.IsValid && !isAzure;
            gbRestoreSource.Enabled = ok;
            gbRestoreTarget.Enabled = ok;
            gbBackupSet.Enabled = ok;
            cbTargetDatabase.ConnectionSupport = connectionSupport;

            // The existing target name is preferred and the source name is the fallback. Passing
            // true lets the combo restore a matching name rather than force it.
            SetTargetDatabase(TargetDatabaseName ?? SourceDatabaseName, true);

            // The databases job later fills the source combo via UpdateSourceDatabases. The
            // folders job sets DefaultDataFolder and DefaultLogFolder.
            if (connectionSupport != null)
            { 
                DatabasesStatement dStatement = new DatabasesStatement(ServerDatabases, connectionSupport);
                executor.ExecuteJob(dStatement);

                DefaultDatabaseFoldersStatement ddlStatement = new DefaultDatabaseFoldersStatement(DefaultDatabaseFolders, connectionSupport);
                executor.ExecuteJob(ddlStatement);
            }

            // Passing true makes both backup file names take the new server's default backup path.
            UpdateSettingsFiles(true);

            // The exception is raised last, so controls, jobs, file names and buttons are already
            // updated when it propagates.
            if (isAzure)
            {
                UpdateButtons();
                throw new MessageException(Devart.SytaTor.SqlServer.MsSqlSR.BackupAndRestore_ServerNotSupported);
            }
        }

        /// <summary>
        /// Builds the standby and tail-log file names as
        /// "&lt;target&gt;_RollbackUndo_&lt;yyyy-MM-dd&gt;_&lt;HH-mm-ss&gt;.bak" and
        /// "&lt;target&gt;_LogBackup_&lt;yyyy-MM-dd&gt;_&lt;HH-mm-ss&gt;.bak". Existing folders are
        /// kept unless the connection changed or either folder is empty; in that case both take the
        /// server's DefaultBackupPath. With no connection, both settings become null.
        /// </summary>
        private void UpdateSettingsFiles(bool connectionChanged)
        {
            IDataConnectionSupport connectionSupport = ConnectionSupport;
            if (connectionSupport != null)
            {
                string backupPath = Path.GetDirectoryName(Settings.StandByFile);
                string tailLogPath = Path.GetDirectoryName(Settings.TailLogFile);
                // Both folders are reset together even when only one is empty. A DefaultBackupPath
                // that is not a string yields null, and Path.Combine with an empty folder then
                // leaves a bare file name.
                if (connectionChanged || string.IsNullOrEmpty(backupPath) || string.IsNullOrEmpty(tailLogPath))
                    backupPath = tailLogPath = connectionSupport.ServerInformation.GetProperty("DefaultBackupPath", new object[0]) as string;

                // One captured time gives both names the same timestamp.
                DateTime now = DateTime.Now;
                string rollbackFile = string.Format("{0}_RollbackUndo_{1}_{2}.bak", TargetDatabaseName, now.ToString("yyyy-MM-dd"), now.ToString("HH-mm-ss"));
                string tailLogFile = string.Format("{0}_LogBackup_{1}_{2}.bak", TargetDatabaseName, now.ToString("yyyy-MM-dd"), now.ToString("HH-mm-ss"));

                Settings.StandByFile = Path.Combine(backupPath ?? string.Empty, rollbackFile);
                Settings.TailLogFile = Path.Combine(tailLogPath ?? string.Empty, tailLogFile);
            }
            else
            {
                Settings.StandByFile = null;
                Settings.TailLogFile = null;
            }
        }

        /// <summary>
        /// Each radio enables only its own inputs; the file-database label and combo follow the
        /// Files radio.
        /// </summary>
        private void UpdateSourceControls()
        {
            cbSourceDatabase.Enabled = rbDatabase.CheckState == CheckState.Checked;
            lbFileDatabase.Enabled = cbFileDatabase.Enabled = tbFiles.Enabled = rbFiles.CheckState == CheckState.Checked;
        }

        /// <summary>
        /// force is needed before the control is first shown, while Visible is still false.
        /// Example: a 619x494 page and a 148x40 control give Left (619-148)/2 = 235 and Top
        /// (494-40)/2 = 227.
        /// </summary>
        private void UpdateWaitControlPosition(bool force)
        {
            if ((waitControl != null) && (waitControl.Visible || force))
            {
                waitControl.Left = (this.Width - waitControl.Width) / 2;
                waitControl.Top = (this.Height - waitControl.Height) / 2;
            }
        }

        /// <summary>
        /// Fills comboboxes with databases names
        /// </summary>
        private void UpdateSourceDatabases(IList<string> databases)
        {
            DevExpress.XtraEditors.Controls.ComboBoxItemCollection items = cbSourceDatabase.Properties.Items;
            items.Clear();
            string previousDb = SourceDatabaseName;
            bool hasPrevious = !String.IsNullOrEmpty(previousDb);
            int newIndex = -1;
            foreach (string dbName in databases)
            {
                int index = items.Add(dbName);
                if (hasPrevious && (String.Compare(dbName, previousDb, StringComparison.InvariantCulture) == 0))
                {
                    newIndex = index;
                    hasPrevious = false;
                }
            }
            cbSourceDatabase.EditValue = (newIndex >= 0) ? items[newIndex] : null;
        }

        /// <summary>
        /// The first database found in the files is selected; with no databases the value is null,
        /// which disables the restore-to editor.
        /// </summary>
        private void UpdateFileDatabases(IEnumerable<string> databases)
        {
            DevExpress.XtraEditors.Controls.ComboBoxItemCollection items = cbFileDatabase.Properties.Items;
            items.Clear();
            if (databases != null)
                foreach (string db in databases)
                    items.Add(db);

            cbFileDatabase.EditValue = items.Count > 0 ? items[0] : null;
        }

        /// <summary>
        /// Maps a backup type to its display text; any type not listed shows as unknown.
        /// </summary>
        private string GetTypeText(BackupSetType type)
        {
            switch (type)
            {
                case BackupSetType.Database:
                    return MsSqlSR.BackupDatabaseBackupTypeFull;
                case BackupSetType.DifferentialDatabase:
                    return MsSqlSR.BackupDatabaseBackupTypeDifferential;
                case BackupSetType.Log:
                    return MsSqlSR.BackupDatabaseBackupTypeTransLog;
                case BackupSetType.Partial:
                    return MsSqlSR.BackupDatabaseBackupTypePartial;
                case BackupSetType.DifferentialPartial:
                    return MsSqlSR.BackupDatabaseBackupTypeDifferentialPartial;
                default:
                    return GlossaryRes.Unknown;
            }
        }

        /// <summary>
        /// Unsupported sets are dropped and the rest sorted, then one row is added per set in list
        /// order, so table row i holds backupList[i]. Rows start unchecked;
        /// UpdateDateTimeFilter(DateTime.MaxValue) then checks the latest backup's restore
        /// sequence. The update block ends in finally, and columns are fitted only when there are
        /// rows.
        /// </summary>
        private void SetSourceBackups(IEnumerable<BackupSetInfo> backups)
        {
            gvMainView.BeginUpdate();
            try
            {
                gridTable.Rows.Clear();
                
                backupList = null;
                if (backups != null)
                {
                    backupList = new List<BackupSetInfo>(backups.Where(b => RestoreUtils.IsBackupSupported(b)));

                    backupList.Sort(backupsComparer);

                    foreach (BackupSetInfo backup in backupList)
                    {
                        DataRow row = gridTable.NewRow();
                        row[RestoreColumn] = false;
                        row[NameColumn] = backup.Name;
                        row[TypeColumn] = GetTypeText(backup.Type);
                        row[StartDateColumn] = backup.StartDate;
                        row[FinishDateColumn] = backup.FinishDate;
                        row[SizeColumn] = backup.Size;
                        row[DatabaseColumn] = backup.DatabaseName;
                        row[ServerColumn] = backup.ServerName;
                        row[UserNameColumn] = backup.UserName;
                        row[PositionColumn] = backup.Position;
                        row[BackupColumn] = backup;
                        gridTable.Rows.Add(row);
                    }
                }
                UpdateDateTimeFilter(DateTime.MaxValue);
            }
            finally
            {
                gvMainView.EndUpdate();
            }

            if (gridTable.Rows.Count > 0)
                gvMainView.BestFitColumns();
        }

        /// <summary>
        /// The three jobs share one context and run in queue order; only the ServerBackups result
        /// is handled, reading the backups the context has gathered. An empty database name clears
        /// the grid at once. The name is returned so callers can make it the source and target.
        /// </summary>
        private string GetBackupsFromServer()
        {
            string database = (cbSourceDatabase.EditValue as string);
            if (!String.IsNullOrEmpty(database))
            {
                IDataConnectionSupport connectionSupport = ConnectionSupport;

                ServerBackupSetContext context = new ServerBackupSetContext(database);

                ServerBackupMediaSetsStatement mstmnt = new ServerBackupMediaSetsStatement(ServerMediaSets, connectionSupport, context);
                executor.ExecuteJob(mstmnt);

                ServerBackupMediaFamiliesStatement fstmnt = new ServerBackupMediaFamiliesStatement(ServerMediaFamilies, connectionSupport, context);
                executor.ExecuteJob(fstmnt);

                ServerBackupsStatement bstmnt = new ServerBackupsStatement(ServerBackups, connectionSupport, context);
                executor.ExecuteJob(bstmnt);
            }
            else
            {
                SetSourceBackups(null);
            }
            UpdateRestoreControl();
            return database;
        }

        /// <summary>
        /// For each file, a media-set job and then a backups job are queued on one shared context.
        /// Only the last file's backups job is named FileBackupsLast, so the handler fills the grid
        /// once with all files' backups: three files give FileBackups, FileBackups,
        /// FileBackupsLast.
        /// </summary>
        private void GetBackupsFromFiles()
        {
            IDataConnectionSupport connectionSupport = ConnectionSupport;

            FileBackupSetContext context = new FileBackupSetContext();

            if (backupFiles != null)
            {
                for (int i = 0; i < backupFiles.Length; i++)
                {
                    string fileName = backupFiles[i];
                    FileMediaSetsStatement mstmnt = new FileMediaSetsStatement(FileMediaSets, connectionSupport, fileName, context);
                    executor.ExecuteJob(mstmnt);

                    FileBackupsStatement bstmnt = new FileBackupsStatement((i == backupFiles.Length - 1) ? FileBackupsLast : FileBackups, connectionSupport, fileName, context);
                    executor.ExecuteJob(bstmnt);
                }
            }
            else
            {
                SetSourceBackups(null);
                UpdateFileDatabases(null);
            }
            UpdateRestoreControl();
        }

        /// <summary>
        /// The describe job's result sets SourceDatabase and the tail-log flags in
        /// executor_JobExecuted; nothing is queued for an empty source name.
        /// </summary>
        private void GetDatabaseObject()
        {
            if (!string.IsNullOrEmpty(SourceDatabaseName))
            {
                DatabaseDescribeAction job = new DatabaseDescribeAction(DescribeDatabaseObject, SourceDatabaseName, ConnectionSupport);
                executor.ExecuteJob(job);
            }
        }

        /// <summary>
        /// Reads the BackupSetInfo stored in the hidden Backup column.
        /// </summary>
        private BackupSetInfo GetBackup(DataRow row)
        {
            return (BackupSetInfo)row[BackupColumn];
        }

        #endregion Updates

        #region Data events

        /// <summary>
        /// Ignored while loading, because LoadStateInternal calls UpdateConnectionDatabase itself.
        /// </summary>
        private void cbConnection_PropertyChanged(object sender, PropertyChangedEventArgs<DestinationProperty> e)
        {
            if ((e.PropertyId == DestinationProperty.PredefinedDataConnection) && !IsLoading)
            {
                UpdateConnectionDatabase();
                UpdateButtons();
            }
        }

        /// <summary>
        /// Loading backups also returns the chosen name, which then becomes the target and the
        /// source. File names are renewed with their current folders.
        /// </summary>
        private void cbSourceDatabase_EditValueChanged(object sender, EventArgs e)
        {
            string database = GetBackupsFromServer();
            SetTargetDatabase(database, false);
            SetSourceDatabase(database);

            UpdateSettingsFiles(false);
        }

        /// <summary>
        /// No jobs are queued because backups for all files are already loaded. The date filter is
        /// rerun because CheckFileDatabase now matches a different database.
        /// </summary>
        private void cbFileDatabase_EditValueChanged(object sender, EventArgs e)
        {
            string database = cbFileDatabase.EditValue as string;
            SetTargetDatabase(database, false);
            SetSourceDatabase(database);

            UpdateDateTimeFilter(DateTime.MaxValue);
        }

        /// <summary>
        /// Updates the source name, points Settings.DatabaseFiles at its cached files and queues a
        /// describe job for it.
        /// </summary>
        private void SetSourceDatabase(string dbname)
        {
            SourceDatabaseName = dbname;
            UpdateDatabaseFilesSettings(dbname);
            GetDatabaseObject();
        }

        /// <summary>
        /// The setting is cleared first so a database with no cached files leaves it null. The
        /// lookup is case-sensitive.
        /// </summary>
        private void UpdateDatabaseFilesSettings(string sourceDatabase)
        {
            Settings.DatabaseFiles = null;
            if (!String.IsNullOrEmpty(sourceDatabase))
                databaseFiles.TryGetValue(sourceDatabase, out Settings.DatabaseFiles);
        }

        /// <summary>
        /// In server mode every set passes; in file mode only sets of the selected file database
        /// pass, compared ordinally.
        /// </summary>
        private bool CheckFileDatabase(string database)
        {
            return !rbFiles.Checked || string.Equals(database, (string)cbFileDatabase.EditValue, StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns the index of the set with the greatest StartDate not after toDate that also
        /// passes the file-database and support checks, or -1. Example: starts 10:00, 12:00 and
        /// 14:00 with toDate 13:00 give index 1. On equal dates the first index wins because the
        /// comparison is strict.
        /// </summary>
        private int GetLatestBackupIndex(DateTime toDate)
        {
            int backup = -1;
            if (backupList != null)
            {
                for (int i = 0; i < backupList.Count; i++)
                {
                    var currentSet = backupList[i];

                    if (!(currentSet.StartDate > toDate) && CheckFileDatabase(currentSet.DatabaseName) && RestoreUtils.IsBackupSupported(currentSet))
                    {
                        if (backup < 0 || currentSet.StartDate > backupList[backup].StartDate)
                            backup = i;
                    }
                }
            }
            return backup;
        }

        /// <summary>
        /// The mask gets the "last taken" wording only when this exact object is the newest
        /// eligible backup. The editor then shows the backup's start time; a null backup clears the
        /// text.
        /// </summary>
        private void UpdateDateTimeFilter(BackupSetInfo backup)
        {
            if (backup != null)
            {
                int latestBackupIndex = GetLatestBackupIndex(DateTime.MaxValue);

                BackupSetInfo latestBackup = latestBackupIndex >= 0 ? backupList[latestBackupIndex] : null;
                string editMask = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FullDateTimePattern;
                edRestoreTo.Properties.Mask.EditMask = latestBackup != null && ReferenceEquals(backup, latestBackup) ?
                    string.Format(MsSqlSR.BackupSetLastTaken, editMask) : editMask;
                edRestoreTo.DateTime = backup.StartDate;
            }
            else
            {
                edRestoreTo.Text = String.Empty;
            }
        }

        /// <summary>
        /// Picks the latest backup at or before toDate, makes its restore sequence the new
        /// Settings.BackupList and the grid's visible rows, and checks exactly those rows. With no
        /// match, the list is empty, not null, and filterItems becomes null so every row shows.
        /// </summary>
        private void UpdateDateTimeFilter(DateTime toDate)
        {
            int latestBackupIndex = GetLatestBackupIndex(toDate);

            BackupSetInfo backup = latestBackupIndex >= 0 ? backupList[latestBackupIndex] : null;

            Settings.BackupList = new List<BackupSetInfo>();

            if (backup != null)
            {
                IList<BackupSetInfo> restoreSequence = RestoreUtils.GetRestoreSequence(backupList, latestBackupIndex);
                filterItems = new HashSet<BackupSetInfo>(restoreSequence);
                Settings.BackupList.AddRange(restoreSequence);

                foreach (DataRow row in gridTable.Rows)
                    row[RestoreColumn] = filterItems.Contains(GetBackup(row));
            }
            else
            {
                edRestoreTo.Text = String.Empty;
                filterItems = null;
            }

            UpdateDateTimeFilter(backup);
            UpdateButtons();
        }

        /// <summary>
        /// e.ListSourceRow indexes gridTable directly. Handled is set only when hiding a row, so
        /// rows in the sequence still go through the grid's default visibility logic.
        /// </summary>
        private void gvMainView_CustomRowFilter(object sender, RowFilterEventArgs e)
        {
            if (filterItems != null)
            {
                BackupSetInfo backup = GetBackup(gridTable.Rows[e.ListSourceRow]);
                e.Visible = filterItems.Contains(backup);
                e.Handled = !e.Visible;
            }
        }

        #endregion Data events

        #region Filter events

        /// <summary>
        /// The chosen date runs the filter, which moves the editor to the start time of the backup
        /// found. That value replaces the one picked, so the editor snaps to an actual backup time.
        /// </summary>
        private void edRestoreTo_CloseUp(object sender, DevExpress.XtraEditors.Controls.CloseUpEventArgs e)
        {
            if (e.AcceptValue && (e.Value is DateTime))
            {
                UpdateDateTimeFilter((DateTime)e.Value);
                e.Value = edRestoreTo.DateTime;
            }
        }

        #endregion Filter events

        /// <summary>
        /// The name is stored only outside loading. Clearing ignoreSaveDatabaseFilesNames makes the
        /// next SaveState rename files for the new target.
        /// </summary>
        private void cbTargetDatabase_EditValueChanged(object sender, EventArgs e)
        {
            if (!IsLoading)
                TargetDatabaseName = cbTargetDatabase.EditValue as string;

            UpdateRestoreControl();
            UpdateButtons();

            ignoreSaveDatabaseFilesNames = false;
        }

        /// <summary>
        /// The restore-to editor is usable only with a valid connection and a chosen database for
        /// the active source mode; otherwise its text is cleared.
        /// </summary>
        private void UpdateRestoreControl()
        {
            edRestoreTo.Enabled = cbConnection.IsValid &&
                ((rbDatabase.Checked && !String.IsNullOrEmpty(cbSourceDatabase.EditValue as string)) ||
                (rbFiles.Checked && !String.IsNullOrEmpty(cbFileDatabase.EditValue as string))
                );
            if (!edRestoreTo.Enabled)
                edRestoreTo.Text = String.Empty;
        }

        #region ExecuteQuery

        /// <summary>
        /// The control auto-sizes to its description, so a size change re-centers it.
        /// </summary>
        private void waitControl_SizeChanged(object sender, EventArgs e)
        {
            UpdateWaitControlPosition(false);
        }

        /// <summary>
        /// Disables the whole layout and shows the wait control centered and on top while jobs run.
        /// </summary>
        private void executor_StartOperation(object sender, CancelEventArgs e)
        {
            tlpMain.Enabled = false;
            UpdateWaitControlPosition(true);
            waitControl.Visible = true;
            waitControl.BringToFront();
        }

        /// <summary>
        /// Reverses executor_StartOperation once the executor reports the operation done.
        /// </summary>
        private void executor_Done(object sender, AsyncOperationEventArgs e)
        {
            waitControl.Visible = false;
            tlpMain.Enabled = true;
        }

        /// <summary>
        /// Dispatches each finished job by name. A server backups result fills the grid and queues
        /// a file-list job for that database. The last file backups job fills the grid and
        /// file-database list, then queues a file-list job for every database found. Other cases
        /// cache file lists, store default folders, or store the described source database and set
        /// both tail-log flags from CanTakeTailLog.
        /// </summary>
        private void executor_JobExecuted(object sender, EventArgs<INamedJob> e)
        {
            switch (e.Value.Name)
            {
                case ServerDatabases:
                    UpdateSourceDatabases(((DatabasesStatement)e.Value).Databases);
                    break;
                case ServerBackups:
                    ServerBackupSetContext context = ((ServerBackupsStatement)e.Value).Context;
                    SetSourceBackups(context.Backups);
                    GetDatabaseFilesInfo(context.Database, context.Backups);
                    break;
                case FileBackupsLast:
                    FileBackupSetContext fileContext = ((FileBackupsStatement)e.Value).Context;
                    SetSourceBackups(fileContext.Backups);
                    UpdateFileDatabases(fileContext.Databases);
                    foreach (string dbName in fileContext.Databases)
                        GetDatabaseFilesInfo(dbName, fileContext.Backups);

                    break;
                case DatabaseFiles:
                    AddDatabaseFiles(((DatabaseFilesStatement)e.Value).Context);
                    break;
                case DefaultDatabaseFolders:
                    var wizzard = (SqlRestoreWizard)this.Wizard;
                    var job = (DefaultDatabaseFoldersStatement)e.Value;
                    DefaultDataFolder = job.DefaultDataFolder;
                    DefaultLogFolder = job.DefaultLogFolder;
                    break;
                case DescribeDatabaseObject:
                    SourceDatabase = ((DatabaseDescribeAction)e.Value).Database;
                    Settings.TakeTailLog = Settings.NoRecoveryTailLog = CanTakeTailLog();
                    break;
            }
            // Runs after every job, including names with no case.
            UpdateButtons();
        }

        /// <summary>
        /// An existing list object is cleared and refilled rather than replaced, so
        /// Settings.DatabaseFiles, which may hold the same list, sees the new files. Settings are
        /// re-pointed only when the result belongs to the current source database, compared
        /// case-insensitively.
        /// </summary>
        private void AddDatabaseFiles(DatabaseFilesContext databaseFilesContext)
        {
            List<DatabaseFileInfo> files = null;
            if (!databaseFiles.TryGetValue(databaseFilesContext.Database, out files))
            {
                files = new List<DatabaseFileInfo>();
                databaseFiles.Add(databaseFilesContext.Database, files);
            }
            else files.Clear();
            files.AddRange(databaseFilesContext.DatabaseFiles);

            if (string.Equals(databaseFilesContext.Database, GetSourceDatabase(), StringComparison.InvariantCultureIgnoreCase))
                UpdateDatabaseFilesSettings(databaseFilesContext.Database);
        }

        /// <summary>
        /// The file-database combo is used whenever the Database radio is not checked.
        /// </summary>
        private string GetSourceDatabase()
        {
            return (rbDatabase.CheckState != CheckState.Checked) ?
                   cbFileDatabase.EditValue as string : cbSourceDatabase.EditValue as string;
        }

        /// <summary>
        /// Queues a job that lists the files of dbName from the given backups; the result is stored
        /// by AddDatabaseFiles.
        /// </summary>
        private void GetDatabaseFilesInfo(string dbName, IEnumerable<BackupSetInfo> backups)
        {
            DatabaseFilesContext context = new DatabaseFilesContext(dbName, backups);
            var job = new DatabaseFilesStatement(DatabaseFiles, ConnectionSupport, context);
            executor.ExecuteJob(job);
        }

        #endregion ExecuteQuery

        #region RadioButton events

        /// <summary>
        /// Both radios share this handler, and the event from the radio being unchecked returns
        /// early, so the work runs once per switch. The server path returns the chosen name; the
        /// file path reloads from backupFiles and uses the file-database combo's current value.
        /// </summary>
        private void CheckedChanged(object sender, EventArgs e)
        {
            CheckEdit checkEdit = (CheckEdit)sender;
            if (!checkEdit.Checked)
                return;

            UpdateSourceControls();
            string database;
            if (sender == rbDatabase)
                database = GetBackupsFromServer();
            else
            {
                GetBackupsFromFiles();
                database = cbFileDatabase.EditValue as string;
            }
            SetSourceDatabase(database);
        }

        #endregion RadioButton events

        #region TextEdit events

        /// <summary>
        /// Files from the browse dialog are shown joined by ", " so UpdateBackupFiles can split the
        /// text back into the same list. Backups are then loaded from them directly.
        /// </summary>
        private void SetBackupFiles(string[] files)
        {
            backupFiles = files;
            StringBuilder sb = new StringBuilder();
            if (backupFiles != null)
            {
                foreach (string file in backupFiles)
                {
                    if (sb.Length > 0)
                        sb.Append(", ");
                    sb.Append(file);
                }
            }
            tbFiles.Text = sb.ToString();
            GetBackupsFromFiles();
        }

        /// <summary>
        /// Splits on commas and trims each part: "a.bak, b.bak" gives "a.bak" and "b.bak".
        /// Whitespace-only text gives null, which clears the grid and file databases.
        /// </summary>
        private void UpdateBackupFiles()
        {
            backupFiles = string.IsNullOrWhiteSpace(tbFiles.Text) ? null : tbFiles.Text.Split(',').Select(i => i.Trim()).ToArray();
                    
            GetBackupsFromFiles();
        }

        /// <summary>
        /// Each comma-separated entry is checked on the server, and the first missing file stops
        /// the check. On failure, an error shows and backupFiles becomes null without reloading the
        /// grid. Valid or empty text reloads backups from the text.
        /// </summary>
        private void tbFiles_Validating(object sender, CancelEventArgs e)
        {
            bool valid = true;
            if (!string.IsNullOrWhiteSpace(tbFiles.Text))
            {
                foreach (var file in tbFiles.Text.Split(','))
                {
                    if (!SqlFolderBrowserProvider.IsFileExist(ConnectionSupport, file.Trim()))
                    {
                        valid = false;
                        break;
                    }
                }
            }

            if (!valid)
            {
                tbFiles.ErrorText = ErrorsRes.InvalidValue;
                backupFiles = null;
            }
            else
            {
                tbFiles.ErrorText = string.Empty;
                UpdateBackupFiles();
            }
            UpdateButtons();
        }

        /// <summary>
        /// Opens a browser over the server's file system through the connection, starting in its
        /// backup directory with file display on. Picking files with OK loads backups from them.
        /// </summary>
        private void tbFiles_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            IDataConnectionSupport connectionSupport = ConnectionSupport;
            SqlFolderBrowserProvider provider = new SqlFolderBrowserProvider(connectionSupport);

            string initialDir = SqlFolderBrowserProvider.GetBackupDirectory(connectionSupport);
            using (FolderBrowserForm form = new FolderBrowserForm(provider, initialDir))
            {
                form.MaximizeBox = true;
                form.TrackSelectedPath = true;
                form.ShowFiles = true;
                form.Filter = MsSqlSR.SqlBackupDatabaseFolderBrowserFilter;
                form.Text = string.Format(MsSqlSR.RestoreSourceTargetPage_BrowseFiles_Caption, connectionSupport.DataConnection.Text);
                form.HeaderText = MsSqlSR.RestoreSourceTargetPage_BrowseFiles_Header;
                if (form.ShowDialog() == DialogResult.OK)
                    SetBackupFiles(form.SelectedFiles);
            }
        }
        #endregion TextEdit events

        #region Backups Filter

        /// <summary>
        /// When the Restore check editor opens, each click in it is posted at once, so
        /// gvMainView_CellValueChanged runs without leaving the cell. Any earlier editor's handler
        /// is detached first.
        /// </summary>
        private void gvMainView_ShownEditor(object sender, EventArgs e)
        {
            if (activeEditor != null)
                activeEditor.EditValueChanged -= activeEditor_EditValueChanged;
            activeEditor = null;
            BaseEdit editor = gvMainView.ActiveEditor;
            if (gvMainView.FocusedColumn.FieldName == RestoreColumn && editor is CheckEdit)
            {
                activeEditor = editor;
                activeEditor.EditValueChanged += activeEditor_EditValueChanged;
            }
        }

        /// <summary>
        /// Detaches the check editor's handler so a hidden editor no longer posts values.
        /// </summary>
        private void gvMainView_HiddenEditor(object sender, EventArgs e)
        {
            if (activeEditor != null)
                activeEditor.EditValueChanged -= activeEditor_EditValueChanged;
            activeEditor = null;
        }

        /// <summary>
        /// Walks the view's rows by handle, so rows hidden by the custom filter are skipped.
        /// reverse starts from the last row. Handles with no DataRow are passed over, and the walk
        /// stops when the action returns false.
        /// </summary>
        private void LoopGridRows(bool reverse, Func<DataRow, BackupSetInfo, bool> action)
        {
            if (action != null)
            {
                int step = reverse ? -1 : 1;
                int rowHandle = reverse ? gvMainView.RowCount - 1 : 0;
                    
                for (; rowHandle >= 0 && rowHandle < gvMainView.RowCount; rowHandle += step)
                {
                    DataRow row = gvMainView.GetDataRow(rowHandle);
                    if (row != null)
                    {
                        BackupSetInfo backupSet = GetBackup(row);

                        if (!action(row, backupSet))
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Walks rows from last to first. The clicked set and each earlier set that
        /// IsBackupsInSequenceByDates links to the current anchor are checked, and the anchor moves
        /// back to each match; all other rows are unchecked, even later checked ones. Inserting at
        /// index 0 returns the list oldest-first: with rows A, B, C, D, checking C unchecks D and,
        /// if B links to C and A to B, returns A, B, C. The list here is a local.
        /// </summary>
        private List<BackupSetInfo> CheckLinkedBackups(BackupSetInfo backupSet)
        {
            List<BackupSetInfo> backupList = new List<BackupSetInfo>();

            try
            {
                gvMainView.BeginUpdate();
                LoopGridRows(true, (row, rowBackupSet) =>
                {
                    if (rowBackupSet == backupSet || RestoreUtils.IsBackupsInSequenceByDates(rowBackupSet, backupSet))
                    {
                        row[RestoreColumn] = true;
                        backupSet = rowBackupSet;

                        backupList.Insert(0, backupSet);
                    }
                    else
                    {
                        row[RestoreColumn] = false;
                    }
                    return true;
                });
            }
            finally
            {
                gvMainView.EndUpdate();
            }
            return backupList;
        }

        /// <summary>
        /// Walks the rows from first to last and clears the unchecked set and every later set that
        /// depends on it. Each match moves the anchor forward. All other checked rows are returned,
        /// and they become the remaining restore list.
        /// </summary>
        private List<BackupSetInfo> UncheckLinkedBackups(BackupSetInfo backupSet)
        {
            List<BackupSetInfo> backupList = new List<BackupSetInfo>();

            try
            {
                gvMainView.BeginUpdate();
                LoopGridRows(false, (row, currentBackupSet) =>
                {
                    // The anchor is passed first here, the reverse of the check walk, because this
                    // walk runs forward from earlier sets to the later sets that depend on them.
                    if (currentBackupSet == backupSet || RestoreUtils.IsBackupsInSequenceByDates(backupSet, currentBackupSet))
                    {
                        row[RestoreColumn] = false;
                        backupSet = currentBackupSet;
                    }
                    else if ((bool)row[RestoreColumn])
                    {
                        backupList.Add(currentBackupSet);
                    }
                    return true;
                });
            }
            finally
            {
                gvMainView.EndUpdate();
            }
            return backupList;
        }

        /// <summary>
        /// The row's Restore value after the change chooses the direction, and the returned list
        /// replaces Settings.BackupList. The restore-to editor then shows the newest StartDate in
        /// that list, with the first one kept on ties; an empty list clears it.
        /// </summary>
        private void gvMainView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            DataRow dataRow = gvMainView.GetDataRow(e.RowHandle);
            BackupSetInfo backup = GetBackup(dataRow);

            Settings.BackupList = (bool)dataRow[RestoreColumn] ? CheckLinkedBackups(backup) : UncheckLinkedBackups(backup);

            if (Settings.BackupList.Count > 0)
            {
                BackupSetInfo latestBackup = Settings.BackupList[0];

                for (int i = 1; i < Settings.BackupList.Count; i++)
                {
                    BackupSetInfo currentBackup = Settings.BackupList[i];
                    if (currentBackup.StartDate > latestBackup.StartDate)
                        latestBackup = currentBackup;
                }

                UpdateDateTimeFilter(latestBackup);
            }
            else
            {
                edRestoreTo.Text = String.Empty;
            }

            UpdateButtons();
        }

        /// <summary>
        /// Commits the check editor's value to the row so CellValueChanged fires immediately.
        /// </summary>
        private void activeEditor_EditValueChanged(object sender, EventArgs e)
        {
            gvMainView.PostEditor();
        }

        #endregion Backups Filter

        /// <summary>
        /// After the base page saves, file restore names are rewritten unless a reload-free return
        /// left them as they were.
        /// </summary>
        public override void SaveState()
        {
            base.SaveState();
            if(!ignoreSaveDatabaseFilesNames)
                UpdateDatabaseFilesNames();
        }

        /// <summary>
        /// Each file of the source database gets a new RestoreAs path for the current source and
        /// target names; nothing happens when no file list is set.
        /// </summary>
        private void UpdateDatabaseFilesNames()
        {
            SqlRestoreSettings settings = Settings;
            if (settings.DatabaseFiles != null)
            {
                foreach (DatabaseFileInfo file in settings.DatabaseFiles)
                    ChangeRestoreAs(file, SourceDatabaseName, TargetDatabaseName);
            }
        }

        /// <summary>
        /// The new path is the default folder for the file's type plus the original file name with
        /// the source name replaced; the original folder is dropped. Example: source "Sales" and
        /// target "Sales2" turn "Sales_log.ldf" into "Sales2_log.ldf" and "SalesArchive.mdf" into
        /// "Sales2Archive.mdf", while "OldSales.mdf" keeps its name because a letter precedes the
        /// match.
        /// </summary>
        private void ChangeRestoreAs(DatabaseFileInfo file, string sourceDatabase, string destDatabase)
        {
            // The source name is replaced by the target name where it does not continue a word,
            // and the match is case-sensitive. A file whose name lacks the source name keeps its
            // original name.
            string fileName = Regex.Replace(Path.GetFileName(file.OriginalFileName), @"(?<![\p{L}\p{N}])" + Regex.Escape(sourceDatabase), m => destDatabase);
            string folder = GetDefaultFolder(file.FileType);
            file.RestoreAs = Path.Combine(folder, fileName);
        }

        #region InitializeStrings

        /// <summary>
        /// Replaces the designer captions with resource strings after InitializeComponent. The
        /// hidden Backup column gets no caption.
        /// </summary>
        private void InitializeStrings()
        {
            // Strings
            this.lbFileDatabase.Text = Devart.SytaTor.SqlServer.MsSqlRes.SourceTargetRestorePage_lbFileDatabase_Text;
            this.gbRestoreSource.Text = Devart.SytaTor.SqlServer.MsSqlRes.SourceTargetRestorePage_gbRestoreSource_Text;
            this.lbTargetDatabase.Text = Devart.SytaTor.SqlServer.MsSqlRes.SourceTargetRestorePage_lbTargetDatabase_Text;
            this.lbRestoreTo.Text = Devart.SytaTor.SqlServer.MsSqlRes.SourceTargetRestorePage_lbRestoreTo_Text;
            this.gbRestoreTarget.Text = Devart.SytaTor.SqlServer.MsSqlRes.SourceTargetRestorePage_gbRestoreTarget_Text;
            this.clRestore.Caption = Devart.SytaTor.SqlServer.MsSqlRes.SourceTargetRestorePage_clRestore_Caption;
            this.clName.Caption = Devart.SytaTor.SqlServer.MsSqlRes.SourceTargetRestorePage_clName_Caption;
            this.clType.Caption = Devart.SytaTor.SqlServer.MsSqlRes.SourceTargetRestorePage_clType_Caption;
            this.clStartDate.Caption = Devart.SytaTor.SqlServer.MsSqlRes.SourceTargetRestorePage_clStartDate_Caption;
            this.clFinishDate.Caption = Devart.SytaTor.SqlServer.MsSqlRes.SourceTargetRestorePage_clFinishDate_Caption;
            this.clSize.Caption = Devart.SytaTor.SqlServer.MsSqlRes.SourceTargetRestorePage_clSize_Caption;
            this.clDatabase.Caption = Devart.SytaTor.SqlServer.MsSqlRes.SourceTargetRestorePage_clDatabase_Caption;
            this.clServer.Caption = Devart.SytaTor.SqlServer.MsSqlRes.SourceTargetRestorePage_clServer_Caption;
            this.clUserName.Caption = Devart.SytaTor.SqlServer.MsSqlRes.SourceTargetRestorePage_clUserName_Caption;
            this.clPosition.Caption = Devart.SytaTor.SqlServer.MsSqlRes.SourceTargetRestorePage_clPosition_Caption;
            this.gbBackupSet.Text = Devart.SytaTor.SqlServer.MsSqlRes.SourceTargetRestorePage_gbBackupSet_Text;
            this.rbDatabase.Properties.Caption = Devart.SytaTor.SqlServer.MsSqlRes.SourceTargetRestorePage_rbDatabase_Properties_Caption;
            this.rbFiles.Properties.Caption = Devart.SytaTor.SqlServer.MsSqlRes.SourceTargetRestorePage_rbFiles_Properties_Caption;
        }
        #endregion InitializeStrings
    }
}
