/*
 * Runs a SQL query document that keeps one statement in step between a text editor, a visual query
 * builder, data, profiler and pivot grid views. It executes that statement through an asynchronous
 * executor or a profiler, and shows progress and results in a status bar. Text reaches the Sql
 * property from the editor, from the query builder when the reGenerate flag is set, or from the
 * history. The Design and Code views trade changes through the reGenerate, renewText,
 * textModifiedByUser and connectionChanged flags. Execution goes through StartExecution;
 * completion events come back through OnExecutionFinished, which flushes the history and refreshes
 * the status bar. Saving writes the text plus a companion XML ".design" file, or one XML file for
 * the ".qry" extension, and loading reads them back in the same element order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Resources;
using DevExpress.XtraBars;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraPrinting;
using Devart.SytaTor.Wizards;
using Devart.Ole.UndoManager;
using Devart.Shell;
using Devart.Shell.Common.Document;
using Devart.Shell.Common.Utils;
using Devart.Shell.Common;
using Devart.Shell.Wizards;
using Devart.Shell.Options;
using Devart.Shell.UI;
using System.Collections;

namespace Devart.SytaTor
{
    /// <summary>
    /// Adds status bar, split-layout, encoding, restore and profiling contracts to the
    /// connected-document base. Most of its state is a set of flags that must stay consistent
    /// across the view switching, execution and persistence methods below.
    /// </summary>
    public class SqlDocument : ConnectedDocument, ISupportStatusBar, ISqlDocument, IDocument, IConnectable, ISupportEncoding, IPersistFileFormat, ISupportSplittedLayout, IRestorableDocument, IQueryProfilable
    {
        #region Private Constants

        /// <summary>
        /// Sentinel put into history.EditingItem by OnUserTextChange to mean the editor holds newer
        /// text than the history. The Sql getter and Prev_Click swap it for the real editor text on
        /// demand, and IsSqlEmpty and FlushHistory test for it.
        /// </summary>
        private const string DummyText = "dummyText";
        private const string InvalidArgument = "Invalid argument \"{0}\" in method \"{1}\".";
        /// <summary>
        /// Used as the root element name of the design file, and also as the command category and
        /// options section for this document's commands and settings.
        /// </summary>
        private const string documentTag = "Document";
        /// <summary>
        /// Used both as an XML element name and as the object name passed to the connection factory
        /// to create a DbConnectionStringBuilder for the status bar.
        /// </summary>
        private const string connectionStringTag = "ConnectionString";
        private const string databaseTag = "Database";
        private const string categoryTag = "Category";
        private const string documentTypeTag = "Type";
        private const string databaseProviderTag = "DatabaseProvider";
        private const string providerVersionTag = "ProviderVersion";
        private const string schemaVersionTag = "SchemaVersion";
        private const string propertiesTag = "Properties";
        private const string connectionTag = "Connection";
        private const string directionAttribute = "Direction";
        private const string dbTypeAttribute = "DbType";
        private const string sqlTag = "Sql";
        /// <summary>
        /// Written as the SchemaVersion element in both the design and ".qry" files; the loaders
        /// here read only DatabaseProvider from the Properties element.
        /// </summary>
        private const string formatVersion = "2.0";
        private const string parametersTag = "Parameters";
        private const string parameterTag = "Parameter";

        #endregion
        #region Nested classes

        /// <summary>
        /// Caption and icon pair that GetStatusInfo returns for the status bar's state item.
        /// </summary>
        private class StatusInfo
        {
            public string Name;
            public Image Image;
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Stays null until the first execution starts; while it is null the duration item is
        /// hidden.
        /// </summary>
        DateTime? lastExecutionStarted = null;
        /// <summary>
        /// Set precisely by ExecuteDone from the executor's reported seconds, or by
        /// OnExecutionFinished from wall-clock time if ExecuteDone did not set it first.
        /// </summary>
        TimeSpan? lastExecutionTime = null;
        /// <summary>
        /// Three states: null means connected but not run since the last reset, true means the run
        /// succeeded, and false stays once any warning or error is added during the run.
        /// </summary>
        bool? lastExecutionSuccessfull = null;

        /// <summary>
        /// Cached result of the Windows user lookup, shown as the user when the connection uses
        /// integrated security.
        /// </summary>
        string winAuthUser = null;

        /// <summary>
        /// Status bar items are created only in SetCustomBarItems; until then itemImage is null and
        /// UpdateLocalStatusBar does nothing.
        /// </summary>
        BarEditItem itemImage;
        BarStaticItem lbStatus;
        RepositoryItemPictureEdit riCategoryImage;
        RepositoryItemPictureEdit riImage;
        BarEditItem lbCategoryColor;
        BarStaticItem lbCategoryName;

        BarStaticItem lbDuration;
        BarStaticItem lbServer;
        BarStaticItem lbUser;
        BarStaticItem lbDatabase;

        private Bar toolBar;
        private Image runningImage;
        private Image disconnectedImage;
        private Image connectedImage;
        private Image successfullImage;
        private Image errorsImage;
        private Image warningImage;
        private Image cancelledImage;
        /// <summary>
        /// Created lazily from the connection's factory and reset to null whenever the connection
        /// changes or is modified, so the next status update parses the new connection string.
        /// </summary>
        private DbConnectionStringBuilder connectionStringBuilder;
        /// <summary>
        /// Result view.
        /// </summary>
        private IDocumentView lastActiveView;
        /// <summary>
        /// When true, the Virtual setter also clears IsNew, and Save neither renames the document
        /// nor clears its modified state.
        /// </summary>
        private bool isVirtual;
        
        /// <summary>
        /// True only until the first OnActivate finishes, so the connection selection form knows it
        /// is being shown for the first time.
        /// </summary>
        private bool isFirstActivate;
        /// <summary>
        /// Contains QueryBuilder.
        /// </summary>
        private IQueryBuilder queryBuilder;
        /// <summary>
        /// Regeneration is required flag.
        /// </summary>
        private bool reGenerate = false;
        /// <summary>
        /// Sql text renewal required flag.
        /// </summary>
        private bool renewText = false;
        /// <summary>
        /// Connection parameters changed flag.
        /// </summary>
        private bool connectionChanged = false;

        /// <summary>
        /// Profiler control object.
        /// </summary>
        private SqlProfilerControl profilerControl;
        /// <summary>
        /// Profiler Object.
        /// </summary>
        private SqlProfiler profiler;
        /// <summary>
        /// Toggled by the ProfileMode command and IQueryProfilable; CanStartProfiling returns it,
        /// so executions go through the Profiler while it is set.
        /// </summary>
        private bool profilingModeEnabled = false;

        private IDocumentViewControl pivotGrid;
        /// <summary>
        /// Guards OnActivate against re-entry while a connection is being chosen, because the
        /// selection form can cause further activations.
        /// </summary>
        private bool settingConnection;
        /// <summary>
        /// Set only during Execute, so StartExecution calls the synchronous Invoke instead of Start
        /// and never routes results to the text-mode data consumer.
        /// </summary>
        private bool syncExecute = false;
        /// <summary>
        /// Passed to GetDatabaseNames to bypass cached database lists. It is set when the
        /// connection is swapped, the database or database list changes, or Refresh is chosen, and
        /// cleared at the end of DbSelector_Update.
        /// </summary>
        private bool forceUpdateDatabaseList;
        /// <summary>
        /// ORed into Modified so edited parameters mark the document dirty; SetModified(false)
        /// clears it.
        /// </summary>
        private bool parametersModified;
        /// <summary>
        /// Null means not yet known; the Encoding property then falls back to Encoding.Default. It
        /// is filled from the connection's Encoding property or by detection when a file is loaded.
        /// </summary>
        private Encoding encoding = null;

        private IDocumentView mainView;
        /// <summary>
        /// Split layout shows several views at once. Many view decisions below differ depending on
        /// this flag, and changing it marks layoutChanged so the design file is saved.
        /// </summary>
        private bool isSplittedLayoutActive;
        private bool isMainViewProminent;
        /// <summary>
        /// Share of the window, in percent, given to the main view in split layout; the constructor
        /// and OpenView adjust it.
        /// </summary>
        private int mainViewSpace = 50;
        /// <summary>
        /// Re-entrancy guard for OnActiveViewChanging, whose own view changes could otherwise
        /// recurse.
        /// </summary>
        private bool updatingView;
        /// <summary>
        /// Any change to the split layout settings sets this, which makes NeedSaveDesignFile return
        /// true so the layout is persisted.
        /// </summary>
        private bool layoutChanged;
        private Timer executionTimer;
        /// <summary>
        /// Starts with just the main view; the split layout contract exposes it and the data and
        /// pivot decisions check membership in it.
        /// </summary>
        private IList<IDocumentView> visibleViews;
        /// <summary>
        /// Reset at the start of each execution and set by AddError for errors and exceptions, so
        /// GetStatusInfo can tell errors apart from warnings.
        /// </summary>
        private bool hasErrors;

        private bool allowChangeConnection = true;
        private bool allowChangeDatabase = true;
        /// <summary>
        /// Statement history used for Previous, Next and History in new or virtual documents;
        /// SaveForRestore temporarily swaps it for a clone.
        /// </summary>
        private SqlHistory history = new SqlHistory();

        #endregion

        #region Private Properties

        /// <summary>
        /// Derived documents can return another visibility; UpdateLocalStatusBar queries the
        /// database selector only when the result is Always.
        /// </summary>
        protected virtual DevExpress.XtraBars.BarItemVisibility ShowDatabaseInStatus
        {
            get { return BarItemVisibility.Always; }
        }

        /// <summary>
        /// Created on first use with the default WinForms interval. Each tick refreshes the status
        /// bar so the running duration advances while a statement executes.
        /// </summary>
        private Timer ExecutionTimer
        {
            get
            {
                if (this.executionTimer == null)
                {
                    this.executionTimer = new Timer();
                    this.executionTimer.Tick += new EventHandler(this.executionTimer_Tick);
                }
                return this.executionTimer;
            }
        }

        /// <summary>
        /// Resolves the logged-on user name once and reuses it, retrying while the cached value is
        /// null or empty.
        /// </summary>
        private string WinAuthUser
        {
            get
            {
                if (string.IsNullOrEmpty(winAuthUser))
                    winAuthUser = WinUtils.GetLoggedUserName();
                return winAuthUser;
            }
        }

        /// <summary>
        /// Classifies each added error before passing it to the base. Errors and exceptions set
        /// hasErrors for the rest of the run; warnings only mark the run unsuccessful. Example: a
        /// warning followed by an error yields hasErrors true, so the status becomes "executed with
        /// errors" rather than "with warnings".
        /// </summary>
        public override IError AddError(ErrorCategory category, string description, string moniker, object value)
        {
            hasErrors |= (category == ErrorCategory.Error || category == ErrorCategory.Exception);
            if (hasErrors || category == ErrorCategory.Warning)
                this.lastExecutionSuccessfull = false;
            return base.AddError(category, description, moniker, value);
        }

        private void executionTimer_Tick(object sender, EventArgs e)
        {
            this.UpdateLocalStatusBar();
        }

        protected virtual string GetProgressText()
        {
            return SR.SqlDocument_Executing;
        }

        /// <summary>
        /// Chooses the state shown in the status bar, checked in priority order: still running,
        /// disconnected, connected but never run, then success, warnings or errors unless
        /// cancellation was requested, otherwise cancelled. Each icon is loaded once and cached in
        /// its own field.
        /// </summary>
        private StatusInfo GetStatusInfo()
        {
            if (!IsOperationDone())
                return new StatusInfo { Name = GetProgressText(), Image = runningImage ?? (runningImage = UI.UiUtils.LoadingCircle) };
            if (ConnectionSupport == null || !ConnectionSupport.IsOpen)
                return new StatusInfo { Name = ProviderSR.DocumentStateDisconnected, Image = disconnectedImage ?? (disconnectedImage = ServiceManager.Images.GetImage(IdeImages.IMGRedCircle)) };
            if (!lastExecutionSuccessfull.HasValue)
                return new StatusInfo { Name = ProviderSR.DocumentStateConnected, Image = connectedImage ?? (connectedImage = ServiceManager.Images.GetImage(IdeImages.IMGGreenCircle)) };
            // The cancel flag is read from the profiler when profiling mode is on and from the SQL
            // executor otherwise, matching whichever object ran the last statement.
            if (!(IsInProfilingMode ? Profiler : (IAsyncOperation)this.SqlExecutor).CancelRequested)
            {
                if (lastExecutionSuccessfull.Value)
                    return new StatusInfo { Name = ProviderSR.DocumentStateExecutedSuccessfully, Image = successfullImage ?? (successfullImage = ServiceManager.Images.GetImage(IdeImages.IMGSuccessfull)) };
                else if (!hasErrors)
                    return new StatusInfo { Name = ProviderSR.DocumentStateExecutedWithWarnings, Image = warningImage ?? (warningImage = ServiceManager.Images.GetImage(IdeImages.IMGExecWithWarning)) };
                return new StatusInfo { Name = ProviderSR.DocumentStateExecutedWithErrors, Image = errorsImage ?? (errorsImage = ServiceManager.Images.GetImage(IdeImages.IMGExecWithErrors)) };
            }
            // The cancelled state uses the same image id as the errors state but caches it in a
            // separate field.
            return new StatusInfo { Name = ProviderSR.DocumentStateCanceled, Image = cancelledImage ?? (cancelledImage = ServiceManager.Images.GetImage(IdeImages.IMGExecWithErrors)) };
        }

        /// <summary>
        /// Refreshes every status bar item from the current connection and execution state. It runs
        /// on timer ticks, connection changes, execution events and database changes, and it needs
        /// SetCustomBarItems to have run first.
        /// </summary>
        private void UpdateLocalStatusBar()
        {
            if (this.itemImage == null)
                return;

            // The builder is rebuilt here after a reset because the server and user captions below
            // read keys from it.
            if (this.connectionStringBuilder == null && this.ConnectionSupport != null)
            {
                this.connectionStringBuilder = (DbConnectionStringBuilder)((IFactory)this.ConnectionSupport.Factory).CreateObject(connectionStringTag);
                this.connectionStringBuilder.ConnectionString = this.ConnectionSupport.ConnectionString;
            }

            StatusInfo status = this.GetStatusInfo();
            this.itemImage.EditValue = status.Image;
            string hint;
            // Caption and hint are both set to the state name, so truncated text can still be read
            // in the tooltip.
            this.lbStatus.Hint = hint = this.lbStatus.Caption = status.Name;

            // Category items start hidden and are shown only when the connection has a category,
            // the category service exists, and both the bitmap and the category are found.
            this.lbCategoryColor.Visibility = BarItemVisibility.Never;
            this.lbCategoryName.Visibility = BarItemVisibility.Never;
            ICategoryService categoryService;

            if ((Object)this.ConnectionSupport != null && this.ConnectionSupport.DataConnection.CategoryId != Guid.Empty)
                if ((categoryService = ServiceManager.TryGetService<ICategoryService>()) != null)
                {
                    ICategoryImageProvider categoryImageProvider = categoryService.GetCategoryImageProvider(this.ConnectionSupport.DataConnection.Provider);
                    ICategory category = categoryService.GetCategoryProvider(this.ConnectionSupport.DataConnection.Provider).GetCategory(this.ConnectionSupport.DataConnection.CategoryId);
                    Bitmap categoryBitmap;
                    if ((categoryBitmap = (Bitmap)categoryImageProvider.GetImage(ConnectionSupport.DataConnection.CategoryId)) != null && category != null)
                    {
                        this.lbCategoryColor.EditValue = categoryBitmap;
                        this.lbCategoryColor.Visibility = BarItemVisibility.Always;
                        this.lbCategoryName.Caption = category.Name;
                        this.lbCategoryName.Visibility = BarItemVisibility.Always;
                    }
                }
            // With no execution yet, the duration item stays hidden; otherwise it shows a finished
            // run's measured time or the time elapsed so far.
            if (this.lastExecutionStarted == null)
            {
                this.lbDuration.Visibility = BarItemVisibility.Never;
            }
            else
            {
                this.lbDuration.Visibility = BarItemVisibility.Always;
                // A finished run shows exact milliseconds. A running one shows wall-clock time
                // with the literal '000' in place of milliseconds, so 12.4 seconds in shows
                // "0:00:12.000" until the next tick.
                if (IsOperationDone() && this.lastExecutionTime != null)
                    this.lbDuration.Caption = (DateTime.Today + this.lastExecutionTime.Value).ToString("H:mm:ss.fff");
                else
                    this.lbDuration.Caption = (DateTime.Today + ((DateTime.Now - this.lastExecutionStarted.Value))).ToString("H:mm:ss.'000'");
            }
            // Without a connection the server, user and database items are hidden and the lookups
            // below are skipped, because they all read the connection.
            if ((Object)this.ConnectionSupport == null)
            {
                this.lbServer.Visibility = this.lbUser.Visibility = this.lbDatabase.Visibility = BarItemVisibility.Never;
                return;
            }

            this.lbServer.Visibility
                = this.lbUser.Visibility
                = BarItemVisibility.Always;
            this.lbDatabase.Visibility = this.ShowDatabaseInStatus;

            // The host comes from the builder's "server" key. When the provider supports
            // ServerVersionShort, the connection is open and the version is non-empty, the version
            // is appended in parentheses, e.g. "host (version)".
            string dataSource = this.connectionStringBuilder["server"].ToString();
            if (this.ConnectionSupport.ServerInformation.IsPropertySupported("ServerVersionShort"))
            {
                string serverVersion = this.ConnectionSupport.ServerInformation.GetProperty("ServerVersionShort", new object[0]) as string;
                if (!string.IsNullOrEmpty(serverVersion) && this.ConnectionSupport.IsOpen)
                    dataSource = string.Format("{0} ({1})", dataSource, serverVersion);
            }
            this.lbServer.Caption = dataSource;

            // Integrated Security is read as a nullable bool. A missing key, a non-bool value or
            // false shows the "uid" value; true shows the Windows user instead.
            bool? isIntegrated = null;
            if (this.connectionStringBuilder.ContainsKey("Integrated Security"))
                isIntegrated = this.connectionStringBuilder["Integrated Security"] as bool?;
            if (isIntegrated == null || !((bool)isIntegrated))
                this.lbUser.Caption = this.connectionStringBuilder["uid"].ToString();
            else
                this.lbUser.Caption = WinAuthUser;
            // The database caption is taken from the DatabaseSelector command's selected item
            // after forcing an update of it against this document. The item hides if the command
            // is missing or invisible, or if its selected index is out of range.
            if (this.lbDatabase.Visibility == BarItemVisibility.Always)
            {
                IListCommand listCmd = (IListCommand)ServiceManager.Commands.FindCommand("DatabaseSelector", documentTag);
                if (listCmd == null)
                    this.lbDatabase.Visibility = BarItemVisibility.Never;
                else
                {
                    ServiceManager.Commands.UpdateCommand((ICommand)listCmd, null, new ICommandTarget[] { this });
                    if (!((ICommand)listCmd).Visible || listCmd.SelectedIndex < 0 || listCmd.Items.Length - 1 < listCmd.SelectedIndex)
                        this.lbDatabase.Visibility = BarItemVisibility.Never;
                    else
                        this.lbDatabase.Caption = listCmd.Items[listCmd.SelectedIndex].Text;
                }
            }
        }

        /// <summary>
        /// Resets the result and duration, stamps the start time and starts the refresh timer.
        /// StartExecution posts this to the UI thread, while StartFragmentExecution and
        /// ExecPlan_Invoke call it directly.
        /// </summary>
        private void StartTrackExecutionStatus()
        {
            this.lastExecutionSuccessfull = null;
            this.lastExecutionTime = null;
            this.lastExecutionStarted = DateTime.Now;
            this.ExecutionTimer.Start();
        }

        /// <summary>
        /// Builds the status bar items right-aligned in this order: category image and name, state
        /// image and caption, duration, server, user and database. BeginGroup adds separators
        /// between groups. The final update fills them, because before this call
        /// UpdateLocalStatusBar returns early.
        /// </summary>
        void ISupportStatusBar.SetCustomBarItems(object bar)
        {
            this.toolBar = (Bar)bar;
            // Long captions such as server names are trimmed with an ellipsis instead of being
            // clipped.
            this.toolBar.Manager.GetController().AppearancesBar.Bar.TextOptions.Trimming = Trimming.EllipsisCharacter;
            this.riCategoryImage = new RepositoryItemPictureEdit();
            this.riCategoryImage.Appearance.BackColor = Color.Transparent;
            this.riCategoryImage.Appearance.Options.UseBackColor = true;
            this.riCategoryImage.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;

            this.lbCategoryColor = new BarEditItem();
            this.lbCategoryColor.Alignment = BarItemLinkAlignment.Right;
            this.lbCategoryColor.Edit = this.riCategoryImage;
            this.lbCategoryColor.CanOpenEdit = false;
            // The image cells are fixed at width 18 so only the picture shows.
            BarItemLink l = this.toolBar.AddItem(this.lbCategoryColor);
            l.BeginGroup = true;
            l.Width = 18;

            this.lbCategoryName = new BarStaticItem();
            this.lbCategoryName.Alignment = BarItemLinkAlignment.Right;
            this.lbCategoryName.BorderStyle = DevExpress.XtraBars.BarItemBorderStyle.None;
            this.toolBar.AddItem(this.lbCategoryName);

            this.riImage = new RepositoryItemPictureEdit();
            this.riImage.Appearance.BackColor = Color.Transparent;
            this.riImage.Appearance.Options.UseBackColor = true;
            this.riImage.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.itemImage = new BarEditItem();
            this.itemImage.Alignment = BarItemLinkAlignment.Right;
            this.itemImage.Edit = this.riImage;
            this.itemImage.CanOpenEdit = false;
            BarItemLink li = this.toolBar.AddItem(this.itemImage);
            li.BeginGroup = true;
            li.Width = 18;

            this.lbStatus
                = new BarStaticItem { Alignment = BarItemLinkAlignment.Right, BorderStyle = DevExpress.XtraBars.BarItemBorderStyle.None };
            this.toolBar.AddItem(this.lbStatus);

            this.lbDuration
                = new BarStaticItem { Alignment = BarItemLinkAlignment.Right, BorderStyle = DevExpress.XtraBars.BarItemBorderStyle.None, Hint = ProviderSR.StatusItemExecutionTimeHint };
            this.toolBar.AddItem(this.lbDuration).BeginGroup = true;

            this.lbServer
                = new BarStaticItem { Alignment = BarItemLinkAlignment.Right, BorderStyle = DevExpress.XtraBars.BarItemBorderStyle.None, Hint = ProviderSR.StattusItemHostHint };
            this.toolBar.AddItem(this.lbServer).BeginGroup = true;

            this.lbUser
                = new BarStaticItem { Alignment = BarItemLinkAlignment.Right, BorderStyle = DevExpress.XtraBars.BarItemBorderStyle.None, Hint = ProviderSR.StatusItemUserHint };
            this.toolBar.AddItem(this.lbUser).BeginGroup = true;

            this.lbDatabase
                = new BarStaticItem { Alignment = BarItemLinkAlignment.Right, BorderStyle = DevExpress.XtraBars.BarItemBorderStyle.None, Hint = ProviderSR.StatusItemDatabaseHint };
            this.toolBar.AddItem(this.lbDatabase).BeginGroup = true;

            // Until this point itemImage was null, so this is the first status update that
            // actually fills the items.
            this.UpdateLocalStatusBar();
        }

        /// <summary>
        /// Reacts only when the modified connection is the one this document uses; dropping the
        /// builder makes the next update re-read the changed connection string.
        /// </summary>
        private void SqlDocument_ConnectionModified(object sender, IDataConnection dataConnection)
        {
            if (this.ConnectionSupport != null && this.ConnectionSupport.DataConnection == dataConnection)
            {
                this.connectionStringBuilder = null;
                this.UpdateLocalStatusBar();
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Chooses the layout, registers the five views, creates the initial view's control and
        /// decides which extra views start visible. It then wires commands, document saving and
        /// connection events, which Dispose detaches again.
        /// </summary>
        public SqlDocument(IIocContainer container, string fileName, string initialView, Encoding encoding, IHierarchy hierarchy, INode item)
            : base(container, hierarchy, item, initialView)
        {
            // Opening straight into the designer always starts without split layout; otherwise the
            // user's option decides.
            if (initialView == "Design") // RequestedInitialView
                this.isSplittedLayoutActive = false;
            else
                this.isSplittedLayoutActive = (bool)ServiceManager.Options.GetValue(documentTag, "SplittedDocumentViewLayout");
            this.FileName = fileName;
            this.Name = fileName;
            this.isFirstActivate = true;
            this.IsMainViewProminent = true;
            this.layoutChanged = false;
            this.encoding = encoding;

            // These five names (Design, Code, Data, Profiler, PivotGrid) are the keys that every
            // Views[...] lookup in the class depends on, and MapLogicalView returns only these
            // names or empty.
            this.RegisterView(new DocumentView("Design", ProviderSR.DocumentViewQueryBuilder, SR.SqlDocumentQueryBuilderViewToolTip, "Query", "QueryBuilder", IdeImages.IMGViewQueryBilder, true));
            this.RegisterView(new DocumentView("Code", GlossaryRes.Text, SR.SqlDocumentSqlViewToolTip, sqlTag, string.Empty, IdeImages.IMGViewCode, true));
            this.RegisterView(new DocumentView("Data", GlossaryRes.Data, SR.SqlDocumentDataViewToolTip, "Data", string.Empty, IdeImages.IMGViewData, true));
            this.RegisterView(new DocumentView("Profiler", GlossaryRes.Profiler, SR.SqlDocumentProfilerViewToolTip, sqlTag, string.Empty, IdeImages.IMGViewProfiler, true));
            this.RegisterView(new DocumentView("PivotGrid", PivotGridSR.PivotGridCaption, SR.SqlDocumentPivotViewToolTip, Devart.SytaTor.PivotGrid.PivotGridUIConsts.UIContextPivotGrid, string.Empty, IdeImages.IMGViewPivotGrid, true));

            // Normalises the requested view, e.g. "text" becomes "Code"; an unknown name becomes
            // empty, and the main view then falls back to the first registered view.
            initialView = MapLogicalView(initialView);
            if (!string.IsNullOrEmpty(initialView))
                CreateViewControl(this.Views[MapLogicalView(initialView)]);
            // The Data view is made visible alongside when the option asks for it, unless Data is
            // already the initial view.
            if ((bool)ServiceManager.Options.GetValue(documentTag, "ShowDataView") && initialView != "Data")
                Views["Data"].Visible = true;
            // The designer opens with the Code view beside it at 75 percent; the Profiler view is
            // only made visible, leaving the default 50.
            if (initialView == "Design")
            {
                this.Views["Code"].Visible = true;
                this.MainViewSpace = 75;
            }
            else if (initialView == "Profiler")
            {
                this.Views["Profiler"].Visible = true;
            }
            if (initialView == "PivotGrid")
                this.MainViewSpace = 75;

            // For a recognised initial view, that view becomes both the main view and the last
            // active view; otherwise lastActiveView stays null.
            if (!string.IsNullOrEmpty(initialView))
            {
                this.mainView = this.Views[this.MapLogicalView(initialView)];
                this.lastActiveView = this.mainView;
            }
            else
                this.mainView = this.Views[0];
            // The visible-view list starts holding only the main view.
            this.visibleViews = new List<IDocumentView>(2);
            this.visibleViews.Add(this.mainView);

            // Registered before any command can be routed to this document, including the
            // DatabaseSelector command that the status bar queries.
            this.RegisterCommandHandlers();
            ServiceManager.Documents.DocumentSaving += this.Documents_DocumentSaving;

            ServiceManager.GetService<IDataConnectionService>().ConnectionModified += this.SqlDocument_ConnectionModified;
        }

        /// <summary>
        /// Detaches the service, undo manager and executor handlers attached elsewhere, cancels a
        /// running profiler, and clears view references. The executor handlers are detached whether
        /// or not disposing is true; the history and timer are disposed after the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                var documents = ServiceManager.TryGetService<IDocumentService>();
                if (documents != null)
                {
                    documents.DocumentSaving -= this.Documents_DocumentSaving;
                }

                IDataConnectionService connectionService = ServiceManager.TryGetService<IDataConnectionService>();
                if (connectionService != null)
                    connectionService.ConnectionModified -= this.SqlDocument_ConnectionModified;

                // The profiler field is checked directly so that disposal does not create a
                // profiler through the lazy property.
                if (this.profiler != null)
                {
                    this.profiler.Cancel();
                }

                var undoManager = this.DiagramUndoManager as UndoManager;
                if (undoManager != null)
                {
                    undoManager.Changed -= this.queryBuilder_ContentChanged;
                    undoManager.CleanStateChanged -= this.queryBuilder_CleanStateChanged;
                }
                this.queryBuilder = null;
                if (this.visibleViews != null)
                    this.visibleViews.Clear();
                this.mainView = null;
                this.lastActiveView = null;
            }

            // Mirrors the subscriptions made in OnSqlExecutorCreated one for one.
            if (sqlExecutor != null)
            {
                sqlExecutor.Canceled -= new EventHandler<AsyncOperationEventArgs>(ExecuteCanceled);
                sqlExecutor.Completed -= new EventHandler<AsyncOperationEventArgs>(ExecuteCompleted);
                sqlExecutor.Failed -= new EventHandler<AsyncExceptionEventArgs>(ExecuteFailed);
                this.sqlExecutor.DatabaseListChanged -= this.sqlExecutor_DatabaseListChanged;
                this.sqlExecutor.DatabaseChanged -= this.sqlExecutor_DatabaseChanged;
                ((SqlExecutor)this.sqlExecutor).MultiTablesModeAsk -= MultiTablesModeAsk;
            }
            base.Dispose(disposing);
            if (this.history != null)
                this.history.Dispose();
            if (this.executionTimer != null)
                this.executionTimer.Dispose();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Override file name
        /// </summary>
        public override string FileName
        {
            // Only a real change updates the editor source's moniker and the legal scopes, so
            // assigning the same name costs nothing.
            set
            {
                if (base.FileName != value)
                {
                    base.FileName = value;
                    if (this.codeEditor != null)
                        this.codeEditor.Source.Moniker = value;
                    this.UpdateLegalScopes();
                }
            }
        }

        /// <summary>
        /// Setting the name goes through NewDatabaseSelected so the executor, query builder and
        /// generated text all switch database together.
        /// </summary>
        public override string DatabaseName
        {
            get
            {
                return base.DatabaseName;
            }
            set
            {
                NewDatabaseSelected(value);
            }
        }

        /// <summary>
        /// SQL Executor
        /// </summary>
        public IAsyncSqlOperation AsyncSqlOperation
        {
            get { return this.SqlExecutor; }
        }

        public override bool AllowChangeConnection
        {
            get { return this.allowChangeConnection; }
            set { allowChangeConnection = value; }
        }

        public bool AllowChangeDatabase
        {
            get { return this.allowChangeDatabase; }
            set { allowChangeDatabase = value; }
        }

        /// <summary>
        /// Output view mode flag
        /// </summary>
        public bool TextMode { get { return this.textMode; } }

        /// <summary>
        /// SQL statement.
        /// </summary>
        public string Sql
        {
            // Reads the statement from one of three sources. If the designer changed, the text is
            // regenerated against the executor's database, or the connection's database when that
            // is empty, and the flag is cleared even if generation throws. If the editor was typed
            // in, its text replaces the sentinel. Either way the result is what the history
            // reports as current.
            get
            {
                if (this.reGenerate)
                    try
                    {
                        history.EditingItem = queryBuilder.GetStatementText(string.IsNullOrEmpty(this.SqlExecutor.Database) ? this.ConnectionSupport.Database : this.SqlExecutor.Database);
                    }
                    finally
                    {
                        reGenerate = false;
                    }
                else if (history.EditingItem == DummyText)
                    history.EditingItem = this.codeEditor.Text;
                return history.Current.SqlStatement;
            }
            // Stores the text in the history and pushes it to the editor only when one exists. The
            // user-modified flag makes the designer re-parse the text before it is shown next.
            set
            {
                history.EditingItem = value;
                if (codeEditor != null)
                    Text = value;
                this.textModifiedByUser = true;
            }
        }

        /// <summary>
        /// Gets the document's hot image ID.
        /// </summary>
        public override int ImageId
        {
            // The tab image follows the main view: the designer, data and pivot views have their
            // own, and Code and Profiler both use the SQL image.
            get
            {
                switch (mainView.Name)
                {
                    case "Design":
                        return IdeImages.IMGQueryBuilder;
                    case "Data":
                        return IdeImages.IMGData;
                    case "PivotGrid":
                        return IdeImages.IMGViewPivotGrid;
                    default:
                        return IdeImages.IMGSql;
                }
            }
        }

        /// <summary>
        /// Turning virtual on also clears IsNew; turning it off leaves IsNew unchanged.
        /// </summary>
        public override bool Virtual
        {
            get { return this.isVirtual; }
            set
            {
                this.isVirtual = value;
                if (this.isVirtual)
                    IsNew = false;
            }
        }

        /// <summary>
        /// Edited parameters count as a modification even when the text is unchanged.
        /// </summary>
        public override bool Modified
        {
            get { return base.Modified || this.parametersModified; }
        }

        /// <summary>
        /// True while Load runs. It stops designer clean-state changes from marking the document
        /// modified and makes UpdateTextEditor use the base path instead of a full replace.
        /// </summary>
        protected bool LoadingDocument { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Plain flag access without raising ProfilingChanged; the ProfileMode command and
        /// IQueryProfilable raise the event themselves.
        /// </summary>
        public bool IsInProfilingMode
        {
            get { return profilingModeEnabled; }
            set { profilingModeEnabled = value; }
        }

        /// <summary>
        /// Resolved on first use only if the container has a SqlProfiler registered, so this can
        /// return null. Its Completed event shares ExecuteCompleted with the executor, which tells
        /// the two apart by sender.
        /// </summary>
        public SqlProfiler Profiler
        {
            get
            {
                if (this.profiler == null)
                    if (this.container.IsRegistered<SqlProfiler>())
                    {
                        this.profiler = this.container.Resolve<SqlProfiler>();
                        this.profiler.Completed += this.ExecuteCompleted;
                        this.profiler.Failed += this.profiler_Failed;
                        this.profiler.Done += this.profiler_Done;
                    }
                return this.profiler;
            }
        }

        /// <summary>
        /// While the designer is active, undo and redo act on the diagram's undo manager instead of
        /// the text's.
        /// </summary>
        public override object UndoManager
        {
            get
            {
                if (this.Window != null && this.Window.ActiveView != null && this.Window.ActiveView.Name == "Design")
                    return DiagramUndoManager;
                return base.UndoManager;
            }
        }

        /// <summary>
        /// Results go to a separate data window when the base says so. Otherwise they do so only
        /// outside split layout when the Data view is missing or hidden and the pivot view is
        /// visible.
        /// </summary>
        protected override bool RedirectToDataWindow
        {
            get
            {
                IDocumentView pivotGridView = null;
                pivotGridView = Views["PivotGrid"];
                if (!base.RedirectToDataWindow)
                    if (!this.IsLayoutActive)
                        if (this.Views["Data"] == null || !this.Views["Data"].Visible)
                            if (pivotGridView != null)
                                return pivotGridView.Visible;
                            else
                                return false;
                        else
                            return false;
                    else
                        return false;
                else
                    return true;
            }
        }

        /// <summary>
        /// Never auto-opens data while profiling. In split layout it opens only if the pivot is not
        /// among the visible views or is hidden, or if the pivot or Data view is the main view.
        /// Otherwise it opens unless the last active view was the pivot grid.
        /// </summary>
        protected override bool CanAutoOpenData
        {
            get
            {
                bool result = base.CanAutoOpenData && !this.CanStartProfiling();
                if (result)
                    if (IsLayoutActive)
                    {
                        IDocumentView pivotGridView = Views["PivotGrid"];
                        result = !this.visibleViews.Contains(pivotGridView) || !pivotGridView.Visible || this.MainView == pivotGridView || this.MainView == Views["Data"];
                    }
                    else
                        result = this.lastActiveView == null || this.lastActiveView.Name != "PivotGrid";
                return result;
            }
        }

        /// <summary>
        /// Always true outside split layout. In split layout data may also be activated when the
        /// main view is neither the Data view nor the active view, so results do not steal focus
        /// from the view being edited.
        /// </summary>
        protected override bool CanActivateData()
        {
            bool result = base.CanActivateData() || !IsLayoutActive;
            if (!result && this.Window != null)
            {
                IDocumentView dataView = this.Views["Data"];
                if (this.MainView != dataView && this.MainView != this.Window.ActiveView)
                    result = true;
            }
            return result;
        }

        /// <summary>
        /// True only when the window's active view is the designer; it gates undo routing,
        /// regeneration on diagram changes and the disabled Execute Current command.
        /// </summary>
        private bool ActiveDesign
        {
            get { return this.Window != null && this.Window.ActiveView != null && this.Window.ActiveView.Name == "Design"; }
        }

        /// <summary>
        /// Diagram Undo Manager
        /// </summary>
        private IOleUndoManager DiagramUndoManager
        {
            // Null until the designer is created, so callers check for null or only run after
            // CreateQueryBuilder.
            get { return queryBuilder != null ? (IOleUndoManager)queryBuilder.UndoManager : null; }
        }

        /// <summary>
        /// The document itself never reports undo or redo; those go through UndoManager to the
        /// active view's manager.
        /// </summary>
        public override bool CanRedo
        {
            get { return false; }
        }

        public override bool CanUndo
        {
            get { return false; }
        }

        /// <summary>
        /// Turns on parameter checking and attaches cancel, completion, failure, database and
        /// multi-table handlers; Dispose removes the same set.
        /// </summary>
        protected override void OnSqlExecutorCreated()
        {
            base.OnSqlExecutorCreated();
            this.sqlExecutor.ParameterCheck = true;
            sqlExecutor.Canceled += new EventHandler<AsyncOperationEventArgs>(ExecuteCanceled);
            sqlExecutor.Completed += new EventHandler<AsyncOperationEventArgs>(ExecuteCompleted);
            sqlExecutor.Failed += new EventHandler<AsyncExceptionEventArgs>(ExecuteFailed);
            this.sqlExecutor.DatabaseListChanged += this.sqlExecutor_DatabaseListChanged;
            this.sqlExecutor.DatabaseChanged += this.sqlExecutor_DatabaseChanged;
            ((SqlExecutor)this.sqlExecutor).MultiTablesModeAsk += MultiTablesModeAsk;
        }

        /// <summary>
        /// Converts views name used by UI to logical view name.
        /// </summary>
        /// <param name="viewName">View name used in UI (in user-interface, .user files).</param>
        /// <returns>Logical view name.</returns>
        public override string MapLogicalView(string viewName)
        {
            // Comparison ignores case, and "Text" is accepted as an alias for "Code"; any other
            // name maps to empty.
            if (string.IsNullOrEmpty(viewName))
                return string.Empty;
            if (viewName.Equals("Code", StringComparison.OrdinalIgnoreCase))
                return "Code";
            else if (viewName.Equals("Design", StringComparison.OrdinalIgnoreCase))
                return "Design";
            else if (viewName.Equals("Data", StringComparison.OrdinalIgnoreCase))
                return "Data";
            else if (viewName.Equals("Profiler", StringComparison.OrdinalIgnoreCase))
                return "Profiler";
            else if (viewName.Equals("Text", StringComparison.OrdinalIgnoreCase))
                return "Code";
            else if (viewName.Equals("PivotGrid", StringComparison.OrdinalIgnoreCase))
                return "PivotGrid";
            return string.Empty;
        }

        /// <summary>
        /// Adjusts the layout around opening a view. Just after an execution or when profiling, a
        /// visible text view records its height as MainViewSpace so the split keeps the statement
        /// visible. After opening, a Profiler view opened from the designer refreshes the text, and
        /// a Data view opened while the pivot is visible loses paging options.
        /// </summary>
        public override void OpenView(IDocumentView view)
        {
            // Only done when the code editor exists and data is shown after execution or profiling
            // is about to start.
            if (this.codeEditor != null && (this.showingDataAfterExecute || CanStartProfiling()))
            {
                if (IsMainViewProminent)
                {
                    IDocumentView textView = Views["Code"];
                    if (textView.Visible && textView.Control != null)
                    {
                        Control control = (Control)textView.Control;
                        if (control.Visible)
                            if (control.ClientSize.Height > 0)
                                MainViewSpace = GetCodeViewHeightInPercent(control.Height);
                    }
                }
            }
            // The layout must be measured before the base opens the view, because opening it
            // changes the text control's size.
            base.OpenView(view);
            if (view.Name == "Profiler")
                if (this.Window.ActiveView != null && this.Window.ActiveView == this.Views["Design"])
                    this.UpdateTextViewAfterDesign();
            // With the pivot grid visible all rows are fetched without paging (see
            // StartExecution), so the data view must not offer paging options.
            if (view.Name == "Data")
                if (Views["PivotGrid"] != null && VisibleViews.Contains(Views["PivotGrid"]))
                    ((IDataView)view.Control).CanManagePaginalOptions = false;
        }

        /// <summary>
        /// Document on activate event handler
        /// </summary>
        public override void OnActivate()
        {
            // A document with no connection gets one on activation: the owning database project's
            // connection first, else the user's choice in the connection selection form. The
            // first-activation flag is cleared in the outer finally even if connecting fails.
            base.OnActivate();
            try
            {
                // Document connection
                if (ConnectionSupport == null && !settingConnection)
                {
                    try
                    {
                        settingConnection = true;
                        IDataConnection conn = null;
                        // Parsing of the project item is cancelled before the project connection
                        // is taken, so a background parse does not run against the item being
                        // opened.
                        IDbProject project = this.Hierarchy as IDbProject;
                        IProjectItem projectItem = Item as IProjectItem;
                        if (project != null && projectItem != null)
                        {
                            project.CancelParse(projectItem);
                            conn = project.Connection;
                        }
                        // A null result from the form leaves the document unconnected; the next
                        // activation tries again.
                        if (conn == null)
                        {
                            SelectConnectionForm selectConnectionForm = new SelectConnectionForm(Provider);
                            conn = selectConnectionForm.GetConnection(isFirstActivate, ServiceManager.MainWindow);
                        }
                        if (conn != null)
                            ConnectionSupport = conn.ConnectionSupport;
                    }
                    finally
                    {
                        settingConnection = false;
                    }
                }
            }
            finally
            {
                isFirstActivate = false;
            }
        }

        /// <summary>
        /// Prepares the switch from the current view to the requested one and may veto it through
        /// cancel. Pending grid edits are committed, the designer must finish cleanly, and entering
        /// the designer re-parses changed text. Leaving the designer for Data or Profiler refreshes
        /// the text.
        /// </summary>
        public override void OnActiveViewChanging(IDocumentView view, ref bool cancel)
        {
            // A nested call from a view change made inside this method is ignored.
            if (updatingView)
                return;

            try
            {
                updatingView = true;

                // Freeze current editing if necessary
                Control activeControl = null;
                if (this.Window.ActiveView != null)
                    activeControl = this.Window.ActiveView.Control as Control;
                if (activeControl != null)
                {
                    // Commits an in-progress grid edit before leaving the Data view.
                    if (activeControl == Views["Data"].Control)
                        ((IDataView)Views["Data"].Control).EndEdit();

                    // Leaving the designer is cancelled when the design cannot be finished.
                    if (activeControl == queryBuilder)
                        cancel = !queryBuilder.FinishDesign(false);
                }

                if (view.Control == this.codeEditor)
                {
                    if (this.firstTextViewOpen)
                        this.firstTextViewOpen = false;
                }
                else if (view.Control == this.queryBuilder)
                {
                    QueryBuilderState qbState = QueryBuilderState.Valid;
                    // The text is re-parsed only when it was edited or the database changed since
                    // the last parse; otherwise the diagram is already current.
                    if (this.textModifiedByUser || this.connectionChanged)
                        qbState = this.UpdateQueryBuilder();
                    // A parse failure outside split layout asks whether to open the designer
                    // anyway, with No as default; when the window is not visible the answer is
                    // taken as Yes. A NotConnected state starts no design at all.
                    if (qbState == QueryBuilderState.ParsingFailed && !this.IsLayoutActive)
                    {
                        DialogResult result = DialogResult.Yes;
                        // The question is shown only when the window is visible, so hidden
                        // documents never block on a dialog.
                        if (this.Window != null && ((IWindow)this.Window).Visible)
                            result = MessageBox.Show(ServiceManager.MainWindow, ProviderSR.ShowQryDesignQuestion, ServiceManager.Messages.DefaultCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                        if (result == DialogResult.Yes)
                            queryBuilder.StartDesign(!this.textModifiedByUser);
                        else
                            cancel = true;
                    }
                    else if (qbState == QueryBuilderState.Valid)
                        this.queryBuilder.StartDesign(!this.textModifiedByUser);
                }
                else if (this.Window.ActiveView != null && this.Window.ActiveView == Views["Design"])
                {
                    if (view.Name == "Data" || view.Name == "Profiler")
                        this.UpdateTextViewAfterDesign();
                }
            }
            finally
            {
                updatingView = false;
            }

            base.OnActiveViewChanging(view, ref cancel);
        }

        /// <summary>
        /// Carries data between views after a switch and keeps lastActiveView current. The Data
        /// view takes the pivot's table when it has none, the pivot takes the last view's table,
        /// and switching to the code editor refreshes its text.
        /// </summary>
        public override void OnActiveViewChanged(IDocumentView view)
        {
            base.OnActiveViewChanged(view);
            // A table shown in the pivot grid is handed to an empty Data view so switching back
            // shows the same rows.
            if (view.Name == "Data")
            {
                IDataView dataView = (IDataView)view.Control;
                if (this.lastActiveView != null && this.lastActiveView.Name == "PivotGrid" && dataView.DataTable == null)
                {
                    DataTable dataTable = ((IDataAwarable)this.lastActiveView.Control).DataTable;
                    if (dataTable != null)
                        dataView.ViewData(new DataTable[] { dataTable });
                }
            }
            // Assumes a previous view exists, because the pivot view is not the first one
            // activated.
            if (view.Control == this.pivotGrid)
            {
                IDataAwarable dataAwarable = this.lastActiveView.Control as IDataAwarable;
                if (dataAwarable != null && dataAwarable.DataTable != null)
                    ((IDataAwarable)this.pivotGrid).DataTable = dataAwarable.DataTable;
            }
            // Returning to the editor from another view rewrites its text: documents opened in the
            // Data view load the full statement while loading is flagged, and others get the
            // designer's regenerated text if pending.
            bool changeViewButton = this.codeEditor == view.Control && lastActiveView != null;
            if (changeViewButton && this.initialView == "Data")
            {
                BeginLoading();
                try
                {
                    this.codeEditor.Text = Sql;
                }
                finally
                {
                    EndLoading();
                    lastActiveView = view;
                }
            }
            else if (changeViewButton)
            {
                try
                {
                    UpdateTextViewAfterDesign();
                }
                finally
                {
                    lastActiveView = view;
                }
            }
            lastActiveView = view;
        }

        /// <summary>
        /// When an existing, modified project file item is closed, the project re-parses it so its
        /// model reflects the file on disk rather than unsaved edits.
        /// </summary>
        public override void OnClose()
        {
            IDbProject project = this.Hierarchy as IDbProject;
            if (!IsNew && Modified && project != null && Item is FileItem)
                project.ReparseFile(this.Moniker);
            base.OnClose();
        }

        /// <summary>
        /// Get outline object
        /// </summary>
        /// <returns></returns>
        public override IOutline GetOutline()
        {
            // The outline comes from the designer only while the Design view is active and the
            // designer exists; otherwise the base supplies it.
            if (this.Window == null || this.Window.ActiveView == null || this.Window.ActiveView.Name != "Design" || this.queryBuilder == null)
                return base.GetOutline();
            else
                return this.queryBuilder as IOutline;
        }

        /// <summary>
        /// Check if the document tartget can execute.
        /// </summary>
        /// <returns></returns>
        public override bool CanExecute()
        {
            // Needs a connection with a data connection, a non-empty statement and no running
            // executor or profiler.
            return (this.ConnectionSupport != null && this.ConnectionSupport.DataConnection != null && !IsSqlEmpty && IsOperationDone());
        }

        /// <summary>
        /// The default path always runs asynchronously on a worker.
        /// </summary>
        public override void StartExecution(int pageOffset)
        {
            StartExecution(false, pageOffset);
        }

        /// <summary>
        /// Runs the document's statement. From an unedited designer the design is finished first,
        /// and an UPDATE, DELETE or INSERT needs confirmation. Pending grid changes are checked,
        /// paging is set up, results are routed to the data view, and the run goes through the
        /// profiler or executor, synchronously when Execute is in progress.
        /// </summary>
        public void StartExecution(bool isInCurrentThread, int pageOffset)
        {
            hasErrors = false;
            // The designer is consulted only when it is the active view and the text was not typed
            // in; edited text runs as typed.
            if (this.Window != null && this.Window.ActiveView == this.Views["Design"] && !this.textModifiedByUser)
            {
                Guard.ArgumentNotNull(this.queryBuilder, "queryBuilder");
                if (!this.queryBuilder.FinishDesign(true))
                    return;
                // Any non-select statement type other than Update and Delete is named INSERT in
                // the confirmation.
                if (this.queryBuilder.StatementType != DesignStatementType.Select)
                {
                    string statementName;
                    switch (this.queryBuilder.StatementType)
                    {
                        case DesignStatementType.Update:
                            statementName = "UPDATE";
                            break;
                        case DesignStatementType.Delete:
                            statementName = "DELETE";
                            break;
                        default:
                            statementName = "INSERT";
                            break;
                    }
                    if (!ServiceManager.Messages.AskQuestionFormatted(null, ProviderSR.SqlDocument_DoYouWantToExecuteStatement, new object[] { statementName }))
                        return;
                }
            }
            // Gives the data view a chance to handle unsaved edits before its contents are
            // replaced.
            var dataView = (this.Views["Data"] == null) ? null : this.Views["Data"].Control as IDataView;
            if (dataView != null)
                dataView.CheckChanges();
            try
            {
                if (this.CanExecute())
                {
                    PrepareSqlExecutor(this.codeEditor);
                    // Paging is used unless the pivot grid is visible; then PageLength and
                    // PageOffset are both 0 so the pivot receives every row. A profiling run from
                    // the first page uses the two-argument paging call with false.
                    if (Views["PivotGrid"] == null || !VisibleViews.Contains(Views["PivotGrid"]))
                    {
                        if (IsInProfilingMode && pageOffset == 0)
                            GetPaginalOptions(0, false);
                        else
                            GetPaginalOptions(pageOffset);
                    }
                    else
                        this.SqlExecutor.PageLength = this.SqlExecutor.PageOffset = 0;
                    // In text mode an asynchronous run streams into the Data view, which
                    // EnforceDataView opens first; grid and synchronous runs get no consumer.
                    if (this.textMode && !syncExecute)
                        ((SqlExecutor)this.sqlExecutor).DataConsumer = EnforceDataView();
                    else
                        ((SqlExecutor)this.sqlExecutor).DataConsumer = null;
                    // The data view is told to wait for incoming data, and status tracking is
                    // posted to the UI thread so the timer starts there even when called from
                    // elsewhere.
                    if (dataView != null)
                        dataView.WaitingForExternalData = true;
                    ((ISynchronizeInvoke)ServiceManager.SyncInvoke).BeginInvoke((Delegate)(MethodInvoker)(() => this.StartTrackExecutionStatus()), null);
                    if (CanStartProfiling())
                    {
                        this.Profiler.SqlExecutor = this.sqlExecutor;
                        if (syncExecute)
                            this.profiler.Invoke();
                        else
                            this.profiler.Start(isInCurrentThread);
                    }
                    else if (syncExecute)
                        this.SqlExecutor.Invoke();
                    else
                        this.SqlExecutor.Start(isInCurrentThread);
                }
            }
            catch (AlreadyRunningException) { } // If output is in text mode, MessageBox.Show covers output, and focus changes
        }

        /// <summary>
        /// Executes a given text and range instead of the whole statement, always asynchronously
        /// and from the first page. It skips the designer and pending-edit checks of StartExecution
        /// and starts status tracking right after launching.
        /// </summary>
        public void StartFragmentExecution(string text, Rectangle range)
        {
            if (CanExecute())
            {
                hasErrors = false;
                this.SqlExecutor.Name = this.Name;
                this.SqlExecutor.Moniker = this.Moniker;
                this.SqlExecutor.Sql = Sql;
                this.SqlExecutor.IsFragmentaryExecute = true;
                this.SqlExecutor.FragmentRange = range;
                this.SqlExecutor.FragmentText = text;
                ((SqlExecutor)this.sqlExecutor).DataConsumer = textMode ? EnforceDataView() : null;
                // Fragments always start from the first page.
                GetPaginalOptions(0);
                if (this.CanStartProfiling())
                {

                    this.Profiler.SqlExecutor = this.sqlExecutor;
                    this.profiler.Start(false);
                }
                else
                    this.SqlExecutor.Start(false);
                this.StartTrackExecutionStatus();
            }
        }

        /// <summary>
        /// Runs the statement synchronously under the wait indicator. The syncExecute flag it sets
        /// is what StartExecution(bool, int) reads, and it is reset in finally even if execution
        /// throws.
        /// </summary>
        public void Execute()
        {
            if (this.CanExecute())
            {
                ServiceManager.Wait.Start();
                this.syncExecute = true;
                try
                {
                    StartExecution();
                }
                finally
                {
                    this.syncExecute = false;
                    ServiceManager.Wait.Stop();
                }
            }
        }

        /// <summary>
        /// Before the base shows the tables, profiling or a pivot-first document upgrades a Grid
        /// initial editor mode to GridAndForm on the first table. Afterwards a visible pivot view
        /// receives the first table and is activated, unless split layout leaves it out of the
        /// visible views.
        /// </summary>
        protected override void InternalShowData(IList<DataTable> dataTables)
        {
            if (dataTables != null)
                if (IsInProfilingMode || this.InitialView == "PivotGrid")
                {
                    // The override is stored as an extended property on the first table only,
                    // where the data editor can read it.
                    if ((DataEditorInitialMode)ServiceManager.Options.GetValue("DataEditor", "InitialEditorMode") == DataEditorInitialMode.Grid)
                        dataTables[0].ExtendedProperties["InitialEditorMode"] = DataEditorInitialMode.GridAndForm;
                }
            base.InternalShowData(dataTables);
            if (dataTables != null)
            {
                IDocumentView dataView = null;
                dataView = Views["PivotGrid"];
                if (dataView != null && dataView.Visible && this.Window != null)
                {
                    // In split layout the pivot is opened and activated only when it is already
                    // one of the visible views; outside split layout it always is.
                    bool activate = !this.IsLayoutActive || this.visibleViews.Contains(dataView);
                    if (activate)
                        OpenView(dataView);
                    if (dataView.Control != null && dataTables != null)
                        ((IDataAwarable)dataView.Control).DataTable = dataTables[0];
                    if (activate)
                        this.Window.ActiveView = dataView;
                }
            }
        }

        /// <summary>
        /// A missing executor or profiler counts as done; the profiler field is tested first so the
        /// check never creates one.
        /// </summary>
        protected bool IsOperationDone()
        {
            bool isDone = this.sqlExecutor == null || this.SqlExecutor.IsDone;
            // Both operations must be finished; a running profile blocks as much as a running
            // query.
            if (isDone)
                isDone = this.profiler == null || this.Profiler.IsDone;
            return isDone;
        }

        /// <summary>
        /// Refuses a different connection while an operation runs, unless forced, or while the
        /// designer holds a diagram; keeping the same connection skips these checks.
        /// </summary>
        protected override bool CheckIfCanChangeConnection(IDataConnectionSupport newConnectionSupport, bool force)
        {
            if (this.ConnectionSupport != newConnectionSupport)
            {
                if (!force && !IsOperationDone())
                    throw new MessageException(SR.CannotChangeConnectionWhileOperation);
                CheckQueryBuilderForConnectionChanging();
            }
            return base.CheckIfCanChangeConnection(newConnectionSupport, force);
        }

        /// <summary>
        /// Swaps the connection and moves every dependent onto it: the database list command,
        /// object-removed and state events, designer, data view and executor, plus a reset status
        /// bar. Then it fills a missing encoding from the connection and switches to a default
        /// database taken from the project or from the explorer selection.
        /// </summary>
        protected override void AssignConnectionSupport(IDataConnectionSupport support, bool force)
        {
            if (this.ConnectionSupport != support)
            {
                if (!force && !IsOperationDone())
                    throw new MessageException(SR.CannotChangeConnectionWhileOperation);
                // Switching from an existing connection forces the next database list to be
                // fetched fresh.
                if (this.ConnectionSupport != null)
                    this.forceUpdateDatabaseList = true;
                ((IListCommand)ServiceManager.Commands.FindCommand("DatabaseSelector", documentTag)).Clear();
                if (this.ConnectionSupport != null)
                {
                    this.ConnectionSupport.DbObjectManager.ObjectRemoved -= this.DbObjectManager_ObjectRemoved;
                    ConnectionSupport.StateChange -= support_StateChange;
                }
                // The base assigns the new connection before the dependents below read
                // ConnectionSupport.
                base.AssignConnectionSupport(support, force);
                if (this.queryBuilder != null)
                    this.SetQueryBuilderConnectionSupport(support);
                var data = this.Views["Data"];
                if (data != null && data.Control != null)
                    ((IDataView)data.Control).ConnectionSupport = support;
                if (this.sqlExecutor != null)
                    this.sqlExecutor.ConnectionSupport = support;
                if (support != null)
                {
                    support.DbObjectManager.ObjectRemoved += this.DbObjectManager_ObjectRemoved;
                    support.StateChange += support_StateChange;
                }

                // The builder and result state belong to the old connection, so they are cleared
                // before the status bar is redrawn.
                this.connectionStringBuilder = null;
                this.lastExecutionSuccessfull = null;
                this.UpdateLocalStatusBar();
            }
            // An encoding already chosen, e.g. detected from a file, is kept; only a missing one
            // comes from the connection.
            if (support != null && encoding == null)
                encoding = (Encoding)support.GetProperty("Encoding");
            // setting default database
            string defaultDatabase = string.Empty;
            // The default database is looked up only when the object explorer module is
            // registered. A project document takes its configuration's target database name;
            // otherwise the explorer's current selection is used.
            if (ServiceManager.Modules.IsModuleRegistered(CommonModules.ObjectExplorerGuid))
            {
                IDbProject project = Hierarchy as IDbProject;
                if (project != null)
                    defaultDatabase = (string)project.Configurations.ActiveConfiguration.GetProperty("TargetDatabaseName");
                else
                {
                    var explorerService = container.Resolve<IExplorerService>();
                    if (explorerService.HierarchyWindow.SelectedNodes != null && explorerService.HierarchyWindow.SelectedNodes.Count > 0)
                    {
                        IDbObject dbObject = null;
                        INode node;
                        // Walks up from the first selected node to the nearest database object;
                        // selecting a table under database "sales" yields "sales".
                        for (node = explorerService.HierarchyWindow.SelectedNodes[0]; node != null; node = node.ParentNode)
                            if (!((dbObject = node.NodeObject as IDbObject) == null || dbObject.ObjectType != "Database"))
                                break;
                        // The found database is used only when it belongs to this document's
                        // connection.
                        if (node != null && dbObject != null && dbObject.ConnectionSupport == this.ConnectionSupport)
                            defaultDatabase = dbObject.Name;
                    }
                }
            }
            // With no default database found, the executor's current database is left unchanged.
            if (!string.IsNullOrEmpty(defaultDatabase))
                this.ChangeCurrentDatabase(defaultDatabase);

            if (this.Window != null)
                this.Window.OnDocumentStateChanged();
        }

        private void support_StateChange(object sender, EventArgs e)
        {
            UpdateLocalStatusBar();
        }

        /// <summary>
        /// Creates a view's control once. The designer, profiler and pivot controls are made here
        /// before the base runs. After the base, the Code view's editor gets navigation bar
        /// settings, the current statement and the server scope.
        /// </summary>
        protected override void CreateViewControl(IDocumentView view)
        {
            if (view.Control == null)
            {
                DocumentView documentView = (DocumentView)view;
                // Creating the designer also attaches its undo events and applies the current
                // connection.
                if (view.Name == "Design")
                {
                    CreateQueryBuilder(view);
                    documentView.Control = this.queryBuilder as IDocumentViewControl;
                }

                // A provider that registers no SqlProfilerControl of its own (MySQL) gives the query profiler part's control, which 003's view hosts.
                if (view.Name == "Profiler" && !container.IsRegistered<SqlProfilerControl>())
                    documentView.Control = new SqlProfilerDocumentViewControl(container) { Document = this };
                else if (view.Name == "Profiler")
                {
                    profilerControl = container.Resolve<SqlProfilerControl>();
                    documentView.Control = profilerControl;
                    profilerControl.Document = this;
                    profilerControl.Factory = container.Resolve<IDatabaseProviderObjectFactory>();
                }

                if (view.Name == "PivotGrid")
                {
                    this.CreatePivotGrid();
                    documentView.Control = this.pivotGrid;
                }

                // The base creates the controls not made above, including the code editor.
                base.CreateViewControl(view);

                if (view.Name == "Code")
                {
                    if (view.Control == this.codeEditor)
                    {
                        // The navigation bar is allowed unless a global variable hides its
                        // options, and then follows the Text options.
                        bool allowNavigationBar = !ServiceManager.Globals.GetVariableExists("HideNavigationBarOptions");
                        codeEditor.SetProperty("AllowNavigationBar", allowNavigationBar);
                        codeEditor.SetProperty("ShowNavigationBar", (bool)ServiceManager.Options.GetValue("Text", "ShowNavigationBar"));
                        codeEditor.SetProperty("HideNavigationBarIfEmpty", (bool)ServiceManager.Options.GetValue("Text", "HideNavigationBarIfEmpty"));
                        // Fills the new editor with the current statement and discards the undo
                        // history, so the initial fill cannot be undone into an empty editor.
                        string sql = this.Sql;
                        if (!string.IsNullOrEmpty(sql))
                        {
                            codeEditor.Text = sql;
                            ((IOleUndoManager)this.codeEditor.UndoManager).DiscardFrom(null);
                        }
                    }
                    // Server information and the server scope are set up even when the editor
                    // belongs to another source; the scope is added only for an open connection.
                    this.SetEditorServerInformation(this.codeEditor);
                    if (ConnectionSupport != null && ConnectionSupport.IsOpen)
                        ZalbeLiaUtils.AddServerScope(ConnectionSupport, this.DatabaseName, false, true);
                }
            }
        }

        /// <summary>
        /// Each keystroke just marks the history as stale; reading the editor text is deferred to
        /// the Sql getter, Prev_Click or FlushHistory.
        /// </summary>
        protected override void OnUserTextChange()
        {
            if (codeEditor != null)
                history.EditingItem = DummyText;
        }

        /// <summary>
        /// Text-mode output goes to the text data consumer, so there is no grid data to show then.
        /// </summary>
        protected override bool CanShowData()
        {
            return !IsSqlEmpty && !this.textMode;
        }

        /// <summary>
        /// Finds the provider-specific type property as the first enum property defined in the same
        /// assembly as the parameter's class; a parameter that only has the standard DbType from
        /// System.Data yields null.
        /// </summary>
        private static PropertyDescriptor GetDbTypeProperty(IDbDataParameter parameter)
        {
            foreach (PropertyDescriptor p in TypeDescriptor.GetProperties(parameter))
                if (p.PropertyType.IsEnum && p.PropertyType.Assembly == parameter.GetType().Assembly)
                    return p;
            return null;
        }

        /// <summary>
        /// Gets height in percent of the screen, when Data tab is shown
        /// </summary>
        /// <returns></returns>
        protected virtual int GetCodeViewHeightInPercent(int currentHeight)
        {
            // Estimates how tall the text view must be, as a percentage of its height, to fit its
            // lines plus four spare lines and the height outside the text area, capped at 50.
            // Example: line height 16, 4 lines, control 400 and text area 380 give
            // (16*8+20)*100/400 = 37; with 10 lines it gives 61, capped to 50.
            int retVal = 50;
            int footerHeight = (int)this.codeEditor.GetProperty("TextAreaHeight");
            // current height = lines + blank
            int dataHeight = currentHeight - footerHeight;
            retVal = (int)(((float)(int)this.codeEditor.GetProperty("LineHeight") * (this.codeEditor.LinesCount + 4) + dataHeight) * 100f / currentHeight);
            if (retVal > 50) retVal = 50;
            return retVal;
        }

        /// <summary>
        /// Initialize executor.
        /// </summary>
        protected virtual void PrepareSqlExecutor(ICodeEditor codeEditor)
        {
            // Copies the document's name, moniker and statement to the executor before every run
            // or plan.
            this.SqlExecutor.Name = this.Name;
            this.SqlExecutor.Moniker = this.Moniker;
            this.SqlExecutor.Sql = this.Sql;
            // A non-empty selection runs as a fragment only when the editor's source is a database
            // source; otherwise the whole statement runs.
            if (codeEditor != null && !codeEditor.Selection.IsEmpty)
            {
                var dbSource = codeEditor.Source as IDbSource;
                if (dbSource == null)
                {
                    this.SqlExecutor.IsFragmentaryExecute = false;
                }
                else
                {
                    this.SqlExecutor.IsFragmentaryExecute = true;
                    this.SqlExecutor.FragmentRange = codeEditor.Selection;
                    // The delimiter statement in effect at the selection start is prepended so the
                    // fragment is split with the same delimiter as the full script.
                    this.SqlExecutor.FragmentText = dbSource.GetDelimiterStatement(codeEditor.Selection.Location) + codeEditor.SelectedText;
                }
            }
            else
                this.SqlExecutor.IsFragmentaryExecute = false;
        }

        /// <summary>
        /// Derived documents can list databases differently; the force flag makes the connection
        /// refetch instead of using cached names.
        /// </summary>
        protected virtual string[] GetDatabaseNames()
        {
            return this.ConnectionSupport.GetDatabaseNames(this.forceUpdateDatabaseList);
        }

        /// <summary>
        /// Records a finished run in the history, only for a window-hosted new or virtual document
        /// whose history is not marked stale.
        /// </summary>
        private void FlushHistory(bool executeSuccess)
        {
            if (this.Window != null)
                if (this.IsNew || this.Virtual)
                    if (this.history.EditingItem != DummyText)
                        if (this.sqlExecutor == null)
                            this.history.Flush(executeSuccess, null);
                        else
                        {
                            string savedInput = null;
                            // For a fragment, the history temporarily takes the fragment text so
                            // it stores what actually ran, and the full statement is restored
                            // afterwards.
                            if (this.SqlExecutor.IsFragmentaryExecute)
                            {
                                savedInput = this.history.EditingItem;
                                if (string.IsNullOrEmpty(savedInput))
                                    savedInput = this.history.Current.SqlStatement;
                                // Example: with "SELECT 1; SELECT 2" in the editor and only
                                // "SELECT 2" run, the history records "SELECT 2" and editing
                                // continues on the full text.
                                this.history.EditingItem = this.SqlExecutor.FragmentText;
                            }
                            this.history.Flush(executeSuccess, this.SqlExecutor.Parameters);
                            if (this.SqlExecutor.IsFragmentaryExecute && savedInput != null)
                                this.history.EditingItem = savedInput;
                        }
        }

        /// <summary>
        /// Ensures that specified output mode activated, and returns it.
        /// </summary>
        /// <returns>Data view control.</returns>
        private IDataView EnforceDataView()
        {
            // Opens the Data view, sets its text mode, and activates it only when data may be
            // activated in split layout; the view's control is returned for streaming.
            IDocumentView view = Views["Data"];
            OpenView(view);

            IDataView dataView = (IDataView)view.Control;
            dataView.IsTextMode = this.textMode;
            // Outside split layout the view is opened but not activated.
            if (CanActivateData() && this.isSplittedLayoutActive)
                this.Window.ActiveView = view;
            return dataView;
        }

        /// <summary>
        /// Decides whether there is anything to run without regenerating or copying text where
        /// avoidable.
        /// </summary>
        private bool IsSqlEmpty
        {
            get
            {
                // Pending regeneration asks the designer; stale or missing history asks the
                // editor; statements of 51200 characters or more count as non-empty without
                // trimming; shorter ones are empty when only whitespace remains.
                if (this.reGenerate)
                    return this.queryBuilder.IsEmpty;
                else if (this.history == null || this.history.EditingItem == null || this.history.EditingItem == DummyText)
                    return this.codeEditor == null || this.codeEditor.IsEmpty;
                else if (history.Current.SqlStatement == null)
                    return true;
                else if (history.Current.SqlStatement.Length >= 51200)
                    return false;
                else
                    return string.IsNullOrEmpty(history.Current.SqlStatement.Trim());
            }
        }

        /// <summary>
        /// Changes the executor's database and refreshes the status bar only when connected and the
        /// name differs. The script state and designer are updated either way, so they follow the
        /// executor's database.
        /// </summary>
        private void ChangeCurrentDatabase(string newDb)
        {
            if (ConnectionSupport != null)
            {
                // An unchanged name skips the status bar refresh and document state notification.
                if (newDb != this.SqlExecutor.Database)
                {
                    this.SqlExecutor.Database = newDb;
                    UpdateLocalStatusBar();
                    if (this.Window != null)
                        this.Window.OnDocumentStateChanged();
                }
            }
            // The script state is updated even without a connection, so the editor's context
            // follows the chosen database.
            this.UpdateScriptState(newDb);
            if (this.queryBuilder != null)
                this.queryBuilder.Database = this.SqlExecutor.Database;
        }

        /// <summary>
        /// Moves the editor source's script state to a new database and, when that changes
        /// something and the IntelliSense-like service is enabled, tells it and updates its server
        /// scope.
        /// </summary>
        private void UpdateScriptState(string dbName)
        {
            var dbSource = this.codeEditor == null ? null : this.codeEditor.Source as IDbSource;
            if (dbSource == null)
                return;
            string old = dbSource.ScriptState.Database;
            // Null and empty names count as equal, so clearing an already-empty database does
            // nothing.
            if (!((string.IsNullOrEmpty(old) && string.IsNullOrEmpty(dbName)) || old == dbName))
                if (this.UpdateSourceScriptState(dbSource, dbName))
                    if (ServiceManager.GetService<IZalbeLiaService>().Enabled)
                    {
                        ServiceManager.Commands.InvokeCommand("DatabaseChanged", "ZalbeLia", this.ConnectionSupport);
                        ZalbeLiaUtils.UpdateServerScope(this.ConnectionSupport, dbSource.ScriptState.Database, false);
                    }
        }

        /// <summary>
        /// Shows the history editor, which can replace the history object. Replace puts the chosen
        /// statement and cloned parameters into the editor; any other non-cancel result appends the
        /// statement on a new line to the current text.
        /// </summary>
        private void EditHistory()
        {
            EditHistoryResult res = SqlHistoryForm.EditHistory(ref history);
            if (res == EditHistoryResult.Cancel)
                return;
            if (this.Window != null)
                this.Window.ActiveView = this.Views["Code"];
            // Parameters are cloned so later edits in the executor do not change the stored
            // history entry.
            if (res == EditHistoryResult.Replace)
            {
                Text = history.Current.SqlStatement;
                if (history.Current.Parameters != null)
                {
                    SqlExecutor.Parameters.Clear();
                    for (int i = 0; i < history.Current.Parameters.Count; i++)
                        SqlExecutor.Parameters.Add(((ICloneable)history.Current.Parameters[i]).Clone());
                }
            }
            else
                Text = string.Format(CultureInfo.CurrentCulture, "{0} \n{1}", Text, history.Current.SqlStatement);
            // Marks the text as edited so the designer re-parses it, then brings the window and
            // Code view forward.
            textModifiedByUser = true;
            ((IWindow)this.Window).Activate();
            this.Window.ActiveView = Views["Code"];
        }

        /// <summary>
        /// The pivot grid is created once through its service and bound back to this document.
        /// </summary>
        private void CreatePivotGrid()
        {
            if (this.pivotGrid == null)
            {
                IPivotGridService pivotGridService = ServiceManager.GetService<IPivotGridService>();
                this.pivotGrid = pivotGridService.CreatePivotGrid();
                this.pivotGrid.Document = this;
            }
        }

        /// <summary>
        /// A non-empty diagram is tied to its connection's objects, so changing the connection is
        /// refused with a message.
        /// </summary>
        private void CheckQueryBuilderForConnectionChanging()
        {
            if (queryBuilder != null && !queryBuilder.IsEmpty)
                throw new MessageException(SR.CannotChangeConnectionForNonEmptyQB);
        }

        /// <summary>
        /// Creates the designer once and attaches its undo events, which Dispose detaches. The
        /// connection is reapplied on every call so a designer made before connecting is updated.
        /// </summary>
        private void CreateQueryBuilder(IDocumentView view)
        {
            if (queryBuilder == null)
            {
                IQueryBuilderService queryBuilderService = ServiceManager.GetService<IQueryBuilderService>();
                this.queryBuilder = queryBuilderService.CreateQueryBuilder(view);
                ((IDocumentViewControl)this.queryBuilder).Document = this;
                ((UndoManager)this.DiagramUndoManager).Changed += this.queryBuilder_ContentChanged;
                ((UndoManager)this.DiagramUndoManager).CleanStateChanged += this.queryBuilder_CleanStateChanged;
            }
            // Without a connection the designer stays unconnected until AssignConnectionSupport
            // supplies one.
            if (this.ConnectionSupport != null)
                this.SetQueryBuilderConnectionSupport(this.ConnectionSupport);
        }

        /// <summary>
        /// Applies a connection to the designer. If the user last worked in another view, the
        /// diagram is cleared and the text marked edited so it is re-parsed later. If the designer
        /// was last active or no view was yet, a non-empty diagram blocks the change.
        /// </summary>
        private void SetQueryBuilderConnectionSupport(IDataConnectionSupport support)
        {
            if (this.queryBuilder != null)
            {
                if (this.lastActiveView != null && this.lastActiveView.Name != "Design")
                {
                    this.queryBuilder.Clear();
                    this.textModifiedByUser = true;
                }
                else
                    this.CheckQueryBuilderForConnectionChanging();
                // The connection is applied only after the check above passes.
                this.queryBuilder.ConnectionSupport = support;
            }
        }

        /// <summary>
        /// Writes regenerated designer text into the editor when renewText is set, as one undoable
        /// action, then moves the caret and scroll position to the top.
        /// </summary>
        private void UpdateTextViewAfterDesign()
        {
            if (this.codeEditor == null || !this.renewText)
                return;
            this.codeEditor.StartCompoundAction(SR.ActionDesignGeneratedText);
            try
            {
                // An unmodified document gets its text initialised; a modified one gets a normal
                // replacement through Text.
                if (!this.Modified)
                    this.codeEditor.InitializeText(this.Sql);
                else
                    this.Text = this.Sql;
                this.codeEditor.CaretPosition = new Point(0, 0);
                this.renewText = false;
            }
            finally
            {
                // The compound action is finished and scrolling reset inside a loading block so
                // these steps do not count as user edits; this runs even if the update throws.
                BeginLoading();
                try
                {
                    this.codeEditor.FinishCompoundAction();
                    this.codeEditor.SetScrollPosition(true, 0);
                    this.codeEditor.SetScrollPosition(false, 0);
                }
                finally
                {
                    EndLoading();
                }
            }
        }

        /// <summary>
        /// Updates query builder diagram from the sql text.
        /// </summary>
        /// <returns>State of the query builder after parsing the text.</returns>
        private QueryBuilderState UpdateQueryBuilder()
        {
            // Parses the current text into the designer, creating it first through the Design view
            // if needed.
            if (this.queryBuilder == null)
                CreateViewControl(Views["Design"]);
            QueryBuilderState result = QueryBuilderState.Valid;
            // NotConnected is reported even if parsing succeeds, and it takes precedence over a
            // parse failure.
            if (!UpdateQueryBuilderConnection())
                result = QueryBuilderState.NotConnected;
            // A successful parse clears the user-modified flag, so the next switch to the designer
            // does not parse again.
            if (this.queryBuilder.ParseText(this.Sql))
                this.textModifiedByUser = false;
            else if (result == QueryBuilderState.Valid)
                result = QueryBuilderState.ParsingFailed;
            // The database change has now been applied to the designer, so the flag is cleared
            // whatever the result.
            connectionChanged = false;
            return result;
        }

        private bool UpdateQueryBuilderConnection()
        {
            if (this.queryBuilder != null && this.queryBuilder.ConnectionSupport != null)
            {
                // The designer's script state gets the executor's database, or the connection's
                // when that is empty, plus the server's ANSI quotes setting when supported.
                this.queryBuilder.ScriptState.Database = string.IsNullOrEmpty(this.SqlExecutor.Database) && this.ConnectionSupport != null ? this.ConnectionSupport.Database : this.SqlExecutor.Database;
                if (this.queryBuilder.ConnectionSupport.ServerInformation.IsPropertySupported("AnsiQuotes"))
                    this.queryBuilder.ScriptState.AnsiQuotes = (bool)this.queryBuilder.ConnectionSupport.ServerInformation.GetProperty("AnsiQuotes", new object[0]);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Public loading reads the design file and asks before opening files over the size limit.
        /// </summary>
        public override void Load(string moniker)
        {
            this.Load(moniker, true, false, true);
        }

        /// <summary>
        /// Same as Load but without the large-file prompt.
        /// </summary>
        public void LoadUnchecked(string moniker)
        {
            this.Load(moniker, true, false, false);
        }

        /// <summary>
        /// The base reload can change the editor source's moniker; the previous one is put back
        /// afterwards even if reloading fails.
        /// </summary>
        public override void Reload(string moniker)
        {
            bool removeEditor = this.codeEditor != null;
            string savedEditorMoniker;
            savedEditorMoniker = removeEditor ? this.codeEditor.Source.Moniker : string.Empty;
            try
            {
                base.Reload(moniker);
            }
            finally
            {
                if (removeEditor)
                    this.codeEditor.Source.Moniker = savedEditorMoniker;
            }
        }

        /// <summary>
        /// Only one save format is offered, so the current index is the one just added.
        /// </summary>
        public override void GetFormatList(IList formatList, ref int currentFormatIndex)
        {
            formatList.Add(DbStringsRes.SqlFileFilter);
            currentFormatIndex = formatList.Count - 1;
        }

        /// <summary>
        /// Saves to a path. A virtual document with no path saves in place; ".qry" writes the
        /// single XML file; other paths write the text plus a ".design" file or remove a stale one.
        /// Then a non-virtual document takes the new name and becomes unmodified, and the history
        /// is cleared.
        /// </summary>
        public override void Save(string targetFilePath, int formatIndex, bool saveCopy)
        {
            if (isVirtual && string.IsNullOrEmpty(targetFilePath))
            {
                this.Save();
                return;
            }
            // The extension check ignores case.
            if (string.Compare(Path.GetExtension(targetFilePath), ".qry", StringComparison.OrdinalIgnoreCase) == 0)
                SaveQryFile(targetFilePath);
            else
            {
                base.SaveText(targetFilePath, stream =>
                {
                    // With a populated editor and no pending regeneration, lines are written one
                    // by one with no terminator after the last, so lines a, b, c are saved as "a",
                    // "b" then "c" without a final newline. Otherwise the statement is written
                    // with WriteLine.
                    if (this.codeEditor == null || this.reGenerate || codeEditor.TextLength <= 0)
                        stream.WriteLine(this.Sql);
                    else
                        for (int i = 0, cnt = this.codeEditor.LinesCount; i < cnt; i++)
                            if (i == cnt - 1)
                                stream.Write(this.codeEditor.GetLine(i));
                            else
                                stream.WriteLine(this.codeEditor.GetLine(i));
                }, this.Encoding);
                // A design file is written only when there are parameters, layout changes, or view
                // data to keep; otherwise an old one is deleted so it is not loaded with the new
                // text.
                bool needDesignFile = NeedSaveDesignFile();
                string designFileName = targetFilePath + ".design";
                if (needDesignFile)
                    SaveDesignFile(designFileName, saveCopy);
                else
                {
                    // A failed delete is passed on only if the file still exists, or if its
                    // existence could not be checked; a failure for a missing file is ignored.
                    try
                    {
                        File.Delete(designFileName);
                    }
                    catch (Exception e)
                    {
                        bool fileExists = true;
                        try
                        {
                            fileExists = File.Exists(designFileName);
                            new MessageException("Deleting" + (fileExists ? "exising .design" : "non-existing .design"), e);
                        }
                        catch (Exception) { } // Just catching this exception to show inner meaningful exception
                        if (fileExists)
                            throw;
                    }
                }
            }
            // A virtual document keeps its name and modified state; only a real save renames it
            // and marks it clean.
            this.IsNew = false;
            if (targetFilePath != this.FileName && !this.isVirtual)
            {
                this.FileName = targetFilePath;
                this.name = Path.GetFileName(targetFilePath);
                if (!Modified && this.Window != null)
                    this.Window.OnDocumentStateChanged();
            }
            if (!this.isVirtual)
                this.SetModified(false);
            // The history belongs to one editing session, so any save clears it.
            history.Clear();
        }

        public override void Save()
        {
            base.Save();
            history.Clear();
        }


        /// <summary>
        /// Loads a file into the document. With replaceText it first skips files at or above the
        /// highlight size limit. Files over 50 MB may be run by the execute-script wizard instead,
        /// ".qry" files load as XML, and others load as text with an optional design file, all
        /// under memory checks. It ends with the read-only flag, a clean state and a change
        /// notification.
        /// </summary>
        private void Load(string moniker, bool loadDesignFile, bool replaceText = false, bool checkSize = true)
        {
            this.FileName = moniker;
            this.name = Path.GetFileName(this.FileName);
            LoadingDocument = true;
            try
            {
                // Used by document restore: files at or above the highlight limit return at once,
                // leaving restored cached text in place.
                if (replaceText)
                {
                    var fileLength = new FileInfo(moniker).Length;
                    int hightlightSizeLimit = (int)ServiceManager.Options.GetValue("Language", "HighlightScriptSize_InternalOption");
                    if (fileLength >= hightlightSizeLimit)
                        return;
                }

                // A size reported as 0 MB is treated as 1 MB so the memory reservations below are
                // never zero.
                int fileSizeInMB = FileUtils.GetFileLength(moniker);
                if (fileSizeInMB == 0)
                    fileSizeInMB = 1;
                // if file more than 50 MB (by default) suggest to use execute.
                if (checkSize && fileSizeInMB > 50)
                {
                    // The buttons map to choices by index: 0 Open, 1 Execute, 2 Cancel, with 0 as
                    // default and 2 as the cancel choice.
                    int userChoise = ServiceManager.Messages.ShowCustomMessage(null, ProviderSR.FileOpenOrExecute, ServiceManager.Messages.DefaultCaption, new string[]
                                                                           {
                                                                               GlossaryRes.OpenButton,
                                                                               GlossaryRes.ExecuteButton,
                                                                               GlossaryRes.CancelButton
                                                                           }, 0, 2, MessageBoxIcon.Question);
                    switch (userChoise)
                    {
                        case 2:
                            throw new OperationCanceledException();
                        // Execute runs the file through a modal wizard on the current connection
                        // and database, then cancels opening so the large file never enters the
                        // editor.
                        case 1:
                            ExecuteScriptWizard executeWizard =
                                (ExecuteScriptWizard)ServiceManager.GetContainer(Provider).Resolve<IWizardFactory>().CreateWizard("ExecuteScriptWizard");
                            executeWizard.SetProviderGuid(Provider);
                            if (this.ConnectionSupport != null)
                            {
                                executeWizard.ConnectionSupport = this.ConnectionSupport;
                                executeWizard.ConnectionName = ConnectionSupport.DataConnection.Name;
                                executeWizard.DatabaseName = sqlExecutor != null && !string.IsNullOrEmpty(sqlExecutor.Database) ? sqlExecutor.Database : ConnectionSupport.Database;
                            }
                            executeWizard.FileName = moniker;
                            executeWizard.IsModal = true;
                            executeWizard.Execute();
                            throw new OperationCanceledException();
                    }
                }
                // Reserves twice the file size in megabytes; e.g. a 120 MB file reserves 240 MB
                // before loading.
                long memoryNeeded = fileSizeInMB * 2;

                if (String.Compare(Path.GetExtension(moniker), ".qry", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (var memoryFail = new MemoryFailPoint((int)memoryNeeded))
                    {
                        LoadQryFile(moniker);
                    }
                }
                else
                {
                    ServiceManager.Wait.Start();
                    try
                    {
                        // Files loaded as text always request the Code view first.
                        this.initialView = "Code"; // Requested initial view
                        if (this.encoding == null)
                            this.encoding = FileUtils.GetFileEncoding(moniker);
                        using (var memoryFail = new MemoryFailPoint((int)memoryNeeded))
                        {
                            // Also requires four times the file size in free memory; for 120 MB
                            // that is 120 << 20 * 4 = 503,316,480 bytes.
                            if (!WinUtils.CheckMemoryAvailable(((ulong)fileSizeInMB << 20) * 4))
                                throw new MessageException(string.Format(CultureInfo.InvariantCulture, ErrorsRes.FileSizeTooLarge, moniker));
                            this.codeEditor.LoadFromFile(moniker);
                            // One warning is added for the first line longer than 1000 characters,
                            // and the scan stops there.
                            for (int i = 0; i < this.codeEditor.LinesCount; i++)
                                if (this.codeEditor.GetLine(i).Length > 1000)
                                {
                                    Error error = new Error(this, ErrorCategory.Warning, StringsRes.DocumentLoadLongStrings, this.Moniker, new TextSpan());
                                    error.EditorFactoryId = EditorFactoryId;
                                    if (ServiceManager.ErrorList != null)
                                        ServiceManager.ErrorList.Add(error);
                                    break;
                                }
                            // The Code view's control is created after loading so it shows the
                            // loaded text.
                            CreateViewControl(Views["Code"]);
                            if (loadDesignFile)
                            {
                                string designFileName = moniker + ".design";
                                if (File.Exists(designFileName))
                                {
                                    try
                                    {
                                        LoadDesignFile(designFileName);
                                    }
                                    catch (Exception ex)
                                    {
                                        // Cancellation from the design file still aborts the load;
                                        // other design file errors are reported and the text stays
                                        // loaded.
                                        if (ex is OperationCanceledException)
                                            throw;
                                        ServiceManager.HandleException(this, ex);
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        ServiceManager.Wait.Stop();
                    }
                }
            }
            catch (InsufficientMemoryException)
            {
                // MemoryFailPoint reports too little memory with this exception, which becomes the
                // same file-too-large message.
                throw new MessageException(string.Format(CultureInfo.InvariantCulture, ErrorsRes.FileSizeTooLarge, moniker));
            }
            catch (OutOfMemoryException e)
            {
                // Hosted in the Visual Studio shell, the message is reported and the open
                // cancelled; elsewhere it is thrown to the caller.
                Exception x = new MessageException(string.Format(CultureInfo.InvariantCulture, ErrorsRes.FileSizeTooLarge, moniker), e);
                if (ServiceManager.Shell.IdeType == IdeType.VisualStudioShell)
                {
                    ServiceManager.HandleException(this, x);
                    throw new OperationCanceledException();
                }
                else
                    throw x;
            }
            IsNew = false;
            // A file that does not exist, such as one given only a name, is treated as writable.
            this.ReadOnly = File.Exists(this.FileName) ? ((File.GetAttributes(this.FileName) & FileAttributes.ReadOnly) != 0) : false;

            this.SetModified(false);
            LoadingDocument = false;
            ServiceManager.Documents.NotifyDocumentChanged(this, true);
        }

        /// <summary>
        /// Callback for view deserialization that returns true when it consumed a view's data. Code
        /// reads parameters and Design loads the diagram, hiding the view when no diagram loaded or
        /// loading failed. Any other view only gets its control created, keeping its visibility,
        /// and returns false.
        /// </summary>
        private bool LoadViewData(IDocumentView documentView, XmlReader viewDataReader)
        {
            if (documentView.Name == "Code")
            {
                LoadParameters(viewDataReader);
                return true;
            }
            if (documentView.Name == "Design")
            {
                bool showDesignView = false;
                try
                {
                    LoadDataDiagram("DataDiagram", viewDataReader, ref showDesignView);
                }
                catch (Exception)
                {
                    documentView.Visible = false;
                    throw;
                }
                if (!showDesignView)
                    documentView.Visible = false;
                return true;
            }
            // Creating a control can change visibility, so the saved value is put back.
            if (documentView.Control == null)
            {
                bool visible = documentView.Visible;
                this.CreateViewControl(documentView);
                documentView.Visible = visible;
            }
            return false;
        }

        /// <summary>
        /// Opens a design file with whitespace ignored and no external XML resolution, and turns
        /// its format errors into a user message.
        /// </summary>
        private void LoadDesignFile(string designFileName)
        {
            XmlTextReader reader = null;
            try
            {
                // XmlResolver is null so the file cannot pull in external resources.
                reader = new XmlTextReader(new StreamReader(designFileName));
                reader.WhitespaceHandling = WhitespaceHandling.None;
                reader.XmlResolver = null;
                LoadDesignFile(reader);
            }
            catch (DesignFileLoadException ex)
            {
                throw new MessageException(string.Format(SR.UnableToReadSqlFile, ex.Message));
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

        /// <summary>
        /// Marks design and ".qry" format problems so the outer loaders can turn them into a
        /// readable message.
        /// </summary>
        private class DesignFileLoadException : Exception
        {
            public DesignFileLoadException(string message)
                : base(message)
            {
            }
        }

        /// <summary>
        /// Reads the design file in document order. The root must be Document; Properties supplies
        /// the provider, Connection needs that provider already read, Views is deserialized, and
        /// other elements go to LoadSpecificInfo. An error from the views is thrown only after the
        /// whole file is read.
        /// </summary>
        private void LoadDesignFile(XmlTextReader reader)
        {
            IDatabaseProvider provider = null;
            XmlReader propertiesReader = null;
            Exception binException = null;

            try
            {
                reader.MoveToContent();
                // The message gets the line number, expected tag and found tag.
                if (reader.Name != documentTag)
                    throw new DesignFileLoadException(string.Format(CultureInfo.CurrentCulture, SR.InvalidSqlFile, reader == null ? -1 : reader.LineNumber, documentTag, reader.Name));
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.Name)
                        {
                            // Only DatabaseProvider is taken from Properties; version elements are
                            // skipped.
                            case propertiesTag:
                                if (reader.IsEmptyElement)
                                    break;
                                if ((propertiesReader = reader.ReadSubtree()) == null)
                                    break;
                                while (propertiesReader.Read())
                                {
                                    if (propertiesReader.NodeType == XmlNodeType.Element && propertiesReader.Name == databaseProviderTag)
                                        try
                                        {
                                            // An unknown provider name makes the lookup throw,
                                            // which is reported as an unknown-provider message.
                                            provider = ServiceManager.GetService<IDatabaseProviderService>()[propertiesReader.ReadString()];
                                        }
                                        catch (MessageException)
                                        {
                                            throw new DesignFileLoadException(string.Format(CultureInfo.CurrentCulture, DbErrorsRes.DocumentUnknownProvider, ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.Name)));
                                        }
                                }
                                propertiesReader.Close();
                                propertiesReader = null;
                                break;
                            // Order matters: a Connection element before any DatabaseProvider is a
                            // format error.
                            case connectionTag:
                                if (provider == null)
                                    throw new DesignFileLoadException(string.Format(CultureInfo.CurrentCulture, SR.InvalidSqlFile, reader == null ? -1 : reader.LineNumber, databaseProviderTag, connectionTag));
                                LoadConnection(reader, provider);
                                break;
                            case "Views":
                                binException = DeserializeDocumentViewsFromXml(reader, LoadViewData);
                                break;
                            // Elements this class does not know are passed to LoadSpecificInfo for
                            // derived documents.
                            default:
                                LoadSpecificInfo(reader);
                                break;
                        }
                    }
                }
                // Deferring the views exception lets the connection and other elements finish
                // loading before it is raised.
                if (binException != null)
                    throw binException;
            }
            catch (Exception e)
            {
                // Invalid operations, I/O and XML errors are wrapped with position details; any
                // other exception is passed on unchanged.
                if (e is InvalidOperationException || e is IOException)
                    throw new DesignFileLoadException(string.Format(CultureInfo.CurrentCulture, SR.InvalidSqlFileWithMessage, reader == null ? -1 : reader.LineNumber, e.Message));
                else if (e is XmlException)
                    throw new DesignFileLoadException(string.Format(CultureInfo.CurrentCulture, SR.InvalidSqlFileFormat, e.Message));
                throw;
            }
            finally
            {
                if (propertiesReader != null)
                    propertiesReader.Close();
                if (reader != null)
                    reader.Close();
            }
        }

        /// <summary>
        /// Hook for derived documents to read their own elements; the base ignores them.
        /// </summary>
        protected virtual void LoadSpecificInfo(XmlReader reader)
        { }

        /// <summary>
        /// Creates or reuses a connection from a Connection element with a Name attribute, reading
        /// its children Category, ConnectionString and Database in order. An element without Name,
        /// or an empty one, sets nothing.
        /// </summary>
        private void LoadConnection(XmlTextReader reader, IDatabaseProvider provider)
        {
            // The Name attribute becomes the connection's name; the category starts empty until a
            // Category child is read.
            if (reader.HasAttributes && reader.MoveToAttribute("Name"))
            {
                string name = reader.Value;
                Guid categoryId = Guid.Empty;
                reader.MoveToElement();
                if (!reader.IsEmptyElement)
                {
                    XmlReader connectionReader;
                    if ((connectionReader = reader.ReadSubtree()) != null)
                    {
                        while (connectionReader.Read())
                        {
                            // The category must come before ConnectionString for it to apply to
                            // the created connection.
                            if (connectionReader.NodeType == XmlNodeType.Element && connectionReader.Name == categoryTag)
                                categoryId = new Guid(connectionReader.ReadString());
                            if (connectionReader.NodeType == XmlNodeType.Element && connectionReader.Name == connectionStringTag)
                            {
                                string connectionString = connectionReader.ReadString();
                                try
                                {
                                    // A category that no longer exists for this provider falls
                                    // back to none instead of failing.
                                    if (!SytaTorUtils.IsCategoryExists(provider.Guid, categoryId))
                                        categoryId = Guid.Empty;
                                    ConnectionSupport = SytaTorUtils.CreateConnection(provider.Guid, categoryId, Name, connectionString, name, ConnectionCreationOptions.UseExistingConnection | ConnectionCreationOptions.Default).ConnectionSupport;
                                }
                                catch (MessageException ex)
                                {
                                    throw new DesignFileLoadException(string.Format(CultureInfo.CurrentCulture, SR.InvalidSqlFileWithMessage, reader == null ? -1 : reader.LineNumber, ex.Message));
                                }
                                catch (OperationCanceledException)
                                {
                                    // If the user cancels creating the saved connection, the
                                    // provider's default connection is used when there is one.
                                    IDataConnection connection = ServiceManager.GetService<IDataConnectionService>().GetDefaultConnection(Provider);
                                    if (connection != null)
                                        ConnectionSupport = connection.ConnectionSupport;
                                }
                                catch (Exception ex)
                                {
                                    // Invalid connection strings are reported with the line number
                                    // and the string; other errors propagate.
                                    if (ex is NotSupportedException || ex is ArgumentException)
                                        throw new DesignFileLoadException(string.Format(CultureInfo.CurrentCulture, SR.InvalidSqlFile, reader == null ? -1 : reader.LineNumber, connectionStringTag, connectionString));
                                    throw;
                                }
                            }
                            // The saved database is applied to the executor, so it becomes current
                            // when the document opens.
                            if (connectionReader.NodeType == XmlNodeType.Element && connectionReader.Name == databaseTag)
                                SqlExecutor.Database = connectionReader.ReadString();
                        }
                        connectionReader.Close();
                        connectionReader = null;
                    }
                }
            }
        }

        /// <summary>
        /// Restores saved parameter settings onto the executor's parameters. Only names already in
        /// the executor's list receive values; the Direction attribute is required before DbType
        /// and value are read. The reader is closed at the end, so callers must pass a subtree they
        /// do not reuse.
        /// </summary>
        private void LoadParameters(XmlReader reader)
        {
            // The executor first receives the current statement, so its Parameters list is the one
            // the saved entries are matched against.
            SqlExecutor.Sql = Sql;
            try
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == parameterTag)
                    {
                        if (reader.MoveToAttribute("Name"))
                        {
                            // A saved parameter whose name is not in the list is skipped.
                            int index = SqlExecutor.Parameters.IndexOf(reader.Value);
                            if (index > -1)
                            {
                                IDbDataParameter parameter = (IDbDataParameter)((IList)SqlExecutor.Parameters)[index];
                                if (parameter != null)
                                {
                                    if (reader.MoveToAttribute(directionAttribute))
                                    {
                                        parameter.Direction = (ParameterDirection)Enum.Parse(typeof(ParameterDirection), reader.Value);
                                        if (reader.MoveToAttribute(dbTypeAttribute))
                                        {
                                            // The saved type is parsed into the provider's own
                                            // type enum found by GetDbTypeProperty.
                                            PropertyDescriptor descriptor = GetDbTypeProperty(parameter);
                                            descriptor.SetValue(parameter, Enum.Parse(descriptor.PropertyType, reader.Value));
                                        }
                                        reader.MoveToElement();
                                        // An empty element leaves the parameter's value unchanged.
                                        if (!reader.IsEmptyElement)
                                            parameter.Value = reader.ReadString();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                reader.Close();
            }
        }

        /// <summary>
        /// Writes the design file as indented UTF-8 XML and closes the writer even on failure.
        /// </summary>
        private void SaveDesignFile(string designFileName, bool saveCopy)
        {
            XmlTextWriter writer = null;
            try
            {
                writer = new XmlTextWriter(designFileName, Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                SaveDesignFile(writer, saveCopy);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
        }

        /// <summary>
        /// Writes the design XML: the Document root, Properties with type, provider, assembly
        /// version and schema version, an optional Connection block, the serialized views with
        /// parameters as Code view data, and then derived-class content.
        /// </summary>
        private void SaveDesignFile(XmlWriter writer, bool saveCopy)
        {
            writer.WriteStartDocument();
            writer.WriteComment(" Devart (www.sqltools.example), SQL document design file ");
            writer.WriteComment(" Modifying this generated file will probably render it invalid ");

            writer.WriteStartElement(documentTag);

            writer.WriteStartElement(propertiesTag);
            writer.WriteStartElement(documentTypeTag);
            writer.WriteValue("SQL Document Design");
            writer.WriteEndElement();
            writer.WriteStartElement(databaseProviderTag);
            writer.WriteValue(Provider.ToString());
            writer.WriteEndElement();
            writer.WriteStartElement(providerVersionTag);
            writer.WriteValue(this.GetType().Assembly.GetName().Version.ToString());
            writer.WriteEndElement();
            writer.WriteStartElement(schemaVersionTag);
            writer.WriteValue(formatVersion);
            writer.WriteEndElement();
            writer.WriteEndElement();

            // Without a connection no Connection element is written, so loading leaves the
            // connection to OnActivate.
            if (ConnectionSupport != null)
            {
                writer.WriteStartElement(connectionTag);
                writer.WriteAttributeString("Name", ConnectionSupport.DataConnection.Name);
                writer.WriteStartElement(categoryTag);
                writer.WriteValue(ConnectionSupport.DataConnection.CategoryId.ToString());
                writer.WriteEndElement();
                writer.WriteStartElement(connectionStringTag);
                writer.WriteValue(ConnectionSupport.DataConnection.DisplayConnectionString);
                writer.WriteEndElement();
                writer.WriteStartElement(databaseTag);
                // A null database is written as an empty string, so the element is always present.
                writer.WriteValue(this.SqlExecutor.Database ?? string.Empty);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            // For the Code view, parameters are written under Parameters with name, direction,
            // provider type and value as text; returning true tells the serializer the view's data
            // was written.
            SerializeDocumentViewsToXml(writer, saveCopy, delegate(IDocumentView documentView, XmlWriter viewDataWriter)
            {
                if (documentView.Name == "Code")
                {
                    if (SqlExecutor.Parameters != null && SqlExecutor.Parameters.Count > 0)
                    {
                        viewDataWriter.WriteStartElement(parametersTag);
                        foreach (IDbDataParameter p in SqlExecutor.Parameters)
                        {
                            viewDataWriter.WriteStartElement(parameterTag);
                            viewDataWriter.WriteAttributeString("Name", p.ParameterName);
                            viewDataWriter.WriteAttributeString(directionAttribute, p.Direction.ToString());
                            // The type attribute is written only when a provider type property
                            // exists and has a value; LoadParameters reads it back only when
                            // Direction was written.
                            PropertyDescriptor pd = GetDbTypeProperty(p);
                            if (pd != null)
                            {
                                object val = pd.GetValue(p);
                                if (val != null)
                                    viewDataWriter.WriteAttributeString(dbTypeAttribute, val.ToString());
                            }
                            if (p.Value != null)
                                viewDataWriter.WriteValue(p.Value.ToString());
                            viewDataWriter.WriteEndElement();
                        }
                        viewDataWriter.WriteEndElement();
                    }
                    return true;
                }
                return false;
            });

            SaveSpecificInfo(writer);
        }


        /// <summary>
        /// Saving a design file is needed when there are parameters, the layout changed, or any
        /// view other than Code has data to serialize.
        /// </summary>
        protected virtual bool NeedSaveDesignFile()
        {
            bool result = (SqlExecutor.Parameters != null && SqlExecutor.Parameters.Count > 0) || this.layoutChanged;
            // Views are checked only if parameters and layout do not already decide it; the first
            // view with data ends the search.
            if (!result)
                foreach (IDocumentView v in Views)
                    if (v.Name != "Code")
                        if (v.Control != null)
                            if (v.Control.HasDataToSerialize)
                                return true;
            return result;
        }
        /// <summary>
        /// Hook for derived documents to append their own elements after the views.
        /// </summary>
        protected virtual void SaveSpecificInfo(XmlWriter writer)
        { }

        /// <summary>
        /// Render statistics into html output view
        /// </summary>
        protected virtual void OnProfilerCompleted(AsyncOperationEventArgs e)
        {
            // Shows profiling results in the Profiler view, creating its control first if needed.
            CreateViewControl(Views["Profiler"]);
            // Without a registered profiler control, the run object in the event parameter is
            // added to the Profiler view's control; otherwise the profiler control shows the
            // result, as the execution plan tab for plan-only runs.
            if (profilerControl == null) // the query profiler part's control (MySQL): the run its IQueryProfiler gave
                ((IQueryProfilerControl)Views["Profiler"].Control).AddItem((IQueryProfilerElement)e.Parameter);
            else
            profilerControl.UpdateInfo(this.Profiler.ProfilerResult, ((ProfilingEventArgs)e).PlanOnly ? "ExecutionPlan" : null);
            OpenView(Views["Profiler"]);
            // The Profiler view is activated unless the user is in the Code view.
            if (this.Window.ActiveView.Name != "Code")
                this.Window.ActiveView = Views["Profiler"];
        }

        #region Save/Load qry file

        /// <summary>
        /// Writes the single-file ".qry" format: provider and versions, connection, the statement,
        /// parameters, the non-empty diagram, and which of Design and Code is active. Unlike the
        /// design file, the statement text lives inside the XML.
        /// </summary>
        [Obsolete]
        private void SaveQryFile(string fileName)
        {
            XmlTextWriter writer = null;
            try
            {
                writer = new XmlTextWriter(fileName, Encoding.UTF8) { Formatting = Formatting.Indented };
                writer.WriteStartDocument();
                writer.WriteComment(" Devart (www.sqltools.example), query builder file ");
                writer.WriteComment(" Modifying this generated file will probably render it invalid ");
                // The root here is SqlDocument, which LoadQryFile checks for.
                writer.WriteStartElement("SqlDocument");
                writer.WriteStartElement(propertiesTag);
                writer.WriteStartElement(databaseProviderTag);
                writer.WriteValue(Provider.ToString());
                writer.WriteEndElement();

                writer.WriteStartElement(providerVersionTag);
                writer.WriteValue(GetType().Assembly.GetName().Version.ToString());
                writer.WriteEndElement();
                writer.WriteStartElement(schemaVersionTag);
                writer.WriteValue(formatVersion);
                writer.WriteEndElement();
                writer.WriteEndElement();

                if (ConnectionSupport != null)
                {
                    writer.WriteStartElement(connectionTag);
                    writer.WriteAttributeString("Name", ConnectionSupport.DataConnection.Name);
                    writer.WriteStartElement(connectionStringTag);
                    writer.WriteValue(ConnectionSupport.DataConnection.DisplayConnectionString);
                    writer.WriteEndElement();
                    writer.WriteStartElement(databaseTag);
                    writer.WriteValue(this.SqlExecutor.Database ?? string.Empty);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }

                // The full statement, including any regenerated designer text, is stored here.
                writer.WriteStartElement(sqlTag);
                writer.WriteValue(this.Sql);
                writer.WriteEndElement();

                if (this.SqlExecutor.Parameters != null && this.SqlExecutor.Parameters.Count > 0)
                {
                    writer.WriteStartElement(parametersTag);
                    foreach (IDbDataParameter p in this.SqlExecutor.Parameters)
                    {
                        writer.WriteStartElement(parameterTag);
                        writer.WriteAttributeString("Name", p.ParameterName);
                        writer.WriteAttributeString(directionAttribute, p.Direction.ToString());
                        writer.WriteAttributeString(dbTypeAttribute, GetDbTypeProperty(p).GetValue(p).ToString());
                        if (p.Value != null)
                            writer.WriteValue(p.Value.ToString());
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }

                #region Query builder data
                // An empty diagram writes no DataDiagram element, so loading leaves the Design
                // view hidden.
                if (this.queryBuilder != null && !this.queryBuilder.IsEmpty)
                {
                    writer.WriteStartElement("DataDiagram");
                    ((IDocumentViewControl)this.queryBuilder).SaveToXml(writer, false);
                    writer.WriteEndElement();
                }

                #endregion

                // Only the Design and Code views are recorded, each with Active when it is the
                // window's active view.
                if (Views.Count > 0)
                {
                    writer.WriteStartElement("Views");
                    foreach (IDocumentView v in Views)
                        if (v.Name == "Design" || v.Name == "Code")
                        {
                            writer.WriteStartElement("View");
                            writer.WriteAttributeString("Name", v.Name);

                            if (this.Window != null)
                                if (this.Window.ActiveView == v)
                                    writer.WriteAttributeString("Active", Convert.ToString(true, CultureInfo.InvariantCulture));

                            writer.WriteEndElement();
                        }
                    writer.WriteEndElement();
                }
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
        }

        /// <summary>
        /// Opens a ".qry" file with whitespace ignored and no external XML resolution, and turns
        /// format errors into a user message.
        /// </summary>
        [Obsolete]
        private void LoadQryFile(string fileName)
        {
            XmlTextReader reader = null;
            try
            {
                reader = new XmlTextReader(new StreamReader(fileName));
                reader.WhitespaceHandling = WhitespaceHandling.None;
                reader.XmlResolver = null;
                LoadQryFile(reader);
            }
            catch (DesignFileLoadException ex)
            {
                throw new MessageException(string.Format(SR.UnableToReadSqlFile, ex.Message));
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

        /// <summary>
        /// Reads the ".qry" format in document order, setting the provider, connection, statement,
        /// parameters, active view and diagram. Afterwards the Design view is hidden unless a
        /// diagram loaded.
        /// </summary>
        [Obsolete]
        private void LoadQryFile(XmlTextReader reader)
        {
            IDatabaseProvider provider = null;
            bool showDesignView = false;
            XmlReader propertiesReader = null;
            try
            {
                reader.MoveToContent();
                // The root element must be SqlDocument, not Document.
                if (reader.Name != "SqlDocument")
                    throw new DesignFileLoadException(string.Format(CultureInfo.CurrentCulture, SR.InvalidSqlFile, reader == null ? -1 : reader.LineNumber, "SqlDocument", reader.Name));
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.Name)
                        {
                            case propertiesTag:
                                if (reader.IsEmptyElement)
                                    break;
                                if ((propertiesReader = reader.ReadSubtree()) == null)
                                    break;
                                while (propertiesReader.Read())
                                {
                                    if (propertiesReader.NodeType == XmlNodeType.Element && propertiesReader.Name == databaseProviderTag)
                                        try
                                        {
                                            provider = ServiceManager.GetService<IDatabaseProviderService>()[propertiesReader.ReadString()];
                                        }
                                        catch (MessageException)
                                        {
                                            // Unlike the design file loader, an unknown provider
                                            // here is raised directly as a message that includes
                                            // the file name.
                                            throw new MessageException(string.Format(CultureInfo.CurrentCulture, DbErrorsRes.DocumentUnknownProvider, this.FileName, ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.Name)));
                                        }
                                }
                                propertiesReader.Close();
                                propertiesReader = null;
                                break;
                            case connectionTag:
                                if (provider == null)
                                    throw new DesignFileLoadException(string.Format(CultureInfo.CurrentCulture, SR.InvalidSqlFile, reader == null ? -1 : reader.LineNumber, databaseProviderTag, connectionTag));
                                LoadConnection(reader, provider);
                                break;
                            case sqlTag:
                                // The statement needs a connection, so Connection must come before
                                // Sql.
                                if (ConnectionSupport == null)
                                    throw new DesignFileLoadException(string.Format(CultureInfo.CurrentCulture, SR.InvalidSqlFile, reader == null ? -1 : reader.LineNumber, connectionTag, sqlTag));
                                if (!reader.IsEmptyElement)
                                {
                                    string sql = reader.ReadString();
                                    // CanOpenText can decline the text, which cancels the whole
                                    // load.
                                    if (!CanOpenText(sql))
                                        throw new OperationCanceledException();
                                    Sql = sql;
                                }
                                else
                                    Sql = string.Empty;
                                break;
                            case parametersTag:
                                if (reader.IsEmptyElement)
                                    break;
                                if ((propertiesReader = reader.ReadSubtree()) == null)
                                    break;
                                try
                                {
                                    LoadParameters(propertiesReader);
                                }
                                finally
                                {
                                    // LoadParameters closes the subtree itself, so the field is
                                    // cleared to keep the finally block from closing it again.
                                    propertiesReader = null;
                                }
                                break;
                            case "Views":
                                if (reader.IsEmptyElement)
                                    break;
                                if ((propertiesReader = reader.ReadSubtree()) == null)
                                    break;
                                while (propertiesReader.Read())
                                {
                                    if (propertiesReader.NodeType == XmlNodeType.Element && propertiesReader.Name == "View" && propertiesReader.MoveToAttribute("Name"))
                                    {
                                        if (propertiesReader.Value == "Code" || propertiesReader.Value == "Design")
                                        {
                                            IDocumentView v = Views[propertiesReader.Value];
                                            if (v != null && propertiesReader.MoveToAttribute("Active"))
                                            {
                                                bool b = false;
                                                // The view marked Active becomes the requested
                                                // initial view.
                                                if (bool.TryParse(propertiesReader.Value, out b) && b)
                                                    initialView = v.Name;
                                            }
                                        }
                                    }
                                }
                                propertiesReader.Close();
                                propertiesReader = null;
                                break;
                            // Every other element goes to LoadDataDiagram, which acts only on
                            // DataDiagram.
                            default:
                                LoadDataDiagram(reader.Name, reader, ref showDesignView);
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (e is InvalidOperationException || e is IOException)
                    throw new DesignFileLoadException(string.Format(CultureInfo.CurrentCulture, SR.InvalidSqlFileWithMessage, reader == null ? -1 : reader.LineNumber, e.Message));
                else if (e is XmlException)
                    throw new DesignFileLoadException(string.Format(CultureInfo.CurrentCulture, SR.InvalidSqlFileFormat, e.Message));
                throw;
            }
            finally
            {
                if (propertiesReader != null)
                    propertiesReader.Close();
                if (reader != null)
                    reader.Close();
            }
            // A file without a loadable diagram hides the Design view.
            if (!showDesignView)
                if (Views["Design"] != null)
                    Views["Design"].Visible = false;
        }

        /// <summary>
        /// Loads a DataDiagram element into the designer after parsing the current text. If parsing
        /// fails or there is no connection, the diagram is skipped and the document opens in the
        /// Code view instead.
        /// </summary>
        private void LoadDataDiagram(string tagName, XmlReader reader, ref bool showDesignView)
        {
            if (tagName != "DataDiagram")
                return;
            // The text must already be loaded, because the diagram is applied on top of the parsed
            // statement.
            QueryBuilderState state = this.UpdateQueryBuilder();
            if (state == QueryBuilderState.Valid)
            {
                // An attribute-less DataDiagram start element is stepped over so the designer
                // begins at its content.
                if (reader.Name == "DataDiagram" && !reader.HasAttributes)
                    reader.Read();
                ((IDocumentViewControl)this.queryBuilder).LoadFromXml(reader);
                showDesignView = true;
            }
            else
            {
                this.initialView = "Code";
            }
        }

        #endregion

        /// <summary>
        /// During loading, before the first text view opening, or without a window, the base sets
        /// the text. Otherwise the whole range from the start to the end offset is replaced, so the
        /// change is an ordinary editor edit.
        /// </summary>
        protected override void UpdateTextEditor(string text)
        {
            if (this.LoadingDocument || this.firstTextViewOpen || this.Window == null)
                base.UpdateTextEditor(text);
            else
                this.codeEditor.ReplaceText(Point.Empty, this.codeEditor.OffsetToLineColumn(this.codeEditor.TextLength), text);
        }

        /// <summary>
        /// Marking clean also clears the parameter edits that Modified includes.
        /// </summary>
        public override void SetModified(bool modified)
        {
            base.SetModified(modified);
            if (!modified)
                this.parametersModified = false;
        }

        /// <summary>
        /// Derived documents can add conditions; here it is just the profiling mode flag.
        /// </summary>
        protected virtual bool CanStartProfiling()
        {
            return IsInProfilingMode;
        }

        #endregion

        #region Query Builder event handlers

        /// <summary>
        /// Diagram changes made while the designer is active schedule regeneration and a text
        /// refresh; the text is rewritten at once only if the Code view is visible.
        /// </summary>
        private void queryBuilder_ContentChanged(object sender, EventArgs e)
        {
            if (ActiveDesign)
            {
                this.reGenerate = true;
                this.renewText = true;
                if (this.Views["Code"] != null && this.Views["Code"].Visible)
                    UpdateTextViewAfterDesign();
            }
        }

        /// <summary>
        /// Leaving the diagram's clean state marks the document modified, except while loading;
        /// returning to clean does not clear it.
        /// </summary>
        private void queryBuilder_CleanStateChanged(object sender, EventArgs e)
        {
            UndoManager undoManager = (UndoManager)sender;
            if (!this.LoadingDocument && !undoManager.IsCleanState)
                SetModified(true);

        }

        #endregion

        /// <summary>
        /// In profiling mode the profiler is cancelled as well as the base executor.
        /// </summary>
        protected override void CancelExecution()
        {
            if (CanStartProfiling())
                this.Profiler.Cancel();
            base.CancelExecution();
        }

        /// <summary>
        /// Raises ProfilingChanged, which the IQueryProfilable members expose as
        /// ProfilingModeChanged.
        /// </summary>
        protected void OnProfilingChanged()
        {
            if (ProfilingChanged != null)
                ProfilingChanged(this, EventArgs.Empty);
        }

        #region Events handlers

        /// <summary>
        /// Asks the user whether a script with several results should use paginal mode; the answer
        /// sets the flag in the event arguments.
        /// </summary>
        private void MultiTablesModeAsk(object sender, MultiTablesModeEventArgs e)
        {
            if (ServiceManager.Messages.AskQuestion(this.Window as IWin32Window, ProviderSR.MultiResultScript))
                e.UsePaginalMode = true;
            else
                e.UsePaginalMode = false;
        }

        /// <summary>
        /// A cancelled run ends as unsuccessful.
        /// </summary>
        private void ExecuteCanceled(object sender, AsyncOperationEventArgs e)
        {
            OnExecutionFinished(false);
        }

        /// <summary>
        /// Shared by the executor and the profiler. Profiler completion shows profiling results;
        /// executor completion succeeds only without errors; any other sender counts as success.
        /// Nothing runs after disposal.
        /// </summary>
        private void ExecuteCompleted(object sender, AsyncOperationEventArgs e)
        {
            if (this.Disposed)
                return;
            if (sender == this.profiler)
                this.OnProfilerCompleted(e);
            else if (sender == this.SqlExecutor)
                OnExecutionFinished(!this.hasErrors);
            else
                OnExecutionFinished(true);
        }

        private void ExecuteFailed(object sender, AsyncExceptionEventArgs e)
        {
            OnExecutionFinished(false);
        }

        /// <summary>
        /// Closes a run: flushes the history, fills in the duration if ExecuteDone did not,
        /// combines success with earlier warnings, stops the timer and refreshes the status bar.
        /// </summary>
        private void OnExecutionFinished(bool successfull)
        {
            if (this.Disposed)
                return;

            FlushHistory(successfull);
            // A precise time from ExecuteDone wins; otherwise elapsed wall-clock time is used, or
            // null when no start was recorded.
            if (this.lastExecutionTime == null)
                this.lastExecutionTime = this.lastExecutionStarted == null ? (TimeSpan?)null : DateTime.Now - this.lastExecutionStarted;
            // Null counts as true, so a warning that already set false keeps the run unsuccessful
            // even when this reports success.
            this.lastExecutionSuccessfull = (this.lastExecutionSuccessfull ?? true) && successfull;

            this.ExecutionTimer.Stop();
            this.UpdateLocalStatusBar();
        }

        /// <summary>
        /// Profiler failures are reported unless the user asked to cancel.
        /// </summary>
        private void profiler_Failed(object sender, AsyncExceptionEventArgs e)
        {
            if (!e.AsyncOperation.CancelRequested)
                ServiceManager.HandleException(sender, e.Exception);
        }

        /// <summary>
        /// Ends a profiled run: the data view stops waiting, the error list is searched under its
        /// lock for entries with this document's moniker, and if any exist the error list is shown
        /// and the run ends unsuccessfully.
        /// </summary>
        private void profiler_Done(object sender, AsyncOperationEventArgs e)
        {
            if (Views["Data"] != null && Views["Data"].Control != null)
                ((IDataView)Views["Data"].Control).WaitingForExternalData = false;

            // Define if there are any errors
            var errorList = ServiceManager.TryGetService<IErrorListService>();
            // errorList is null when the service is not available; then no errors are assumed.
            bool existsErrors = false;
            if (errorList != null)
            {
                lock (errorList.SyncRoot)
                {
                    for (int i = 0; i < errorList.Count; i++)
                    {
                        if (errorList[i].Moniker == this.Moniker)
                        {
                            existsErrors = true;

                            break;
                        }
                    }
                }
            }

            // The error list window is brought forward so the user sees why the run failed.
            if (existsErrors)
            {
                errorList.Window.Activate();
            }
            if (Views["Data"] != null && Views["Data"].Control != null)
                ((IDataView)Views["Data"].Control).WaitingForExternalData = false;

            OnExecutionFinished(!existsErrors);
        }

        /// <summary>
        /// Converts the executor's reported seconds to a TimeSpan, but only for runs that
        /// completed; e.g. 1.25 s becomes 12,500,000 ticks.
        /// </summary>
        protected override void ExecuteDone(object sender, AsyncOperationEventArgs e)
        {
            base.ExecuteDone(sender, e);
            // The event parameter is the executor's done-event parameter holding the execution
            // time in seconds.
            double executionTime = ((SqlExecutor.DoneEventParameter)e.Parameter).ExecutionTime;
            if (e.AsyncOperation.HasCompleted)
                this.lastExecutionTime = new TimeSpan((long)(executionTime * TimeSpan.TicksPerSecond));
            this.UpdateLocalStatusBar();
        }

        /// <summary>
        /// A database switch inside a script makes the cached list unreliable, so the next selector
        /// update refetches it.
        /// </summary>
        private void sqlExecutor_DatabaseChanged(object sender, EventArgs e)
        {
            this.forceUpdateDatabaseList = true;
        }

        private void sqlExecutor_DatabaseListChanged(object sender, EventArgs e)
        {
            this.forceUpdateDatabaseList = true;
        }

        /// <summary>
        /// Execute Current is disabled while the designer is active; otherwise the base decides.
        /// </summary>
        protected override void ExecuteCurrentUpdate(ICommand command, ref CommandStatus status, object instance)
        {
            if (ActiveDesign)
            {
                status = CommandStatus.DefaultDisabled;
            }
            else
                base.ExecuteCurrentUpdate(command, ref status, instance);
        }

        /// <summary>
        /// If the executor's current database is dropped, the document falls back to no database.
        /// </summary>
        private void DbObjectManager_ObjectRemoved(object sender, DbObjectEventArgs e)
        {
            IDbObject objectRemoved = e.DbObject;
            // The name must match exactly, case included.
            if (objectRemoved != null && objectRemoved is IDatabase && string.CompareOrdinal(objectRemoved.Name, this.SqlExecutor.Database) == 0)
                this.ChangeCurrentDatabase(string.Empty);
        }

        /// <summary>
        /// Saving a ".qry" document with pivot data asks first, because that format does not store
        /// pivot data. Yes turns the save into a prompted save as ".sql", No saves as ".qry", and
        /// Cancel stops the save.
        /// </summary>
        private void Documents_DocumentSaving(IDocument document, ref SaveOptions saveOptions, ref string targetMoniker, ref bool cancelSaving)
        {
            if (document != this)
                return;
            // Only this document's ".qry" saves are intercepted.
            if (string.Compare(Path.GetExtension(this.FileName), ".qry", StringComparison.OrdinalIgnoreCase) == 0)
                if (this.pivotGrid != null && pivotGrid.HasDataToSerialize)
                {
                    int answer = ServiceManager.Messages.ShowCustomMessage(null, string.Format(CultureInfo.CurrentCulture, ProviderSR.QrySaveWarning, Moniker),
                            ServiceManager.Messages.DefaultCaption, new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton, GlossaryRes.CancelButton }, 0, 2, MessageBoxIcon.Question);
                    // Answers map by index: 0 Yes, 1 No, 2 Cancel.
                    if (answer == 0)
                    {
                        saveOptions = SaveOptions.PromptSave;
                        targetMoniker = Path.ChangeExtension(FileName, ".sql");
                    }
                    if (answer == 2)
                        cancelSaving = true;
                }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Binds each document command name to its invoke and update handlers; derived documents
        /// can add more.
        /// </summary>
        protected virtual void RegisterCommandHandlers()
        {
            this.RegisterCommandHandlers("StopExecution", documentTag,
                new CommandHandler(this.StopExecution_Click),
                new CommandHandler(this.StopExecution_Update));
            // Parameters is enabled by the base's Execute_Update, so it is available exactly when
            // executing is.
            this.RegisterCommandHandlers(parametersTag, documentTag,
                new CommandHandler(this.Parameters_Click),
                new CommandHandler(Execute_Update));
            this.RegisterCommandHandlers("ResultsAsText", documentTag,
                new CommandHandler(this.TextView_Click),
                new CommandHandler(this.TextView_Update));
            this.RegisterCommandHandlers("ResultsAsGrid", documentTag,
                new CommandHandler(this.GridView_Click),
                new CommandHandler(this.GridView_Update));
            this.RegisterCommandHandlers("Previous", documentTag,
                new CommandHandler(this.Prev_Click),
                new CommandHandler(this.Prev_Update));
            this.RegisterCommandHandlers("Next", documentTag,
                new CommandHandler(this.Next_Click),
                new CommandHandler(this.Next_Update));
            this.RegisterCommandHandlers("History", documentTag,
                new CommandHandler(this.History_Click),
                new CommandHandler(this.History_Update));
            this.RegisterCommandHandlers("DatabaseSelector", documentTag,
                new CommandHandler(this.DbSelector_Invoke),
                new CommandHandler(this.DbSelector_Update));
            this.RegisterCommandHandlers("Options", documentTag,
                new CommandHandler(this.Options_Invoke),
                new CommandHandler(this.Options_Update));
            this.RegisterCommandHandlers("CreateReport", documentTag,
                new CommandHandler(this.ReportCreating_Invoke),
                new CommandHandler(this.ReportCreating_Update));
            this.RegisterCommandHandlers("ProfileMode", documentTag,
                new CommandHandler(this.ProfileMode_Invoke),
                new CommandHandler(this.ProfileMode_Update));
            this.RegisterCommandHandlers("ExecPlan", documentTag,
                new CommandHandler(this.ExecPlan_Invoke),
                new CommandHandler(this.ExecPlan_Update));
            this.RegisterCommandHandlers("NewPivotGrid", "DataEditor",
                new CommandHandler(this.NewPivotGrid_Invoke),
                new CommandHandler(this.NewPivotGrid_Update));
        }

        /// <summary>
        /// Options is offered only in the Code and Profiler views.
        /// </summary>
        private void Options_Update(ICommand command, ref CommandStatus status, object instance)
        {
            string activeViewName = null;
            if (this.Window != null && this.Window.ActiveView != null)
                activeViewName = this.Window.ActiveView.Name;
            if (activeViewName == "Code" || activeViewName == "Profiler")
                command.Visible = command.Enabled = true;
            else
                status = CommandStatus.DefaultDisabled;
        }

        /// <summary>
        /// Opens the provider's profiler options page from the Profiler view and the text editor
        /// options otherwise.
        /// </summary>
        private void Options_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            string activeViewName = null;
            if (this.Window != null && this.Window.ActiveView != null)
                activeViewName = this.Window.ActiveView.Name;
            if (activeViewName == "Profiler")
                ServiceManager.Options.EditOptions(this.container.Resolve<IDatabaseProviderObjectFactory>().Name + "Profiler\\General");
            else
                ServiceManager.Options.EditOptions("TextEditor\\General");
        }

        #region StopExecution command

        private void StopExecution_Click(ICommand command, ref CommandStatus status, object instance)
        {
            this.CancelExecution();
        }

        /// <summary>
        /// Stop is enabled for a running, uncancelled execution when the document is not being
        /// debugged, or for a running, uncancelled profile in profiling mode.
        /// </summary>
        private void StopExecution_Update(ICommand command, ref CommandStatus status, object instance)
        {
            bool enabled = !this.SqlExecutor.IsDone && !this.SqlExecutor.CancelRequested && !ConnectedDocument.IsDocumentDebugging(this.Moniker);
            if (!enabled)
                enabled = this.CanStartProfiling() && !this.Profiler.IsDone && !this.Profiler.CancelRequested;
            command.Enabled = enabled;
        }

        #endregion



        #region History command

        private void History_Click(ICommand command, ref CommandStatus status, object instance)
        {
            EditHistory();
        }

        /// <summary>
        /// History is available only for new or virtual documents that can execute and have history
        /// entries.
        /// </summary>
        private void History_Update(ICommand command, ref CommandStatus status, object instance)
        {
            command.Enabled = CanExecute() && (IsNew || Virtual) && !history.IsEmpty;
        }
        #endregion

        #region Report command
        private void ReportCreating_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            IDataReportService reportService = ServiceManager.GetService<IDataReportService>();
            reportService.CreateReport(this);
        }

        /// <summary>
        /// Reports need a connection and either no designer or a SELECT design.
        /// </summary>
        private void ReportCreating_Update(ICommand command, ref CommandStatus status, object instance)
        {
            command.Enabled = (this.ConnectionSupport != null) && (this.queryBuilder == null || this.queryBuilder.StatementType == DesignStatementType.Select);
        }

        #endregion

        #region PivotGrid command

        /// <summary>
        /// Creates the pivot grid if needed, feeds it the active view's table, then opens and
        /// activates it.
        /// </summary>
        private void NewPivotGrid_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            if (Views["PivotGrid"].Control == null)
                CreateViewControl(Views["PivotGrid"]);
            ((IDataAwarable)this.pivotGrid).DataTable = ((IDataAwarable)this.Window.ActiveView.Control).DataTable;
            OpenView(Views["PivotGrid"]);
            this.Window.ActiveView = Views["PivotGrid"];
        }

        /// <summary>
        /// Enabled only when the active view's control exposes a data table.
        /// </summary>
        private void NewPivotGrid_Update(ICommand command, ref CommandStatus status, object instance)
        {
            command.Enabled = this.Window.ActiveView.Control is IDataAwarable;
        }

        #endregion

        #region Profiler commands

        /// <summary>
        /// Flips profiling mode and notifies listeners.
        /// </summary>
        private void ProfileMode_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            this.profilingModeEnabled = !this.profilingModeEnabled;
            this.OnProfilingChanged();
        }

        /// <summary>
        /// The toggle is disabled while a profile is running or the document is being debugged, and
        /// shows the current mode as checked.
        /// </summary>
        private void ProfileMode_Update(ICommand command, ref CommandStatus status, object instance)
        {
            command.Enabled = (!this.CanStartProfiling() || (this.profiler == null || this.Profiler.IsDone)) && !ConnectedDocument.IsDocumentDebugging(this.Moniker);
            command.Checked = this.profilingModeEnabled;
        }

        /// <summary>
        /// Builds an execution plan for the active editor's selection or statement through the
        /// profiler, without executing the statement.
        /// </summary>
        private void ExecPlan_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            // The selection is taken from the globally active text editor.
            this.PrepareSqlExecutor(ServiceManager.TextEditors.ActiveEditor as ICodeEditor);
            this.Profiler.SqlExecutor = this.SqlExecutor;
            this.Profiler.StartPlan(false);
            this.StartTrackExecutionStatus();
        }

        /// <summary>
        /// Plans need an executable statement, an idle or uncreated profiler and no debugging.
        /// </summary>
        private void ExecPlan_Update(ICommand command, ref CommandStatus status, object instance)
        {
            command.Enabled = this.CanExecute() && (this.profiler == null || this.profiler.IsDone) && !ConnectedDocument.IsDocumentDebugging(this.Moniker);
        }

        #endregion

        /// <summary>
        /// OnDatabaseSelect command.
        /// </summary>
        private void DbSelector_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            // Ignored when database changes are disallowed or nothing is selected.
            if (!this.AllowChangeDatabase)
                return;
            IListCommand cmd = (IListCommand)command;
            if (cmd.SelectedIndex < 0)
                return;
            // The first list item is the Refresh entry; choosing it reopens the connection and
            // forces the next list update to refetch.
            if (string.Compare(cmd.Items[cmd.SelectedIndex].Text, DbStringsRes.RefreshDatabasesItem, false,
                              CultureInfo.CurrentUICulture) == 0)
            {
                ConnectionSupport.Open();
                this.forceUpdateDatabaseList = true;
            }
            else
            {
                string selected = cmd.Items[cmd.SelectedIndex].Text;
                NewDatabaseSelected(selected);
            }
        }


        /// <summary>
        /// Switches the database while keeping the designer consistent. Edited text is parsed
        /// first, then the database changes; a non-empty diagram regenerates its text for the new
        /// database and is re-parsed. In finally the change flag and the designer's script state
        /// are set even if a step throws.
        /// </summary>
        private void NewDatabaseSelected(string newDb)
        {
            string old = this.SqlExecutor.Database;
            try
            {
                // Parsing edited text first makes the diagram match the text before it is
                // regenerated for the new database.
                if (this.queryBuilder != null && this.textModifiedByUser)
                    this.queryBuilder.ParseText(this.Sql);
                this.ChangeCurrentDatabase(newDb);
                if (queryBuilder != null && !queryBuilder.IsEmpty)
                {
                    this.reGenerate = true;
                    this.renewText = true;
                    UpdateTextViewAfterDesign();
                    this.UpdateQueryBuilder();
                }
            }
            finally
            {
                // Marks a real change so the next switch to the designer re-parses against the new
                // database.
                this.connectionChanged = newDb != old;
                this.UpdateQueryBuilderConnection();
            }
        }

        /// <summary>
        /// Rebuilds the database selector list. Without a connection it is disabled. A busy
        /// executor disables it and keeps a filled list. Disallowed changes show only the
        /// connection's database. Otherwise the list is Refresh plus the databases, and the
        /// selection follows the executor's database, then the connection's, then the first entry.
        /// </summary>
        private void DbSelector_Update(ICommand command, ref CommandStatus status, object instance)
        {
            if (ConnectionSupport == null)
            {
                command.Enabled = false;
                return;
            }
            IListCommand cmd = null;
            // During execution the list is disabled but still filled once if empty, so the current
            // database can be shown.
            if (sqlExecutor != null && !sqlExecutor.IsDone)
            {
                command.Enabled = false;
                if (!this.AllowChangeDatabase)
                    return;
                cmd = (IListCommand)command;
                if (cmd.Items.Length != 0)
                    return;
            }
            else
            {
                command.Enabled = true;
                cmd = (IListCommand)command;
                cmd.Clear();
            }
            // With changes disallowed, the only item is the connection's database, selected,
            // highlighted and disabled.
            if (!this.AllowChangeDatabase)
            {
                cmd.Clear();
                cmd.AddItem(ConnectionSupport.Database);
                cmd.SelectedIndex = 0;
                cmd.HighlightItem = ConnectionSupport.Database;
                ((ICommand)cmd).Enabled = false;
                return;
            }
            // An empty result falls back to the connection's own database when it has one.
            string[] databases = GetDatabaseNames();
            cmd.SelectedIndex = -1;
            if (databases.Length != 0)
                cmd.SelectedIndex = 0;
            if (databases.Length == 0 && !string.IsNullOrEmpty(ConnectionSupport.Database))
                databases = new string[] { ConnectionSupport.Database };
            bool hasSelected = false;
            int sameAsConnectionIndex = -1;
            string defaultDbName = ConnectionSupport.Database;

            // The Refresh entry always comes first, so database items start at index 1.
            cmd.AddItem(DbStringsRes.RefreshDatabasesItem, -1);
            foreach (string db in databases)
            {
                cmd.AddItem(db);
                // Example: databases a and b with executor database "B" give items Refresh, a, b
                // with index 2 selected, since names compare without case.
                if (string.Compare(db, SqlExecutor.Database, true, CultureInfo.InvariantCulture) == 0)
                {
                    cmd.SelectedIndex = cmd.Items.Length - 1;
                    ChangeCurrentDatabase(db);
                    hasSelected = true;
                }
                // The last item matching the connection's database is remembered as the fallback.
                if (string.Compare(db, defaultDbName, true, CultureInfo.InvariantCulture) == 0)
                    sameAsConnectionIndex = cmd.Items.Length - 1;
            }

            // If the executor's database is not listed and the connection is closed, it is
            // appended and selected; otherwise the connection's database is selected, or the first
            // listed database, or the script state is cleared.
            if (!hasSelected)
            {
                if (!string.IsNullOrEmpty(SqlExecutor.Database) && !ConnectionSupport.IsOpen)
                {
                    cmd.AddItem(SqlExecutor.Database);
                    cmd.SelectedIndex = cmd.Items.Length - 1;
                }
                else if (sameAsConnectionIndex > -1)
                {
                    ChangeCurrentDatabase(defaultDbName);
                    cmd.SelectedIndex = sameAsConnectionIndex;
                }
                else if (databases.Length != 0 && cmd.SelectedIndex > -1)
                    ChangeCurrentDatabase(databases[0]);
                else
                    UpdateScriptState(null);
            }

            // The connection's own database is highlighted whichever item is selected.
            if (!string.IsNullOrEmpty(ConnectionSupport.Database))
                cmd.HighlightItem = ConnectionSupport.Database;

            // The list is now current, so later updates can use cached names again.
            this.forceUpdateDatabaseList = false;
        }

        /// <summary>
        /// Opens the parameter editor with a locked connection and the current statement, marks the
        /// document modified if parameters changed, and unlocks the connection in finally.
        /// </summary>
        private void Parameters_Click(ICommand command, ref CommandStatus status, object instance)
        {
            IDbConnection connection = null;
            try
            {
                // The connection is locked for the editor's use and unlocked only if locking
                // returned one.
                connection = this.ConnectionSupport.LockIDbConnection(null);
                this.SqlExecutor.Sql = this.Sql;
                // parametersModified is passed by reference so the editor updates the field that
                // Modified reads.
                if (((SqlExecutor)this.sqlExecutor).ShowParametersEditor(this.SqlExecutor.Parameters, connection, ref this.parametersModified))
                    if (this.parametersModified)
                        this.SetModified(true);
            }
            finally
            {
                if (this.ConnectionSupport != null && connection != null)
                    ConnectionSupport.UnlockIDbConnection(connection);
            }
        }

        #region Result mode (Grid and Text) commands

        /// <summary>
        /// Only the flag changes; the next execution routes output to text through EnforceDataView.
        /// </summary>
        private void TextView_Click(ICommand command, ref CommandStatus status, object instance)
        {
            this.textMode = true;
        }

        /// <summary>
        /// Both result mode commands are always enabled, and exactly one of them is checked.
        /// </summary>
        private void TextView_Update(ICommand command, ref CommandStatus status, object instance)
        {
            command.Enabled = true;
            command.Checked = this.textMode;
        }

        private void GridView_Click(ICommand command, ref CommandStatus status, object instance)
        {
            this.textMode = false;
        }

        private void GridView_Update(ICommand command, ref CommandStatus status, object instance)
        {
            command.Enabled = true;
            command.Checked = !this.textMode;
        }
        #endregion

        #region Next and Prev commands

        /// <summary>
        /// The current editor text is saved into the history first, so moving back and then forward
        /// returns to the unsaved edit.
        /// </summary>
        private void Prev_Click(ICommand command, ref CommandStatus status, object instance)
        {
            // Only a stale history needs the editor text copied in.
            if (history.EditingItem == DummyText)
                history.EditingItem = this.codeEditor.Text;
            if (history.HasPrev)
            {
                Text = history.MovePrev().SqlStatement;
                if (history.Current.Parameters != null)
                {
                    SqlExecutor.Parameters.Clear();
                    for (int i = 0; i < history.Current.Parameters.Count; i++)
                        SqlExecutor.Parameters.Add(((ICloneable)history.Current.Parameters[i]).Clone());
                }
                this.textModifiedByUser = true;
                ((IWindow)this.Window).Activate();
                this.Window.ActiveView = Views["Code"];
            }
        }

        /// <summary>
        /// Previous needs an editor, an executable new or virtual document, and an earlier entry.
        /// </summary>
        private void Prev_Update(ICommand command, ref CommandStatus status, object instance)
        {
            command.Enabled = this.codeEditor != null && CanExecute() && (IsNew || Virtual) && history.HasPrev;
        }

        /// <summary>
        /// Loads the next history entry with cloned parameters into the editor and shows the Code
        /// view.
        /// </summary>
        private void Next_Click(ICommand command, ref CommandStatus status, object instance)
        {
            if (history.HasNext)
            {
                Text = history.MoveNext().SqlStatement;
                if (history.Current.Parameters != null)
                {
                    SqlExecutor.Parameters.Clear();
                    for (int i = 0; i < history.Current.Parameters.Count; i++)
                        SqlExecutor.Parameters.Add(((ICloneable)history.Current.Parameters[i]).Clone());
                }
                this.textModifiedByUser = true;
                ((IWindow)this.Window).Activate();
                this.Window.ActiveView = Views["Code"];
            }
        }

        /// <summary>
        /// Next has the same conditions as Previous but needs a later entry.
        /// </summary>
        private void Next_Update(ICommand command, ref CommandStatus status, object instance)
        {
            command.Enabled = this.codeEditor != null && CanExecute() && (IsNew || this.Virtual) && history.HasNext;
        }
        #endregion
        #endregion

        #region ISupportDebug Members

        /// <summary>
        /// Explicit implementation that returns the same value as the public property.
        /// </summary>
        bool IConnectable.AllowChangeConnection
        {
            get { return this.AllowChangeConnection; }
        }

        /// <summary>
        /// Debugging needs the base's permission, an idle executor, a non-empty statement and
        /// profiling mode off.
        /// </summary>
        public override bool CanLaunchDebug
        {
            get
            {
                if (base.CanLaunchDebug)
                    if (this.sqlExecutor == null || this.sqlExecutor.IsDone)
                        if (!this.IsSqlEmpty)
                            return !this.CanStartProfiling();
                return false;
            }
        }

        /// <summary>
        /// The document always declares itself debuggable; CanLaunchDebug decides whether debugging
        /// can start now.
        /// </summary>
        public override bool Debuggable
        {
            get { return true; }
        }
        #endregion

        #region IPersistFileFormat Members

        /// <summary>
        /// Reading never returns null; a missing encoding reads as Encoding.Default while the field
        /// stays null.
        /// </summary>
        public Encoding Encoding
        {
            get
            {
                if (this.encoding == null)
                    return Encoding.Default;
                return this.encoding;
            }
            set { this.encoding = value; }
        }

        #endregion

        #region ISupportSplittedLayout Members

        /// <summary>
        /// A real change marks the layout for saving and refreshes the window state.
        /// </summary>
        public IDocumentView MainView
        {
            get { return this.mainView; }
            set
            {
                if (this.mainView != value)
                {
                    this.mainView = value;
                    this.layoutChanged = true;
                    if (this.Window != null)
                        this.Window.OnDocumentStateChanged();
                }
            }
        }

        /// <summary>
        /// Only the flag and the layout-changed mark are updated; views are not rearranged here.
        /// </summary>
        public bool IsLayoutActive
        {
            get { return this.isSplittedLayoutActive; }
            set
            {
                if (this.isSplittedLayoutActive != value)
                {
                    this.isSplittedLayoutActive = value;
                    this.layoutChanged = true;
                }
            }
        }

        /// <summary>
        /// Changing prominence marks the layout for saving.
        /// </summary>
        public bool IsMainViewProminent
        {
            get { return this.isMainViewProminent; }
            set
            {
                if (this.isMainViewProminent != value)
                {
                    this.isMainViewProminent = value;
                    this.layoutChanged = true;
                }
            }
        }

        /// <summary>
        /// Changing the split percentage marks the layout for saving.
        /// </summary>
        public int MainViewSpace
        {
            get { return this.mainViewSpace; }
            set
            {
                if (this.mainViewSpace != value)
                {
                    this.mainViewSpace = value;
                    this.layoutChanged = true;
                }
            }
        }

        /// <summary>
        /// The live list is returned, so callers see and can change the same list this class
        /// checks.
        /// </summary>
        public IList<IDocumentView> VisibleViews
        {
            get { return this.visibleViews; }
        }

        /// <summary>
        /// Fixed layout capabilities that the host reads to draw view buttons and allow swapping
        /// and hiding.
        /// </summary>
        public bool IsMainViewButtonIsolated
        {
            get { return true; }
        }

        public Alignment ViewButtonsPosition
        {
            get { return Alignment.Beginning; }
        }

        public bool CanSwapViews
        {
            get { return true; }
        }

        public bool CanHideAdditionalViews
        {
            get { return true; }
        }

        public bool CanChangeViewVisibility
        {
            get { return true; }
        }

        public bool IsMainViewButtonVisible
        {
            get { return true; }
        }

        /// <summary>
        /// No extra view commands are offered, for windows or dialogs.
        /// </summary>
        public ICollection<CommandInfo> GetCommands(ICommand parentCommand)
        {
            return null;
        }

        public ICollection<CommandInfo> GetCommandsForDialogWindow(ICommand parentCommand)
        {
            return null;
        }

        /// <summary>
        /// Declared for the split layout contract; this class never raises these events.
        /// </summary>
        public event EventHandler ViewsCreated;
        public event EventHandler<EventArgs<IDocumentView>> ViewChanged;

        #endregion

        /// <summary>
        /// Raised by OnProfilingChanged when profiling mode is toggled through the command or
        /// IQueryProfilable.
        /// </summary>
        internal event EventHandler ProfilingChanged;

        /// <summary>
        /// Setting profiling through this interface also raises the change event, unlike the public
        /// property.
        /// </summary>
        bool IQueryProfilable.IsProfilingModeActive { get { return IsInProfilingMode; } set { IsInProfilingMode = value; OnProfilingChanged(); } }
        bool IQueryProfilable.IsNextResultAvailable { get { return CanExecute(); } }
        /// <summary>
        /// The next result means re-running the statement from the first page; it is available
        /// whenever executing is.
        /// </summary>
        void IQueryProfilable.NextResult() { StartExecution(0); }
        event EventHandler IQueryProfilable.ProfilingModeChanged { add { ProfilingChanged += value; } remove { ProfilingChanged -= value; } }

        #region IRestorableDocument Members

        /// <summary>
        /// Restores a document from cache files after an interruption, as one compound editor
        /// action. Cached text replaces the statement, and a cached design file loads only when the
        /// real file has none. The real file then loads in restore mode, or normally if nothing is
        /// cached. Cancellation propagates; other errors are reported.
        /// </summary>
        void IRestorableDocument.RestoreDocument(string file, string cacheFile)
        {
            if (this.disposed)
                throw new ObjectDisposedException("SqlDocument");
            // Grouping the restore makes it one undo step, closed in finally with the caret at the
            // start.
            this.codeEditor.StartCompoundAction("Restore Document");
            try
            {
                string cacheDesignFile = cacheFile + ".design";
                string fileDesignFile = file + ".design";
                // The real file counts only when its path has a directory part and the file
                // exists.
                bool hasCacheDesignFile = !string.IsNullOrEmpty(cacheDesignFile) && File.Exists(cacheDesignFile);
                bool hasCacheFile = !string.IsNullOrEmpty(cacheFile) && File.Exists(cacheFile);
                bool hasFileName = !string.IsNullOrEmpty(file) && !string.IsNullOrEmpty(Path.GetDirectoryName(file));
                bool hasFile = !string.IsNullOrEmpty(file) && hasFileName && File.Exists(file);
                bool hasFileDesignFile = !string.IsNullOrEmpty(fileDesignFile) && File.Exists(fileDesignFile);
                // A real design file wins over the cached one, which is then not loaded.
                bool needLoadDesignFile = hasCacheDesignFile && !hasFileDesignFile;

                // With cached content, the original file is reloaded in restore mode after the
                // cache is applied; without it, the original is loaded normally.
                if (hasCacheFile || needLoadDesignFile)
                {
                    if (hasCacheFile)
                    {
                        using (StreamReader reader = new StreamReader(cacheFile, this.Encoding))
                        {
                            string sql = reader.ReadToEnd();
                            if (!CanOpenText(sql))
                                throw new OperationCanceledException();
                            Sql = sql;
                        }
                    }
                    if (needLoadDesignFile)
                        LoadDesignFile(cacheDesignFile);
                    // Loading with replaceText set skips files at or above the highlight size
                    // limit, keeping the cached text for them.
                    if (hasFile)
                        Load(file, true, hasCacheFile);
                }
                else if (hasFile)
                    Load(file);
            }
            catch (Exception ex)
            {
                // Cancellation propagates so the restore can be abandoned; other errors are only
                // reported.
                if (ex is OperationCanceledException)
                    throw;
                ServiceManager.HandleException(this, ex);
            }
            finally
            {
                this.codeEditor.FinishCompoundAction();
                this.codeEditor.CaretPosition = Point.Empty;
            }
        }

        /// <summary>
        /// Writes the document to restore cache files without changing its identity. It marks the
        /// document virtual so Save keeps the name and modified state, swaps in a cloned history so
        /// Save's clearing does not empty the real one, and restores everything in finally.
        /// </summary>
        bool IRestorableDocument.SaveForRestore(string file)
        {
            bool oldVirtual = isVirtual;
            bool oldIsNew = IsNew;
            isVirtual = true;
            SqlHistory savedHistory = history;
            history = (SqlHistory)history.Clone();
            try
            {
                // The text is cached only when modified, but the design file is always written.
                if (Modified)
                    Save(file, -1, true);
                // Passing true as saveCopy writes the design file as a copy.
                SaveDesignFile(file + ".design", true);
            }
            finally
            {
                isVirtual = oldVirtual;
                IsNew = oldIsNew;
                history = savedHistory;
            }
            return true;
        }
        #endregion

        #region ISqlDocument Members

        /// <summary>
        /// Interface entry points for executing and showing data from outside the document.
        /// </summary>
        void ISqlDocument.StartExecution()
        {
            this.StartExecution();
        }

        void ISqlDocument.ShowData(IList<DataTable> dataTables)
        {
            this.ShowData(dataTables);
        }
        #endregion
    }
}
