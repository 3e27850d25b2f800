/*
 * Lets the user choose where a SQL Server restore reads its backups from and which database it
 * restores into. The user picks a connection, then either a source database, whose backup history
 * is read from the server, or a comma-separated list of backup files. Each load is handed to
 * asyncActions, and OnActionCompleted routes the results by action name into the source lists, the
 * backup-set grid and a per-database file cache. Choosing a restore point, by date or by ticking
 * grid rows, keeps a chain of backup sets checked and stores it in JpxR().Jpi0. SaveState then
 * renames the target file paths after the target database, unless the target is unchanged since a
 * repeat visit.
 */
#pragma warning disable 108
#pragma warning disable 114

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.IO;
using Devart.Shell;
using Devart.SytaTor.Controls;
using Devart.SytaTor.UI.Interfaces;
using Devart.SytaTor.SqlServer;
using Devart.Shell.Controls;
using Devart.SytaTor;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Columns;
using DevExpress.Utils;

namespace p9au
{
  internal class SourceTargetRestorePage : qpxb
  {
    /// <summary>
    /// Receives every background action through VplJ. Its StartOperation and Done events show and
    /// hide the wait overlay, and each finished action comes back through OnActionCompleted, where
    /// the action's Name selects the handler.
    /// </summary>
    private Aplu asyncActions = new Aplu();

    /// <summary>
    /// File lists per database name, filled by StoreDatabaseFiles from "DatabaseFiles" results.
    /// Keys use the dictionary's default case-sensitive comparison.
    /// </summary>
    private Dictionary<string, List<EpiD>> databaseFilesByName = new Dictionary<string, List<EpiD>>();

    /// <summary>
    /// Paths in file mode, taken from the browser or parsed from tbFiles. Null makes
    /// LoadFileBackups clear the grid and the file database list instead of loading.
    /// </summary>
    private string[] backupFiles;

    /// <summary>
    /// Sets shown in the grid, already filtered by RpiN.TpiB and sorted by backupSetComparer. Row i
    /// of dtBackupSets holds backupSets[i] after each fill. Null when nothing has been loaded.
    /// </summary>
    private List<ypiE> backupSets;

    /// <summary>
    /// The current restore chain. OnCustomRowFilter hides every grid row whose set is not in it,
    /// and null turns that filtering off.
    /// </summary>
    private HashSet<ypiE> selectedBackupSets;

    /// <summary>
    /// Set on every load after the first and cleared when the target combo changes. While it is
    /// true, SaveState leaves the target file names alone.
    /// </summary>
    private bool targetUnchanged;

    /// <summary>
    /// The open check editor of the Restore column, kept so its EditValueChanged handler can be
    /// detached when another editor opens or it closes.
    /// </summary>
    private BaseEdit restoreEditor;

    /// <summary>
    /// Sort order for backupSets, so it also sets the grid row order that ForEachRow and the row
    /// selectors walk.
    /// </summary>
    private rpio backupSetComparer = new rpio();

    /// <summary>
    /// The target combo starts without a connection until UpdateConnection supplies one. The async
    /// handlers are attached here, before any load can queue an action.
    /// </summary>
    public SourceTargetRestorePage(IWizard wizard) : base(wizard) {
      InitializeComponent();
      IIocContainer container = Devart.Shell.ServiceManager.GetContainer(Constants.SqlProviderId);
      cbTargetDatabase.Presenter = container.Resolve<IDatabaseComboBoxPresenter>();
      cbTargetDatabase.ConnectionSupport = null;
      LocalizeComponent();
      InitializeColumns();
      SubscribeOperationEvents(true);
      cbConnection.DestinationPresenter = container.Resolve<IDestinationPresenter>();
      cbConnection.SetProperty(DestinationProperty.PersistentConnection, Constants.SqlProviderId);
    }

    /// <summary>
    /// Both branches build delegates from the same methods. Delegates over the same target and
    /// method compare equal, so the removal on Dispose detaches exactly what was added.
    /// </summary>
    private void SubscribeOperationEvents(bool subscribe)
    {
      if (subscribe)
      {
        asyncActions.StartOperation += new EventHandler<CancelEventArgs>(OnStartOperation);
        asyncActions.Done += new EventHandler<AsyncOperationEventArgs>(OnOperationDone);
        asyncActions.cpl3(new EventHandler<Devart.Shell.EventArgs<lp8a>>(OnActionCompleted));
      }
      else
      {
        asyncActions.StartOperation -= new EventHandler<CancelEventArgs>(OnStartOperation);
        asyncActions.Done -= new EventHandler<AsyncOperationEventArgs>(OnOperationDone);
        asyncActions.MplR(new EventHandler<Devart.Shell.EventArgs<lp8a>>(OnActionCompleted));
      }
    }

    /// <summary>
    /// The column names must match the keys used in FillBackupSets and below. PopulateColumns
    /// builds the grid columns from these names, so they are set first.
    /// </summary>
    private void InitializeColumns()
    {
      clRestore.ColumnName = "Restore";
      clName.ColumnName = "Name";
      clType.ColumnName = "Type";
      clStartDate.ColumnName = "StartDate";
      clFinishDate.ColumnName = "FinishDate";
      clSize.ColumnName = "Size";
      clDatabase.ColumnName = "Database";
      clServer.ColumnName = "Server";
      clUserName.ColumnName = "UserName";
      clPosition.ColumnName = "Position";
      clBackup.ColumnName = "Backup";
      gvMainView.PopulateColumns(dtBackupSets);

      // Every column starts read-only. Only Restore is made editable below, and Backup, which
      // holds the ypiE object, is hidden.
      foreach (GridColumn column in gvMainView.Columns)
      {
        column.OptionsColumn.AllowEdit = false;
        column.OptionsColumn.AllowMove = false;
        column.OptionsColumn.AllowSort = DefaultBoolean.False;
        column.OptionsColumn.AllowSize = true;
        column.OptionsColumn.AllowFocus = true;
      }
      gvMainView.Columns["Restore"].MinWidth = 20;
      gvMainView.Columns["Restore"].OptionsColumn.AllowEdit = true;
      gvMainView.Columns["Name"].Width = 200;
      gvMainView.Columns["Type"].Width = 150;
      gvMainView.Columns["StartDate"].DisplayFormat.FormatType = FormatType.DateTime;
      gvMainView.Columns["StartDate"].DisplayFormat.FormatString = "G";
      gvMainView.Columns["FinishDate"].DisplayFormat.FormatType = FormatType.DateTime;
      gvMainView.Columns["FinishDate"].DisplayFormat.FormatString = "G";
      gvMainView.Columns["Database"].Width = 100;
      gvMainView.Columns["Server"].Width = 200;
      gvMainView.Columns["UserName"].Width = 150;
      gvMainView.Columns["Backup"].Visible = false;
    }

    /// <summary>
    /// On the first load the connection list is filled and set to the page's current connection,
    /// and UpdateConnection then runs the whole setup. On a repeat visit only the source
    /// description and the file names are refreshed, and existing folders are kept.
    /// </summary>
    protected override void LoadStateInternal(bool firstLoad)
    {
      base.LoadStateInternal(firstLoad);
      if (firstLoad)
      {
        IDataConnectionSupport dataConnectionSupport = ConnectionSupport;
        cbConnection.InitializeConnections();
        if (dataConnectionSupport != null)
        {
          cbConnection.SetProperty(DestinationProperty.Connection, dataConnectionSupport.DataConnection);
        }
        UpdateConnection();
        UpdateSourceControls();
      }
      else if (IsRepeating)
      {
        DescribeSourceDatabase();
        UpdateBackupFileNames(false);
      }
      // For example, on the first visit targetUnchanged is false, so SaveState renames files. On a
      // later visit it is true until OnTargetDatabaseChanged clears it.
      targetUnchanged = !firstLoad;
      UpdateButtons();
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      // Only a visible overlay is moved here.
      CenterWaitControl(false);
    }

    /// <summary>
    /// Handlers are detached and pending actions cancelled before the base disposes the controls
    /// those handlers touch.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        SubscribeOperationEvents(false);
        asyncActions.Cancel();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// If the page is loading, or a non-empty name is forced (restoreSelection false), the combo is
    /// cleared and set to that exact name. Otherwise the combo restores its own selection and
    /// returns it. Either way spxp receives the resulting name. For example, picking source "Sales"
    /// calls this with false, so the target becomes "Sales". An empty name with false falls through
    /// to the restore branch.
    /// </summary>
    private void SelectTargetDatabase(string database, bool restoreSelection)
    {
      if (IsLoading || (!restoreSelection && !string.IsNullOrEmpty(database)))
      {
        cbTargetDatabase.Clear();
        cbTargetDatabase.SetValue(database);
        spxp(database);
      }
      else
      {
        spxp(cbTargetDatabase.TryRestoreSelectedDatabase(database));
      }
    }

    /// <summary>
    /// Outside loading, ConnectionSupport follows the selected destination connection, or null when
    /// there is none. The connection is opened if needed. ServerInformation must be an i9f2,
    /// because the explicit cast throws otherwise.
    /// </summary>
    private void UpdateConnection()
    {
      if (!IsLoading)
      {
        IDataConnection dataConnection = (IDataConnection)cbConnection.GetProperty(DestinationProperty.Connection);
        ConnectionSupport = dataConnection != null ? dataConnection.ConnectionSupport : null;
      }
      IDataConnectionSupport dataConnectionSupport = ConnectionSupport;
      if (dataConnectionSupport != null && !dataConnectionSupport.IsOpen)
      {
        dataConnectionSupport.Open();
      }

      bool flag = false;
      if (dataConnectionSupport != null)
      {
        flag = ((i9f2)dataConnectionSupport.ServerInformation).G9fK;
      }

      // The three group boxes stay enabled only for a valid connection whose G9fK is false.
      bool flag2 = cbConnection.IsValid && flag == false;
      gbRestoreSource.Enabled = flag2;
      gbRestoreTarget.Enabled = flag2;
      gbBackupSet.Enabled = flag2;

      cbTargetDatabase.ConnectionSupport = dataConnectionSupport;
      // Vpx9() is preferred, with lpxQ() as the fallback. restoreSelection true lets the combo
      // keep a selection it can restore.
      SelectTargetDatabase(Vpx9() ?? lpxQ(), true);
      if (dataConnectionSupport != null)
      {
        // These two results arrive in OnActionCompleted: the database list fills cbSourceDatabase,
        // and the folder result goes to vpxx and opx8.
        TpYz action = new TpYz("ServerDatabases", dataConnectionSupport);
        asyncActions.VplJ(action);
        asyncActions.VplJ(new Lp8l("DefaultDatabaseFolders", dataConnectionSupport));
      }
      // Passing true resets both backup folders to the server's default backup path.
      UpdateBackupFileNames(true);
      // All controls, actions and paths are set before the throw. UpdateButtons runs first so the
      // buttons match the disabled groups when the MessageException leaves this method.
      if (flag)
      {
        UpdateButtons();

        throw new MessageException(MsSqlSR.BackupAndRestore_ServerNotSupported);
      }
    }

    /// <summary>
    /// Builds the two backup paths, TpYv and ipYr, from the target name Vpx9() with double quotes
    /// removed and one shared local timestamp. Both folders are kept unless a reset is asked for,
    /// or either is empty (Path.GetDirectoryName of null gives null), in which case both take
    /// "DefaultBackupPath". For example, target "Sales" at 14:05:09 gives
    /// "Sales_RollbackUndo_&lt;yyyy-MM-dd&gt;_14-05-09.bak" and
    /// "Sales_LogBackup_&lt;yyyy-MM-dd&gt;_14-05-09.bak". A null target gives names that start with
    /// "_". An empty folder leaves just the file name.
    /// </summary>
    private void UpdateBackupFileNames(bool databaseFoldersChanged)
    {
      IDataConnectionSupport dataConnectionSupport = ConnectionSupport;
      if (dataConnectionSupport != null)
      {
        string text = Path.GetDirectoryName(JpxR().TpYv);
        string text2 = Path.GetDirectoryName(JpxR().ipYr);
        if (databaseFoldersChanged || string.IsNullOrEmpty(text) || string.IsNullOrEmpty(text2))
        {
          text = (text2 = (dataConnectionSupport.ServerInformation.GetProperty("DefaultBackupPath") as string));
        }

        DateTime now = DateTime.Now;
        string text3 = Vpx9()?.Replace("\"", string.Empty);
        string text4 = string.Format("{0}_RollbackUndo_{1}_{2}.bak", text3, now.ToString("yyyy-MM-dd"), now.ToString("HH-mm-ss"));
        string text5 = string.Format("{0}_LogBackup_{1}_{2}.bak", text3, now.ToString("yyyy-MM-dd"), now.ToString("HH-mm-ss"));
        JpxR().TpYv = Path.Combine(text ?? string.Empty, text4);
        JpxR().ipYr = Path.Combine(text2 ?? string.Empty, text5);

      }
      else
      {
        // Without a connection both paths are cleared.
        JpxR().TpYv = (JpxR().ipYr = null);
      }
    }

    private void UpdateSourceControls()
    {
      // The Database radio enables the source combo. The Files radio enables the files box, the
      // file database label and its combo.
      cbSourceDatabase.Enabled = (rbDatabase.CheckState == CheckState.Checked);
      bool flag;
      lbFileDatabase.Enabled = (flag = (cbFileDatabase.Enabled = rbFiles.CheckState == CheckState.Checked));
      tbFiles.Enabled = flag;
    }

    /// <summary>
    /// force lets OnStartOperation place the overlay before it becomes visible. Integer division
    /// centres it: a width of 619 and an overlay of 148 give Left 235.
    /// </summary>
    private void CenterWaitControl(bool force)
    {
      if (waitControl != null && (waitControl.Visible | force))
      {
        waitControl.Left = (Width - waitControl.Width) / 2;
        waitControl.Top = (Height - waitControl.Height) / 2;
      }
    }

    /// <summary>
    /// Refills the list and selects the first entry that equals lpxQ() under invariant,
    /// case-sensitive comparison. With no match, or an empty lpxQ(), EditValue becomes null. A
    /// changed EditValue can raise OnSourceDatabaseChanged, which loads that database's backups.
    /// </summary>
    private void FillSourceDatabases(IList<string> databases)
    {
      DevExpress.XtraEditors.Controls.ComboBoxItemCollection items = cbSourceDatabase.Properties.Items;
      items.Clear();
      string a = lpxQ();
      bool flag = !string.IsNullOrEmpty(a);
      int num = -1;
      foreach (string item in databases)
      {
        int num2 = items.Add(item);
        if (flag && string.Compare(item, a, StringComparison.InvariantCulture) == 0)
        {
          num = num2;
          flag = false;
        }
      }

      // num stays -1 unless a match was found.
      cbSourceDatabase.EditValue = ((num >= 0) ? items[num] : null);
    }

    /// <summary>
    /// Null or empty input leaves the list empty with a null value. Otherwise the first file
    /// database is selected, which can raise OnFileDatabaseChanged.
    /// </summary>
    private void FillFileDatabases(IEnumerable<string> files)
    {
      DevExpress.XtraEditors.Controls.ComboBoxItemCollection items = cbFileDatabase.Properties.Items;
      items.Clear();
      if (files != null)
      {
        foreach (string file in files)
        {
          items.Add(file);
        }
      }
      cbFileDatabase.EditValue = ((items.Count > 0) ? items[0] : null);
    }

    /// <summary>
    /// Maps each backup kind to its localized label. Any other value shows the glossary's Unknown
    /// text.
    /// </summary>
    private string GetBackupTypeName(hpip type)
    {
      switch (type)
      {
        case hpip.Database:
          return MsSqlSR.BackupDatabaseBackupTypeFull;
        case hpip.DifferentialDatabase:
          return MsSqlSR.BackupDatabaseBackupTypeDifferential;
        case hpip.Log:
          return MsSqlSR.BackupDatabaseBackupTypeTransLog;
        case hpip.Partial:
          return MsSqlSR.BackupDatabaseBackupTypePartial;
        case hpip.DifferentialPartial:
          return MsSqlSR.BackupDatabaseBackupTypeDifferentialPartial;
        default:
          return GlossaryRes.Unknown;
      }
    }

    /// <summary>
    /// Rebuilds the grid inside BeginUpdate/EndUpdate, so the view redraws once. Sets failing
    /// RpiN.TpiB are dropped. Every row starts unticked and keeps its ypiE in Backup for
    /// GetBackupSet. SelectBackupSets(DateTime.MaxValue) then ticks the chain ending at the latest
    /// matching set. With null input the grid is emptied and backupSets stays null.
    /// </summary>
    private void FillBackupSets(IEnumerable<ypiE> sets)
    {
      gvMainView.BeginUpdate();

      try
      {
        dtBackupSets.Rows.Clear();
        backupSets = null;
        if (sets != null)
        {
          backupSets = new List<ypiE>(
          from b in sets
          where RpiN.TpiB(b)
          select b);

          backupSets.Sort(backupSetComparer);
          foreach (ypiE item in backupSets)
          {
            DataRow dataRow = dtBackupSets.NewRow();
            dataRow["Restore"] = false;
            dataRow["Name"] = item.Hpin;
            dataRow["Type"] = GetBackupTypeName(item.bpih);
            dataRow["StartDate"] = item.npiP;
            dataRow["FinishDate"] = item.opiq;
            dataRow["Size"] = item.Tpi1;
            dataRow["Database"] = item.zpig;
            dataRow["Server"] = item.kpiZ;
            dataRow["UserName"] = item.Spii;
            dataRow["Position"] = item.fpiY;
            dataRow["Backup"] = item;
            dtBackupSets.Rows.Add(dataRow);
          }
        }
        SelectBackupSets(DateTime.MaxValue);
      }
      finally
      {
        gvMainView.EndUpdate();
      }

      // Best-fit sizing runs only when there are rows to measure.
      if (dtBackupSets.Rows.Count > 0)
      {
        ((GridView)gvMainView).BestFitColumns();
      }
    }

    /// <summary>
    /// All three actions share one EpYo, and only "ServerBackups" is handled on completion, reading
    /// the collected data through fplM(). With no source database the grid is cleared instead.
    /// Returns the selected name, possibly null, for OnSourceDatabaseChanged and
    /// OnSourceTypeChanged.
    /// </summary>
    private string LoadServerBackups()
    {
      string text = cbSourceDatabase.EditValue as string;
      if (!string.IsNullOrEmpty(text))
      {
        IDataConnectionSupport connection = ConnectionSupport;
        EpYo args = new EpYo(text);
        xplL action = new xplL("ServerMediaSets", connection, args);
        asyncActions.VplJ(action);
        nplN action2 = new nplN("ServerMediaFamilies", connection, args);
        asyncActions.VplJ(action2);
        Tpla action3 = new Tpla("ServerBackups", connection, args);
        asyncActions.VplJ(action3);
      }
      else
      {
        FillBackupSets(null);
      }
      UpdateRestoreToState();
      return text;
    }

    /// <summary>
    /// Each file gets a media-set action and a backups action, all sharing one ppYU. Only the last
    /// file's backups action is named "FileBackupsLast", the only file-mode name OnActionCompleted
    /// handles, so the grid is filled once. For example, three files queue three "FileMediaSets",
    /// then "FileBackups", "FileBackups", "FileBackupsLast". An empty array queues nothing and
    /// leaves the grid as it was.
    /// </summary>
    private void LoadFileBackups()
    {
      IDataConnectionSupport connection = ConnectionSupport;
      ppYU args = new ppYU();
      if (backupFiles != null)
      {
        for (int i = 0; i < backupFiles.Length; i++)
        {
          string text = backupFiles[i];

          Lp8N action = new Lp8N("FileMediaSets", connection, text, args);
          asyncActions.VplJ(action);
          ip82 action2 = new ip82((i == backupFiles.Length - 1) ? "FileBackupsLast" : "FileBackups", connection, text, args);
          asyncActions.VplJ(action2);

        }
      }
      else
      {
        FillBackupSets(null);
        FillFileDatabases(null);
      }
      UpdateRestoreToState();
    }

    /// <summary>
    /// Asks for a description only when lpxQ() is set. The result is stored by the
    /// "DescribeDatabaseObject" case of OnActionCompleted.
    /// </summary>
    private void DescribeSourceDatabase()
    {
      if (!string.IsNullOrEmpty(lpxQ()))
      {
        GpYm action = new GpYm("DescribeDatabaseObject", lpxQ(), ConnectionSupport);
        asyncActions.VplJ(action);
      }
    }

    private ypiE GetBackupSet(DataRow row)
    {
      return (ypiE)row["Backup"];
    }

    /// <summary>
    /// Reacts only to a changed connection outside loading. LoadStateInternal does the same setup
    /// itself during the first load.
    /// </summary>
    private void OnDestinationPropertyChanged(object sender, Devart.Shell.PropertyChangedEventArgs<DestinationProperty> e)
    {
      if (e.PropertyId == DestinationProperty.Connection && !IsLoading)
      {
        UpdateConnection();
        UpdateButtons();
      }
    }

    /// <summary>
    /// First loads the backups, then forces the target to the source name, attaches that database's
    /// files, and finally recomputes the backup file names in the current folders.
    /// </summary>
    private void OnSourceDatabaseChanged(object sender, EventArgs e)
    {
      string databaseName = LoadServerBackups();
      SelectTargetDatabase(databaseName, false);
      SetActiveDatabase(databaseName);
      UpdateBackupFileNames(false);
    }

    /// <summary>
    /// The file database is copied to the target only while the target is blank. The chain is
    /// chosen again because IsMatchingDatabase reads cbFileDatabase.
    /// </summary>
    private void OnFileDatabaseChanged(object sender, EventArgs e)
    {
      string database = cbFileDatabase.EditValue as string;
      if (string.IsNullOrWhiteSpace(Vpx9()))
      {
        SelectTargetDatabase(database, false);
      }
      SetActiveDatabase(database);
      SelectBackupSets(DateTime.MaxValue);
    }

    /// <summary>
    /// Passes the name to wpxk, attaches its cached file list, and requests a fresh description.
    /// </summary>
    private void SetActiveDatabase(string active)
    {
      wpxk(active);
      UpdateDatabaseFiles(active);
      DescribeSourceDatabase();
    }

    /// <summary>
    /// Vpid is cleared first, so a database with no cached files, or a blank name, leaves no file
    /// list attached.
    /// </summary>
    private void UpdateDatabaseFiles(string database)
    {
      JpxR().Vpid = null;
      if (!string.IsNullOrEmpty(database))
      {
        databaseFilesByName.TryGetValue(database, out JpxR().Vpid);
      }
    }

    /// <summary>
    /// In database mode every set matches. In file mode a set matches only on an exact ordinal
    /// match with the selected file database, so "sales" does not match "Sales".
    /// </summary>
    private bool IsMatchingDatabase(string rowDatabase)
    {
      return !rbFiles.Checked || string.Equals(rowDatabase, (string)cbFileDatabase.EditValue, StringComparison.Ordinal);
    }

    /// <summary>
    /// Returns the index of the matching, TpiB-valid set with the latest start time (npiP) not
    /// after dateTime, or -1. On equal start times the strict comparison keeps the earlier index.
    /// For example, sets at 10:00, 12:00 and 14:00 with dateTime 13:00 give the 12:00 set.
    /// </summary>
    private int FindLastBackupSetIndex(DateTime dateTime)
    {
      int result = -1;
      if (backupSets != null)
      {
        for (int i = 0; i < backupSets.Count; i++)
        {
          ypiE k = backupSets[i];
          if (!(k.npiP > dateTime) && IsMatchingDatabase(k.zpig) && RpiN.TpiB(k) && (result < 0 || k.npiP > backupSets[result].npiP))
          {
            result = i;
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Shows the set's start time. The mask wraps the full date-time pattern in BackupSetLastTaken
    /// only when the set is the same object as the latest matching set overall. A null set empties
    /// the editor.
    /// </summary>
    private void ShowRestorePoint(ypiE backupSet)
    {
      if (backupSet != null)
      {
        int index = FindLastBackupSetIndex(DateTime.MaxValue);
        ypiE x = (index >= 0) ? backupSets[index] : null;
        string fullDateTimePattern = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FullDateTimePattern;
        edRestoreTo.Properties.Mask.EditMask = ((x != null && (object)backupSet == x) ? string.Format(MsSqlSR.BackupSetLastTaken, fullDateTimePattern) : fullDateTimePattern);
        edRestoreTo.DateTime = backupSet.npiP;
      }
      else
      {
        edRestoreTo.Text = string.Empty;
      }
    }

    /// <summary>
    /// Replaces Jpi0 with a new list every time, so it stays empty when no set is found.
    /// RpiN.QpiW(backupSets, num) gives the chain for the found index. The grid rows are ticked
    /// exactly when their set is in it, and the same sets become the row filter.
    /// </summary>
    private void SelectBackupSets(DateTime maxPointDate)
    {
      int num = FindLastBackupSetIndex(maxPointDate);
      ypiE y = (num >= 0) ? backupSets[num] : null;
      JpxR().Jpi0 = new List<ypiE>();

      if (y != null)
      {
        IList<ypiE> list = RpiN.QpiW(backupSets, num);
        selectedBackupSets = new HashSet<ypiE>(list);
        JpxR().Jpi0.AddRange(list);

        foreach (DataRow row in dtBackupSets.Rows)
        {
          row["Restore"] = selectedBackupSets.Contains(GetBackupSet(row));
        }
      }
      else
      {
        edRestoreTo.Text = string.Empty;
        selectedBackupSets = null;
      }
      ShowRestorePoint(y);
      UpdateButtons();
    }

    /// <summary>
    /// Hides rows outside the chain. Handled is set only when hiding, so visible rows still pass
    /// through the grid's own filtering.
    /// </summary>
    private void OnCustomRowFilter(object sender, RowFilterEventArgs e)
    {
      if (selectedBackupSets != null)
      {
        ypiE item = GetBackupSet(dtBackupSets.Rows[e.ListSourceRow]);
        e.Visible = selectedBackupSets.Contains(item);
        e.Handled = !e.Visible;
      }
    }

    /// <summary>
    /// The picked date selects the chain again. e.Value is then replaced with the start time that
    /// ShowRestorePoint put in the editor, so picking 13:00 between sets at 12:00 and 14:00 shows
    /// 12:00.
    /// </summary>
    private void OnRestoreToCloseUp(object sender, CloseUpEventArgs e)
    {
      if (e.AcceptValue && e.Value is DateTime)
      {
        SelectBackupSets((DateTime)e.Value);
        e.Value = edRestoreTo.DateTime;
      }
    }

    /// <summary>
    /// Outside loading the new target goes to spxp. Any change marks the target as changed, so
    /// SaveState will rename the target files.
    /// </summary>
    private void OnTargetDatabaseChanged(object sender, EventArgs e)
    {
      if (!IsLoading)
      {
        spxp(cbTargetDatabase.EditValue as string);
      }
      UpdateRestoreToState();
      UpdateButtons();
      targetUnchanged = false;
    }

    /// <summary>
    /// Enabled only with a valid connection and a selected database for the active source mode.
    /// When disabled, the text is cleared.
    /// </summary>
    private void UpdateRestoreToState()
    {
      edRestoreTo.Enabled = (cbConnection.IsValid && ((rbDatabase.Checked && !string.IsNullOrEmpty(cbSourceDatabase.EditValue as string)) || (rbFiles.Checked && !string.IsNullOrEmpty(cbFileDatabase.EditValue as string))));
      if (!edRestoreTo.Enabled)
      {
        edRestoreTo.Text = string.Empty;
      }
    }

    private void OnWaitControlSizeChanged(object sender, EventArgs e)
    {
      CenterWaitControl(false);
    }

    /// <summary>
    /// Disables the whole layout while an operation runs and shows the centred overlay on top of
    /// it.
    /// </summary>
    private void OnStartOperation(object sender, CancelEventArgs e)
    {
      tlpMain.Enabled = false;
      CenterWaitControl(true);
      waitControl.Visible = true;
      waitControl.BringToFront();
    }

    /// <summary>
    /// Hides the overlay and enables the layout again.
    /// </summary>
    private void OnOperationDone(object sender, AsyncOperationEventArgs e)
    {
      waitControl.Visible = false;
      tlpMain.Enabled = true;
    }

    /// <summary>
    /// Routes results by action name. Names not listed, such as "ServerMediaSets" or "FileBackups",
    /// only refresh the buttons. Results that arrive after disposal are ignored.
    /// </summary>
    private void OnActionCompleted(object sender, Devart.Shell.EventArgs<lp8a> e)
    {
      if (IsDisposed)
      {
        return;
      }
      switch (e.Value.Name)
      {
        case "ServerDatabases":
          {
            TpYz serverDatabases = (TpYz)e.Value;
            FillSourceDatabases(serverDatabases.Databases);
            break;
          }
        case "ServerBackups":
          {
            Tpla serverBackups = (Tpla)e.Value;
            EpYo action = serverBackups.fplM();

            // The sets are shown first, then a file-list request is queued for that database.
            FillBackupSets(action.YpYI());
            RequestDatabaseFiles(action.Database, action.YpYI());
            break;
          }
        case "FileBackupsLast":
          {
            ip82 fileBackupsAction = (ip82)e.Value;
            ppYU fileBackups = fileBackupsAction.Yp8m();
            // Every database found in the files gets its own "DatabaseFiles" request over all the
            // sets.
            FillBackupSets(fileBackups.wpYP());
            FillFileDatabases(fileBackups.Databases);
            foreach (string database in fileBackups.Databases)
            {
              RequestDatabaseFiles(database, fileBackups.wpYP());
            }
            break;
          }
        case "DatabaseFiles":
          {
            Sp8O databaseFilesAction = (Sp8O)e.Value;
            StoreDatabaseFiles(databaseFilesAction.Fp84());
            break;
          }
        case "DefaultDatabaseFolders":
          {
            fpl7 wizard = (fpl7)base.Wizard;
            Lp8l foldersAction = (Lp8l)e.Value;
            // The two folder values of the result go to vpxx and opx8.
            vpxx(foldersAction.vp81());
            opx8(foldersAction.Sp8P());
            break;
          }
        case "DescribeDatabaseObject":
          {
            GpYm describeAction = (GpYm)e.Value;
            opxn(describeAction.Database);

            // After opxn stores the description, KpYR and EpYt both take the same kpxJ() value.
            JpxR().KpYR = (JpxR().EpYt = kpxJ());

            break;
          }
      }
      UpdateButtons();
    }

    /// <summary>
    /// Refills the cached list in place, without replacing it. Because UpdateDatabaseFiles attaches
    /// this same list object to Vpid, an attached list sees the new files. The file list is
    /// attached again only when the database equals the current source under case-insensitive
    /// comparison.
    /// </summary>
    private void StoreDatabaseFiles(UpY5 databaseFiles)
    {
      List<EpiD> value = null;
      if (!databaseFilesByName.TryGetValue(databaseFiles.Database, out value))
      {
        value = new List<EpiD>();
        databaseFilesByName.Add(databaseFiles.Database, value);
      }
      else
      {
        value.Clear();
      }

      value.AddRange(databaseFiles.DatabaseFiles);
      if (string.Equals(databaseFiles.Database, GetSourceDatabase(), StringComparison.InvariantCultureIgnoreCase))
      {
        UpdateDatabaseFiles(databaseFiles.Database);
      }
    }

    /// <summary>
    /// Returns the file database unless the Database radio is checked.
    /// </summary>
    private string GetSourceDatabase()
    {
      if (rbDatabase.CheckState != CheckState.Checked)
      {
        return cbFileDatabase.EditValue as string;
      }
      return cbSourceDatabase.EditValue as string;
    }

    /// <summary>
    /// Queues one "DatabaseFiles" action per database. Its result goes to StoreDatabaseFiles.
    /// </summary>
    private void RequestDatabaseFiles(string database, IEnumerable<ypiE> sets)
    {
      UpY5 payload = new UpY5(database, sets);
      Sp8O action = new Sp8O("DatabaseFiles", ConnectionSupport, payload);
      asyncActions.VplJ(action);
    }

    /// <summary>
    /// Both radios raise CheckedChanged when the choice flips. The one being unchecked returns
    /// here, so the reload runs once.
    /// </summary>
    private void OnSourceTypeChanged(object sender, EventArgs e)
    {
      if (!((CheckEdit)sender).Checked)
      {
        return;
      }

      UpdateSourceControls();
      string databaseName;
      if (sender == this.rbDatabase)
      {
        databaseName = LoadServerBackups();
      }
      else
      {
        LoadFileBackups();
        databaseName = this.cbFileDatabase.EditValue as string;
      }

      SetActiveDatabase(databaseName);
    }

    /// <summary>
    /// Joins the paths with ", " for display, which ParseFiles splits back on ',' and trims.
    /// Setting the text here does not run OnFilesValidating.
    /// </summary>
    private void SetFiles(string[] files)
    {
      backupFiles = files;
      StringBuilder stringBuilder = new StringBuilder();
      if (backupFiles != null)
      {
        foreach (string text in backupFiles)
        {
          if (stringBuilder.Length > 0)
          {
            stringBuilder.Append(", ");
          }
          stringBuilder.Append(text);
        }
      }
      tbFiles.Text = stringBuilder.ToString();
      LoadFileBackups();
    }

    private void ParseFiles()
    {
      // For example, "a.bak, b.bak" becomes ["a.bak", "b.bak"].
      this.backupFiles = this.tbFiles.Text.Split(new char[] { ',' }).Select((string i) => i.Trim()).ToArray<string>();
      this.LoadFileBackups();
    }

    /// <summary>
    /// Checks each trimmed piece with f9Bw.X9Wv against the connection and stops at the first
    /// failure. Blank text passes. An invalid list shows the error and sets backupFiles to null
    /// without reloading. A valid one is parsed and reloaded. e.Cancel is never set, so focus can
    /// still leave the box.
    /// </summary>
    private void OnFilesValidating(object sender, CancelEventArgs e)
    {
      bool flag = true;
      if (!string.IsNullOrWhiteSpace(tbFiles.Text))
      {
        foreach (string text in tbFiles.Text.Split(new char[] { ',' }))
        {
          if (!f9Bw.X9Wv(ConnectionSupport, text.Trim()))
          {
            flag = false;
            break;
          }
        }
      }
      if (!flag)
      {
        (tbFiles as BaseEdit).ErrorText = ErrorsRes.InvalidValue;
        this.backupFiles = null;
      }
      else
      {
        (tbFiles as BaseEdit).ErrorText = string.Empty;
        ParseFiles();
      }
      UpdateButtons();
    }

    /// <summary>
    /// Opens a file browser backed by an f9Bw provider on the current connection, starting at
    /// f9Bw.w9Bz. ConnectionSupport must not be null, since its DataConnection is read for the
    /// caption. The form is disposed after any result, and OK passes the chosen files to SetFiles.
    /// </summary>
    private void OnFilesButtonClick(object sender, ButtonPressedEventArgs e)
    {
      IDataConnectionSupport dataConnectionSupport = ConnectionSupport;
      f9Bw provider = new f9Bw(dataConnectionSupport);
      string active = f9Bw.w9Bz(dataConnectionSupport);
      FolderBrowserForm folderBrowserForm = new FolderBrowserForm(provider, active);
      folderBrowserForm.MaximizeBox = true;
      folderBrowserForm.TrackSelectedPath = true;
      folderBrowserForm.ShowFiles = true;
      folderBrowserForm.Filter = MsSqlSR.SqlBackupDatabaseFolderBrowserFilter;
      folderBrowserForm.Text = string.Format(MsSqlSR.RestoreSourceTargetPage_BrowseFiles_Caption, dataConnectionSupport.DataConnection.DisplayText);
      folderBrowserForm.HeaderText = MsSqlSR.RestoreSourceTargetPage_BrowseFiles_Header;
      if (folderBrowserForm.ShowDialog() == DialogResult.OK)
      {
        SetFiles(folderBrowserForm.SelectedFiles);
      }
      folderBrowserForm.Dispose();
    }

    /// <summary>
    /// Moves the EditValueChanged subscription from any previous editor to the new one, but only
    /// for a check editor in the Restore column.
    /// </summary>
    private void OnShownEditor(object sender, EventArgs e)
    {
      if (restoreEditor != null)
      {
        restoreEditor.EditValueChanged -= new EventHandler(OnRestoreEditValueChanged);
      }
      this.restoreEditor = null;

      BaseEdit activeEditor = gvMainView.ActiveEditor;
      if (this.gvMainView.FocusedColumn.FieldName == "Restore" && activeEditor is CheckEdit)
      {
        this.restoreEditor = activeEditor;
        this.restoreEditor.EditValueChanged += new EventHandler(this.OnRestoreEditValueChanged);
      }
    }

    /// <summary>
    /// Detaches the handler when the editor closes, so a reused editor is never subscribed twice.
    /// </summary>
    private void OnHiddenEditor(object sender, EventArgs e)
    {
      if (this.restoreEditor != null)
      {
        this.restoreEditor.EditValueChanged -= new EventHandler(this.OnRestoreEditValueChanged);
      }
      this.restoreEditor = null;
    }

    /// <summary>
    /// Walks the visible rows by handle, forward or backward, and skips handles with no data row. A
    /// handler returning false ends the walk. Both selectors return true, so they always visit
    /// every row.
    /// </summary>
    private void ForEachRow(bool backward, Func<DataRow, ypiE, bool> handler)
    {
      if (handler != null)
      {
        int num = backward ? (this.gvMainView.RowCount - 1) : 0;
        while (num >= 0 && num < this.gvMainView.RowCount)
        {
          DataRow dataRow = this.gvMainView.GetDataRow(num);
          if (dataRow != null)
          {
            ypiE rowBackupSet = this.GetBackupSet(dataRow);
            if (!handler(dataRow, rowBackupSet))
            {
              break;
            }
          }
          num = (backward ? (num - 1) : (num + 1));
        }
      }
    }

    /// <summary>
    /// Walks from last row to first. Because each hit is inserted at the front, the returned chain
    /// runs in grid order, ending at the ticked set.
    /// </summary>
    private List<ypiE> SelectPrecedingBackupSets(ypiE backupSet)
    {
      PrecedingSelector selector = new PrecedingSelector();
      selector.BackupSet = backupSet;
      selector.Selected = new List<ypiE>();
      try
      {
        this.gvMainView.BeginUpdate();
        this.ForEachRow(true, new Func<DataRow, ypiE, bool>(selector.Select));
      }
      finally
      {
        this.gvMainView.EndUpdate();
      }
      return selector.Selected;
    }

    /// <summary>
    /// Walks from first row to last, clearing the unticked set and every later linked one. Returns
    /// the sets still ticked.
    /// </summary>
    private List<ypiE> DeselectFollowingBackupSets(ypiE backupSet)
    {
      FollowingDeselector deselector = new FollowingDeselector();
      deselector.BackupSet = backupSet;
      deselector.Selected = new List<ypiE>();
      try
      {
        this.gvMainView.BeginUpdate();
        this.ForEachRow(false, new Func<DataRow, ypiE, bool>(deselector.Deselect));
      }
      finally
      {
        this.gvMainView.EndUpdate();
      }
      return deselector.Selected;
    }

    /// <summary>
    /// Ticking a row selects it and its preceding linked sets. Unticking clears it and its
    /// following linked sets. Jpi0 becomes the resulting list, and the restore point shown is its
    /// latest start time, or blank when the list is empty.
    /// </summary>
    private void OnCellValueChanged(object sender, CellValueChangedEventArgs e)
    {
      DataRow dataRow = this.gvMainView.GetDataRow(e.RowHandle);
      ypiE rowBackupSet = this.GetBackupSet(dataRow);
      bool restore = (bool)dataRow["Restore"];
      this.JpxR().Jpi0 = (restore ? this.SelectPrecedingBackupSets(rowBackupSet) : this.DeselectFollowingBackupSets(rowBackupSet));
      if (this.JpxR().Jpi0.Count > 0)
      {
        ypiE y = this.JpxR().Jpi0[0];
        for (int i = 1; i < this.JpxR().Jpi0.Count; i++)
        {
          ypiE k = this.JpxR().Jpi0[i];
          if (k.npiP > y.npiP)
          {
            y = k;
          }
        }
        this.ShowRestorePoint(y);
      }
      else
      {
        this.edRestoreTo.Text = string.Empty;
      }
      this.UpdateButtons();
    }

    /// <summary>
    /// Commits the check at once, so CellValueChanged fires on the click rather than when the
    /// editor closes.
    /// </summary>
    private void OnRestoreEditValueChanged(object sender, EventArgs e)
    {
      this.gvMainView.PostEditor();
    }

    /// <summary>
    /// Target file names are rebuilt only when the target may have changed.
    /// </summary>
    public override void SaveState()
    {
      base.SaveState();
      if (!this.targetUnchanged)
      {
        UpdateTargetFileNames();
      }
    }

    /// <summary>
    /// Renames each attached source file from the source name lpxQ() to the target name Vpx9().
    /// </summary>
    private void UpdateTargetFileNames()
    {
      PpiG ppiG = JpxR();
      if (ppiG.Vpid != null)
      {
        foreach (EpiD value in ppiG.Vpid)
        {
          UpdateTargetFileName(value, lpxQ(), Vpx9());
        }
      }
    }

    /// <summary>
    /// The new path joins the folder that xpx3 returns for IpiS with the renamed file name from
    /// wpie. The replacement is given as a lambda, so characters such as '$' in the new name are
    /// inserted literally rather than read as substitution syntax.
    /// </summary>
    private void UpdateTargetFileName(EpiD srcFile, string oldName, string newName)
    {
      string fileName = Path.GetFileName(srcFile.wpie);
      // The source database name is replaced by the target name where it does not continue a
      // word. For example, source "A" and target "B" turn "A_log.ldf" into "B_log.ldf", and
      // "DATA_A.mdf" into "DATA_B.mdf".
      string value = Regex.Replace(fileName, @"(?<![\p{L}\p{N}])" + Regex.Escape(oldName), m => newName);
      string dirPath = xpx3(srcFile.IpiS);
      srcFile.Lpi4 = Path.Combine(dirPath, value);
    }


    /// <summary>
    /// Builds the layout as a four-row table whose last row, the backup-set grid, takes the
    /// remaining height, and wires every event handler of the page. The captions set here are
    /// replaced by LocalizeComponent.
    /// </summary>
    private void InitializeComponent()
    {
      tlpMain = new TableLayoutPanel();
      cbConnection = new DestinationControl();
      gbRestoreSource = new GroupControl();
      tlpSource = new TableLayoutPanel();
      rbDatabase = new CheckEdit();
      cbSourceDatabase = new DevExpress.XtraEditors.ComboBox();
      rbFiles = new CheckEdit();
      tbFiles = new ButtonEdit();
      lbFileDatabase = new DevExpress.XtraEditors.LabelControl();
      cbFileDatabase = new DevExpress.XtraEditors.ComboBox();
      gbRestoreTarget = new GroupControl();
      tlpTarget = new TableLayoutPanel();
      lbTargetDatabase = new DevExpress.XtraEditors.LabelControl();
      cbTargetDatabase = new DatabaseComboBox();
      lbRestoreTo = new DevExpress.XtraEditors.LabelControl();
      edRestoreTo = new DateTimeEdit();
      gbBackupSet = new GroupControl();
      gcBackupSet = new CustomGridControl();
      dtBackupSets = new System.Data.DataTable();
      clRestore = new System.Data.DataColumn();
      clName = new System.Data.DataColumn();
      clType = new System.Data.DataColumn();
      clStartDate = new System.Data.DataColumn();
      clFinishDate = new System.Data.DataColumn();
      clSize = new System.Data.DataColumn();
      clDatabase = new System.Data.DataColumn();
      clServer = new System.Data.DataColumn();
      clUserName = new System.Data.DataColumn();
      clPosition = new System.Data.DataColumn();
      clBackup = new System.Data.DataColumn();
      gvMainView = new CustomGridView();
      waitControl = new WaitControl();
      tlpMain.SuspendLayout();
      ((ISupportInitialize)gbRestoreSource).BeginInit();
      gbRestoreSource.SuspendLayout();
      tlpSource.SuspendLayout();
      ((ISupportInitialize)rbDatabase).BeginInit();
      ((ISupportInitialize)rbDatabase.Properties).BeginInit();
      ((ISupportInitialize)cbSourceDatabase).BeginInit();
      ((ISupportInitialize)cbSourceDatabase.Properties).BeginInit();
      ((ISupportInitialize)rbFiles).BeginInit();
      ((ISupportInitialize)rbFiles.Properties).BeginInit();
      ((ISupportInitialize)tbFiles).BeginInit();
      ((ISupportInitialize)tbFiles.Properties).BeginInit();
      ((ISupportInitialize)cbFileDatabase).BeginInit();
      ((ISupportInitialize)cbFileDatabase.Properties).BeginInit();
      ((ISupportInitialize)gbRestoreTarget).BeginInit();
      gbRestoreTarget.SuspendLayout();
      tlpTarget.SuspendLayout();
      ((ISupportInitialize)cbTargetDatabase).BeginInit();
      ((ISupportInitialize)cbTargetDatabase.Properties).BeginInit();
      ((ISupportInitialize)edRestoreTo).BeginInit();
      ((ISupportInitialize)edRestoreTo.Properties.CalendarTimeProperties).BeginInit();
      ((ISupportInitialize)edRestoreTo.Properties).BeginInit();
      ((ISupportInitialize)gbBackupSet).BeginInit();
      gbBackupSet.SuspendLayout();
      ((ISupportInitialize)gcBackupSet).BeginInit();
      ((ISupportInitialize)dtBackupSets).BeginInit();
      ((ISupportInitialize)gvMainView).BeginInit();
      SuspendLayout();

      tlpMain.ColumnCount = 1;
      tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
      tlpMain.Controls.Add(cbConnection, 0, 0);
      tlpMain.Controls.Add(gbRestoreSource, 0, 1);
      tlpMain.Controls.Add(gbRestoreTarget, 0, 2);
      tlpMain.Controls.Add(gbBackupSet, 0, 3);
      tlpMain.Dock = DockStyle.Fill;
      tlpMain.Location = new System.Drawing.Point(8, 8);
      tlpMain.Margin = new Padding(0);
      tlpMain.Name = "tlpMain";
      tlpMain.RowCount = 4;
      tlpMain.RowStyles.Add(new RowStyle());
      tlpMain.RowStyles.Add(new RowStyle());
      tlpMain.RowStyles.Add(new RowStyle());
      tlpMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
      tlpMain.Size = new System.Drawing.Size(603, 478);
      tlpMain.TabIndex = 0;

      cbConnection.Dock = DockStyle.Fill;
      cbConnection.Font = new System.Drawing.Font("Tahoma", 8.25f);
      cbConnection.Location = new System.Drawing.Point(8, 0);
      cbConnection.Margin = new Padding(8, 0, 8, 0);
      cbConnection.Name = "cbConnection";
      cbConnection.ScaleControls = true;
      cbConnection.ShowServerVersion = false;
      cbConnection.Size = new System.Drawing.Size(587, 76);
      cbConnection.TabIndex = 1;
      cbConnection.UseCustomActiveControlTracking = false;
      cbConnection.PropertyChanged += new System.EventHandler<Devart.Shell.PropertyChangedEventArgs<Devart.SytaTor.Controls.DestinationProperty>>(OnDestinationPropertyChanged);

      gbRestoreSource.AutoSize = true;
      gbRestoreSource.Controls.Add(tlpSource);
      gbRestoreSource.Dock = DockStyle.Fill;
      gbRestoreSource.Location = new System.Drawing.Point(0, 76);
      gbRestoreSource.Margin = new Padding(0, 0, 0, 8);
      gbRestoreSource.Name = "gbRestoreSource";
      gbRestoreSource.Padding = new Padding(8);
      gbRestoreSource.Size = new System.Drawing.Size(603, 115);
      gbRestoreSource.TabIndex = 2;
      gbRestoreSource.Text = "Source for restore";

      tlpSource.AutoSize = true;
      tlpSource.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      tlpSource.ColumnCount = 2;
      tlpSource.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150f));
      tlpSource.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
      tlpSource.Controls.Add(rbDatabase, 0, 0);
      tlpSource.Controls.Add(cbSourceDatabase, 1, 0);
      tlpSource.Controls.Add(rbFiles, 0, 1);
      tlpSource.Controls.Add(tbFiles, 1, 1);
      tlpSource.Controls.Add(lbFileDatabase, 0, 2);
      tlpSource.Controls.Add(cbFileDatabase, 1, 2);
      tlpSource.Dock = DockStyle.Fill;
      tlpSource.Location = new System.Drawing.Point(10, 29);
      tlpSource.Margin = new Padding(0);
      tlpSource.Name = "tlpSource";
      tlpSource.RowCount = 3;
      tlpSource.RowStyles.Add(new RowStyle());
      tlpSource.RowStyles.Add(new RowStyle());
      tlpSource.RowStyles.Add(new RowStyle());
      tlpSource.Size = new System.Drawing.Size(583, 76);
      tlpSource.TabIndex = 2;

      rbDatabase.Anchor = AnchorStyles.Left;
      rbDatabase.EditValue = true;
      rbDatabase.Location = new System.Drawing.Point(0, 0);
      rbDatabase.Margin = new Padding(0, 0, 0, 8);
      rbDatabase.Name = "rbDatabase";
      rbDatabase.Properties.AutoWidth = true;
      rbDatabase.Properties.Caption = "Databa&se:";
      rbDatabase.Properties.CheckStyle = CheckStyles.Radio;
      rbDatabase.Properties.RadioGroupIndex = 0;
      rbDatabase.Size = new System.Drawing.Size(72, 19);
      rbDatabase.TabIndex = 3;
      rbDatabase.CheckedChanged += new EventHandler(OnSourceTypeChanged);
      cbSourceDatabase.Dock = DockStyle.Fill;
      cbSourceDatabase.Location = new System.Drawing.Point(150, 0);
      cbSourceDatabase.Margin = new Padding(0, 0, 0, 8);
      cbSourceDatabase.Name = "cbSourceDatabase";
      cbSourceDatabase.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
      cbSourceDatabase.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
      cbSourceDatabase.Size = new System.Drawing.Size(433, 20);
      cbSourceDatabase.TabIndex = 4;
      cbSourceDatabase.EditValueChanged += new EventHandler(OnSourceDatabaseChanged);
      rbFiles.Anchor = AnchorStyles.Left;
      rbFiles.Location = new System.Drawing.Point(0, 28);
      rbFiles.Margin = new Padding(0, 0, 0, 8);
      rbFiles.Name = "rbFiles";
      rbFiles.Properties.AutoWidth = true;
      rbFiles.Properties.Caption = "&Files:";
      rbFiles.Properties.CheckStyle = CheckStyles.Radio;
      rbFiles.Properties.RadioGroupIndex = 0;
      rbFiles.Size = new System.Drawing.Size(47, 19);
      rbFiles.TabIndex = 5;
      rbFiles.TabStop = false;
      rbFiles.CheckedChanged += new EventHandler(OnSourceTypeChanged);
      tbFiles.Dock = DockStyle.Fill;
      tbFiles.Location = new System.Drawing.Point(150, 28);
      tbFiles.Margin = new Padding(0, 0, 0, 8);
      tbFiles.Name = "tbFiles";
      tbFiles.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton() });
      tbFiles.Properties.TextEditStyle = TextEditStyles.Standard;
      tbFiles.Size = new System.Drawing.Size(433, 20);
      tbFiles.TabIndex = 6;
      tbFiles.ButtonClick += new ButtonPressedEventHandler(OnFilesButtonClick);
      tbFiles.Validating += new CancelEventHandler(OnFilesValidating);
      lbFileDatabase.Anchor = AnchorStyles.Left;
      lbFileDatabase.Location = new System.Drawing.Point(16, 59);
      lbFileDatabase.Margin = new Padding(16, 0, 0, 0);
      lbFileDatabase.Name = "lbFileDatabase";
      lbFileDatabase.Size = new System.Drawing.Size(50, 13);
      lbFileDatabase.TabIndex = 7;
      lbFileDatabase.Text = "D&atabase:";
      cbFileDatabase.Dock = DockStyle.Fill;
      cbFileDatabase.Location = new System.Drawing.Point(150, 56);
      cbFileDatabase.Margin = new Padding(0);
      cbFileDatabase.Name = "cbFileDatabase";
      cbFileDatabase.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
      cbFileDatabase.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
      cbFileDatabase.Size = new System.Drawing.Size(433, 20);
      cbFileDatabase.TabIndex = 8;
      cbFileDatabase.EditValueChanged += new EventHandler(OnFileDatabaseChanged);

      gbRestoreTarget.AutoSize = true;
      gbRestoreTarget.Controls.Add(tlpTarget);
      gbRestoreTarget.Dock = DockStyle.Fill;
      gbRestoreTarget.Location = new System.Drawing.Point(0, 199);
      gbRestoreTarget.Margin = new Padding(0, 0, 0, 8);
      gbRestoreTarget.Name = "gbRestoreTarget";
      gbRestoreTarget.Padding = new Padding(8);
      gbRestoreTarget.Size = new System.Drawing.Size(603, 87);
      gbRestoreTarget.TabIndex = 3;
      gbRestoreTarget.Text = "Destination to restore";

      tlpTarget.AutoSize = true;
      tlpTarget.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      tlpTarget.ColumnCount = 2;
      tlpTarget.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150f));
      tlpTarget.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
      tlpTarget.Controls.Add(lbTargetDatabase, 0, 0);
      tlpTarget.Controls.Add(cbTargetDatabase, 1, 0);
      tlpTarget.Controls.Add(lbRestoreTo, 0, 1);
      tlpTarget.Controls.Add(edRestoreTo, 1, 1);
      tlpTarget.Dock = DockStyle.Fill;
      tlpTarget.Location = new System.Drawing.Point(10, 29);
      tlpTarget.Name = "tlpTarget";
      tlpTarget.RowCount = 2;
      tlpTarget.RowStyles.Add(new RowStyle());
      tlpTarget.RowStyles.Add(new RowStyle());
      tlpTarget.Size = new System.Drawing.Size(583, 48);
      tlpTarget.TabIndex = 9;
      lbTargetDatabase.Anchor = AnchorStyles.Left;
      lbTargetDatabase.Location = new System.Drawing.Point(0, 3);
      lbTargetDatabase.Margin = new Padding(0, 0, 0, 8);
      lbTargetDatabase.Name = "lbTargetDatabase";
      lbTargetDatabase.Size = new System.Drawing.Size(50, 13);
      lbTargetDatabase.TabIndex = 10;
      lbTargetDatabase.Text = "&Database:";
      cbTargetDatabase.CanBeEmpty = true;
      cbTargetDatabase.ClearOnActiveItem = true;
      cbTargetDatabase.Dock = DockStyle.Fill;
      cbTargetDatabase.Initialized = false;
      cbTargetDatabase.Location = new System.Drawing.Point(150, 0);
      cbTargetDatabase.Margin = new Padding(0, 0, 0, 8);
      cbTargetDatabase.Name = "cbTargetDatabase";
      cbTargetDatabase.Properties.AutoComplete = false;
      cbTargetDatabase.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
      cbTargetDatabase.Size = new System.Drawing.Size(433, 20);
      cbTargetDatabase.TabIndex = 11;
      cbTargetDatabase.EditValueChanged += new EventHandler(OnTargetDatabaseChanged);
      lbRestoreTo.Anchor = AnchorStyles.Left;
      lbRestoreTo.Location = new System.Drawing.Point(0, 31);
      lbRestoreTo.Margin = new Padding(0);
      lbRestoreTo.Name = "lbRestoreTo";
      lbRestoreTo.Size = new System.Drawing.Size(55, 13);
      lbRestoreTo.TabIndex = 12;
      lbRestoreTo.Text = "Rest&ore to:";
      edRestoreTo.Dock = DockStyle.Fill;
      edRestoreTo.EditValue = new System.DateTime(2014, 9, 30, 0, 0, 0, 0);
      edRestoreTo.Location = new System.Drawing.Point(150, 28);
      edRestoreTo.Margin = new Padding(0);
      edRestoreTo.Name = "edRestoreTo";
      edRestoreTo.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
      edRestoreTo.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
      edRestoreTo.Size = new System.Drawing.Size(433, 20);
      edRestoreTo.TabIndex = 13;
      edRestoreTo.CloseUp += new CloseUpEventHandler(OnRestoreToCloseUp);

      gbBackupSet.Controls.Add(gcBackupSet);
      gbBackupSet.Dock = DockStyle.Fill;
      gbBackupSet.Location = new System.Drawing.Point(0, 294);
      gbBackupSet.Margin = new Padding(0);
      gbBackupSet.Name = "gbBackupSet";
      gbBackupSet.Padding = new Padding(0, 3, 0, 0);
      gbBackupSet.Size = new System.Drawing.Size(603, 184);
      gbBackupSet.TabIndex = 4;
      gbBackupSet.Text = "Back&up set to restore";

      gcBackupSet.CurrentPageOffset = 0;
      gcBackupSet.DataSource = dtBackupSets;
      gcBackupSet.Dock = DockStyle.Fill;
      gcBackupSet.EditImmediatelly = false;
      gcBackupSet.Location = new System.Drawing.Point(2, 24);
      gcBackupSet.MainView = gvMainView;
      gcBackupSet.Name = "gcBackupSet";
      gcBackupSet.PopupMenu = null;
      gcBackupSet.Size = new System.Drawing.Size(599, 158);
      gcBackupSet.TabIndex = 11;
      gcBackupSet.UseDisabledStatePainter = false;
      gcBackupSet.ViewCollection.AddRange(new BaseView[] { gvMainView });

      dtBackupSets.Columns.AddRange(new System.Data.DataColumn[] { clRestore, clName, clType, clStartDate, clFinishDate, clSize, clDatabase, clServer, clUserName, clPosition, clBackup });
      clRestore.Caption = "Restore";
      clRestore.DataType = typeof(bool);
      clName.Caption = "Name";
      clType.Caption = "Type";
      clStartDate.Caption = "Start Date";
      clStartDate.DataType = typeof(System.DateTime);
      clFinishDate.Caption = "Finish Date";
      clFinishDate.DataType = typeof(System.DateTime);
      clSize.Caption = "Size";
      clSize.DataType = typeof(decimal);
      clDatabase.Caption = "Database";
      clServer.Caption = "Server";
      clUserName.Caption = "User Name";
      clPosition.Caption = "Position";
      clPosition.DataType = typeof(int);
      clBackup.DataType = typeof(ypiE);

      gvMainView.AllowEditorNullInput = false;
      gvMainView.AllowReorderingDuringCustomization = false;
      gvMainView.AlwaysShowHint = true;
      gvMainView.BestFitMaxColumnsCount = 0;
      gvMainView.CustomizationHelpKeyword = "Devart.Shell.VisibleColumns";
      gvMainView.DoubleClickSupressesClick = false;
      gvMainView.GridControl = gcBackupSet;
      gvMainView.HorzScrollVisibility = ScrollVisibility.Always;
      gvMainView.KeepSelection = false;
      gvMainView.Name = "gvMainView";
      gvMainView.OptionsBehavior.EditorShowMode = EditorShowMode.MouseDown;
      gvMainView.OptionsCustomization.AllowFilter = false;
      gvMainView.OptionsCustomization.AllowGroup = false;
      gvMainView.OptionsCustomization.AllowSort = false;
      gvMainView.OptionsMenu.EnableColumnMenu = false;
      gvMainView.OptionsMenu.EnableFooterMenu = false;
      gvMainView.OptionsMenu.EnableGroupPanelMenu = false;
      gvMainView.OptionsView.ColumnAutoWidth = false;
      gvMainView.OptionsView.RowAutoHeight = true;
      gvMainView.OptionsView.ShowGroupPanel = false;
      gvMainView.OptionsView.ShowIndicator = false;
      gvMainView.UseGdiPlusPainter = false;
      gvMainView.ShownEditor += new EventHandler(OnShownEditor);
      gvMainView.HiddenEditor += new EventHandler(OnHiddenEditor);
      gvMainView.CellValueChanged += new CellValueChangedEventHandler(OnCellValueChanged);
      gvMainView.CustomRowFilter += new RowFilterEventHandler(OnCustomRowFilter);
      waitControl.Active = false;
      waitControl.AutoSize = true;
      waitControl.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      waitControl.Cursor = Cursors.WaitCursor;
      waitControl.Description = "";
      waitControl.DrawBorder = true;
      waitControl.Location = new System.Drawing.Point(0, 0);
      waitControl.Margin = new Padding(0);
      waitControl.Name = "waitControl";
      waitControl.Padding = new Padding(1);
      waitControl.Size = new System.Drawing.Size(148, 40);
      waitControl.TabIndex = 5;
      waitControl.Visible = false;
      waitControl.SizeChanged += new EventHandler(OnWaitControlSizeChanged);
      Controls.Add(waitControl);
      Controls.Add(tlpMain);
      Location = new System.Drawing.Point(0, 0);
      Name = "SourceTargetRestorePage";
      Padding = new Padding(8);
      Size = new System.Drawing.Size(619, 494);
      tlpMain.ResumeLayout(false);
      tlpMain.PerformLayout();
      ((ISupportInitialize)gbRestoreSource).EndInit();
      gbRestoreSource.ResumeLayout(false);
      gbRestoreSource.PerformLayout();
      tlpSource.ResumeLayout(false);
      tlpSource.PerformLayout();
      ((ISupportInitialize)rbDatabase.Properties).EndInit();
      ((ISupportInitialize)rbDatabase).EndInit();
      ((ISupportInitialize)cbSourceDatabase.Properties).EndInit();
      ((ISupportInitialize)cbSourceDatabase).EndInit();
      ((ISupportInitialize)rbFiles.Properties).EndInit();
      ((ISupportInitialize)rbFiles).EndInit();
      ((ISupportInitialize)tbFiles.Properties).EndInit();
      ((ISupportInitialize)tbFiles).EndInit();
      ((ISupportInitialize)cbFileDatabase.Properties).EndInit();
      ((ISupportInitialize)cbFileDatabase).EndInit();
      ((ISupportInitialize)gbRestoreTarget).EndInit();
      gbRestoreTarget.ResumeLayout(false);
      gbRestoreTarget.PerformLayout();
      tlpTarget.ResumeLayout(false);
      tlpTarget.PerformLayout();
      ((ISupportInitialize)cbTargetDatabase.Properties).EndInit();
      ((ISupportInitialize)cbTargetDatabase).EndInit();
      ((ISupportInitialize)edRestoreTo.Properties.CalendarTimeProperties).EndInit();
      ((ISupportInitialize)edRestoreTo.Properties).EndInit();
      ((ISupportInitialize)edRestoreTo).EndInit();
      ((ISupportInitialize)gbBackupSet).EndInit();
      gbBackupSet.ResumeLayout(false);
      ((ISupportInitialize)gcBackupSet).EndInit();
      ((ISupportInitialize)dtBackupSets).EndInit();
      ((ISupportInitialize)gvMainView).EndInit();
      ResumeLayout(false);
      PerformLayout();
    }


    /// <summary>
    /// Runs after InitializeComponent and replaces the fixed captions with localized resource
    /// strings.
    /// </summary>
    private void LocalizeComponent()
    {
      lbFileDatabase.Text = MsSqlRes.SourceTargetRestorePage_lbFileDatabase_Text;
      gbRestoreSource.Text = MsSqlRes.SourceTargetRestorePage_gbRestoreSource_Text;
      lbTargetDatabase.Text = MsSqlRes.SourceTargetRestorePage_lbTargetDatabase_Text;
      lbRestoreTo.Text = MsSqlRes.SourceTargetRestorePage_lbRestoreTo_Text;
      gbRestoreTarget.Text = MsSqlRes.SourceTargetRestorePage_gbRestoreTarget_Text;
      clRestore.Caption = MsSqlRes.SourceTargetRestorePage_clRestore_Caption;
      clName.Caption = MsSqlRes.SourceTargetRestorePage_clName_Caption;
      clType.Caption = MsSqlRes.SourceTargetRestorePage_clType_Caption;
      clStartDate.Caption = MsSqlRes.SourceTargetRestorePage_clStartDate_Caption;
      clFinishDate.Caption = MsSqlRes.SourceTargetRestorePage_clFinishDate_Caption;
      clSize.Caption = MsSqlRes.SourceTargetRestorePage_clSize_Caption;
      clDatabase.Caption = MsSqlRes.SourceTargetRestorePage_clDatabase_Caption;
      clServer.Caption = MsSqlRes.SourceTargetRestorePage_clServer_Caption;
      clUserName.Caption = MsSqlRes.SourceTargetRestorePage_clUserName_Caption;
      clPosition.Caption = MsSqlRes.SourceTargetRestorePage_clPosition_Caption;
      gbBackupSet.Text = MsSqlRes.SourceTargetRestorePage_gbBackupSet_Text;
      rbDatabase.Properties.Caption = MsSqlRes.SourceTargetRestorePage_rbDatabase_Properties_Caption;
      rbFiles.Properties.Caption = MsSqlRes.SourceTargetRestorePage_rbFiles_Properties_Caption;
    }

    private TableLayoutPanel tlpMain;

    private DestinationControl cbConnection;

    private GroupControl gbRestoreSource;

    private TableLayoutPanel tlpSource;

    private CheckEdit rbDatabase;

    private DevExpress.XtraEditors.ComboBox cbSourceDatabase;

    private CheckEdit rbFiles;

    private ButtonEdit tbFiles;

    private DevExpress.XtraEditors.LabelControl lbFileDatabase;

    private DevExpress.XtraEditors.ComboBox cbFileDatabase;

    private GroupControl gbRestoreTarget;

    private TableLayoutPanel tlpTarget;

    private DevExpress.XtraEditors.LabelControl lbTargetDatabase;

    private DatabaseComboBox cbTargetDatabase;

    private DevExpress.XtraEditors.LabelControl lbRestoreTo;

    private DateTimeEdit edRestoreTo;

    private GroupControl gbBackupSet;

    private CustomGridControl gcBackupSet;

    private CustomGridView gvMainView;

    /// <summary>
    /// Rows of the backup-set grid, rebuilt by FillBackupSets.
    /// </summary>
    private System.Data.DataTable dtBackupSets;

    private System.Data.DataColumn clRestore;

    private System.Data.DataColumn clName;

    private System.Data.DataColumn clType;

    private System.Data.DataColumn clStartDate;

    private System.Data.DataColumn clFinishDate;

    private System.Data.DataColumn clSize;

    private System.Data.DataColumn clDatabase;

    private System.Data.DataColumn clServer;

    private System.Data.DataColumn clUserName;

    private System.Data.DataColumn clPosition;

    /// <summary>
    /// Holds the ypiE object of each row and is hidden in the grid.
    /// </summary>
    private System.Data.DataColumn clBackup;

    /// <summary>
    /// Overlay shown while background actions run, centred by CenterWaitControl.
    /// </summary>
    private WaitControl waitControl;

    /// <summary>
    /// State for one backward walk. BackupSet starts as the ticked set and moves to each row that
    /// is checked. For example, if set 3 is ticked, SpiX(set2, set3) holds and SpiX(set1, set2)
    /// does not, rows 2 and 3 are checked, row 1 is cleared, and Selected is [set2, set3].
    /// </summary>
    private sealed class PrecedingSelector
    {
      public ypiE BackupSet;

      public List<ypiE> Selected;

      internal bool Select(DataRow row, ypiE rowBackupSet)
      {
        // Reference equality catches the ticked row itself. Other rows join the chain when SpiX
        // holds against the current tracked set.
        if ((object)rowBackupSet == BackupSet || RpiN.SpiX(rowBackupSet, BackupSet))
        {
          row["Restore"] = true;
          BackupSet = rowBackupSet;
          Selected.Insert(0, BackupSet);
        }
        else
        {
          row["Restore"] = false;
        }
        return true;
      }
    }

    /// <summary>
    /// State for one forward walk. BackupSet starts as the unticked set, and Selected collects the
    /// sets that stay checked.
    /// </summary>
    private sealed class FollowingDeselector
    {
      public ypiE BackupSet;

      public List<ypiE> Selected;

      /// <summary>
      /// Walks rows from first to last: a row is cleared when it is the current set or
      /// RpiN.SpiX(current, row) holds, and it then becomes the new current set, so every later
      /// link is unchecked. Every other row that is checked is added to Selected.
      /// </summary>
      internal bool Deselect(DataRow row, ypiE currentBackupSet)
      {
        if ((object)currentBackupSet == BackupSet || RpiN.SpiX(BackupSet, currentBackupSet))
        {
          row["Restore"] = false;
          BackupSet = currentBackupSet;
        }
        else if ((bool)row["Restore"])
        {
          Selected.Add(currentBackupSet);
        }
        return true;
      }
    }
  }
}
