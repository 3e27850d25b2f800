/*
 * Keeps a history of query profiling results and shows it as a tree on the left, with a view for
 * the selected result and an optional read-only SQL text panel on the right. New results come in
 * through AddItem, ShowItem or LoadFromXml and go into a SqlProfilerHistory collection that is the
 * tree's data source. RefreshHistory then rebinds the tree and picks a selection through
 * ChangeHistorySelectionRange. After that, RefreshCommand updates the toolbar and either shows one
 * element or compares several through the lazily created status and properties views. User
 * selection changes take the same RefreshCommand path unless isLocking is set, and
 * BeginUpdate/EndUpdate pairs put off refreshing until the outermost EndUpdate. Shell commands
 * reach the handlers through a CommandTargetHelper, and most update handlers mirror the enabled
 * state of the matching toolbar button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;
using Devart.ComponentModel.Data;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using Devart.Shell.Core.Interfaces.PropertyBrowser;
using Devart.Shell.Core.Interfaces.Services.Command;
using Devart.Windows.Forms.Utils;
using Devart.Windows.Forms.XtraBars;
using Devart.Shell.UI.XtraBars;
using Devart.Windows.Forms.XtraTreeList;
using Wintellect.PowerCollections;
using GridView = DevExpress.XtraGrid.Views.Grid.GridView;
using GridViewInfo = DevExpress.XtraGrid.Views.Grid.ViewInfo.GridViewInfo;
using ILanguageService = Devart.Shell.LanguageService.ILanguageService;

namespace Devart.SytaTor.QueryProfiler
{
    public class SqlProfilerControl : ScalableControl, IQueryProfilerControl, IQueryProfilerDocumentView, IClipboardUser, ICommandTarget, IShortcutContextProvider, IPropertyBrowserItemsSource, IProfilerElementInfoProvider, ITreeNodeToolTipProvider
    {
        private readonly IIocContainer container;
        /// <summary>
        /// Nesting depth of BeginUpdate calls. While it is above zero, AddItem skips refreshing,
        /// AreCompareResults refuses comparison, and CanRemove and CanClear report false.
        /// </summary>
        private int updateCount;
        private ExecutionPlanControl _ExecutionPlanControl;
        private ProfilerPropertiesControl _PropertiesControl;
        private SqlProfilerStatusControl _StatusControl;
        private ICodeEditor sqlViewer;
        private WaitOverlayControlHandle waitOverlayHandle;
        /// <summary>
        /// True only while ShowQueryTextPanel runs, so a collapse event raised by its own panel
        /// change does not call back into it through contentSplitControl_SplitGroupPanelCollapsed.
        /// </summary>
        private bool allowShowSql;
        /// <summary>
        /// Static cache filled on first use of PropertiesNames and shared by every instance of the
        /// control.
        /// </summary>
        private static Dictionary<string, string> _PropertiesNames;
        private SplitContainerControl mainSplitControl;
        private DBarManager barManager;
        private DBar historyToolBar;
        private DBar detailToolBar;
        private DBarButtonItem btGetNewResult;
        private DBarButtonItem btRemove;
        private DBarButtonItem btClearHistory;
        private DBarSubItem btComparison;
        private DBarStaticItem biInfo;
        private DBarButtonItem btComparisonNo;
        private DBarButtonItem btComparisonTwoResults;
        private DBarButtonItem btComparisonThreeResults;
        private DBarButtonItem btComparisonFourResults;
        private DBarButtonItem btComparisonFiveResults;
        private DTreeList historyTreeView;
        private CustomSplitContainer contentSplitControl;
        private Devart.Shell.Controls.LinkLabel lbEmptyMessage;
        private StandaloneBarDockControl barDockLeft;
        private StandaloneBarDockControl barDockRight;
        private DBarStaticItem lbDescription;
        private DBarCheckItem showQuery;
        private Panel viewPanel;
        private BorderControl borderRight;
        private BorderControl borderLeft;
        private SqlProfilerHistory profilerHistory;
        /// <summary>
        /// Set during RefreshHistory so that SelectionChanged events raised by the programmatic
        /// rebind and reselection do not run RefreshCommand a second time.
        /// </summary>
        private bool isLocking;
        /// <summary>
        /// Number of latest results to select automatically for comparison. It is taken from the
        /// Tag (1 to 5) of the clicked comparison menu item, and 1 means a single result with no
        /// comparison.
        /// </summary>
        private int historyAmount = 1;

        /// <summary>
        /// The order matters here. InitializeComponent creates the bar items that the resources and
        /// images are applied to, and CreatePlainTextViewerControl assigns sqlViewer before
        /// anything clears or fills it.
        /// </summary>
        public SqlProfilerControl(IIocContainer container)
        {
            this.container = container;

            InitializeComponent();
            InitializeResources();

            contentSplitControl.Panel2.Controls.Add(CreatePlainTextViewerControl());

            barManager.Images = ServiceManager.Images.ImageList;
            btGetNewResult.ImageIndex = ServiceManager.Images.GetImageIndex(2103);
            btRemove.ImageIndex = ServiceManager.Images.GetImageIndex(8);
            btClearHistory.ImageIndex = ServiceManager.Images.GetImageIndex(51);
            btComparison.ImageIndex = ServiceManager.Images.GetImageIndex(2102);
            showQuery.ImageIndex = ServiceManager.Images.GetImageIndex(829);

            biInfo.Hint = GetHintInfoText();
            biInfo.AccessibleName = GlossaryRes.Info;
            biInfo.ImageIndex = ServiceManager.Images.GetImageIndex(841);

            InitializeCommandTargets();
            // InitializeHistoryTree must run before RefreshCommandStatuses, because that method
            // reads profilerHistory.Capacity through MaxHistoryCapacity.
            InitializeHistoryTree();
            RefreshCommandStatuses();

            ServiceManager.Analytics.TrackFeature("QueryProfiler");
        }

        public object SelectedObjects
        {
            get
            {
                // Forwards to the current element view when it also acts as a property browser
                // source. Otherwise the result is null, for example while the empty-result message
                // is shown.
                var pb = CurrentElementView as IPropertyBrowserItemsSource;

                return pb?.SelectedObjects;
            }
        }

    	/// <summary>
    	/// Zero in the base class. It is formatted into the properties comparison header and passed
    	/// to PropertiesControl.CompareElements.
    	/// </summary>
    	protected virtual float Delta
    	{
            get { return 0; }
    	}

        private Boolean allowPrintQueryText;
        public Boolean AllowPrintQueryText
        {
            get { return allowPrintQueryText; }
            set { allowPrintQueryText = value; }
        }
        
        public bool IsBorderVisible
		{
			get { return mainSplitControl.BorderStyle != BorderStyles.NoBorder; }
			set { mainSplitControl.BorderStyle = value ? BorderStyles.Default : BorderStyles.NoBorder; }
		}
        
        // This version's info is the toolbar's info item (its hint); nothing here closes it, so InfoPanelClosed is not raised.
        public event EventHandler InfoPanelClosed { add { } remove { } }

        public bool IsInfoPanelVisible
        {
            get { return biInfo.Visibility != BarItemVisibility.Never; }
            // Hiding the info item can also hide the whole history toolbar, since
            // RefreshCommandStatuses shows that toolbar only when some item is visible.
            set { biInfo.Visibility = value ? BarItemVisibility.Always : BarItemVisibility.Never; }
        }

        public bool IsQueryTextVisible
		{
			get { return contentSplitControl.PanelVisibility == SplitPanelVisibility.Both; }
			// Goes through ShowQueryTextPanel so the showQuery toggle stays in step with the split
			// panel.
			set { ShowQueryTextPanel(value); }
        }

        public int MaxHistoryCapacity
        {
            get { return profilerHistory.Capacity; }
            set
            {
                // Worked example: with 8 stored results, setting 5 makes needRefreshTree true, the
                // tree is rebuilt and the auto-compare selection is redone. Setting 12 with
                // historyAmount 5 takes neither branch. A value of zero also takes neither branch.
                bool needRefreshTree = value > 0 && value < profilerHistory.Count;

                profilerHistory.Capacity = value;

                if (needRefreshTree)
                {
                    // Keeps the focused element's type, so the rebuilt selection lands on the same
                    // kind of node.
                    IQueryProfilerElement element = GetFocusedElement();
                    RefreshHistory(element != null ? element.ElementType : DefaultProfileElementType, true);
                } 
                else if (value > 0 && historyAmount > value)
                {
                    historyAmount = value;
                    RefreshCommandStatuses();
                }
            }
        }

        private IQueryProfilable profiler;

        /// <summary>
        /// Gets or sets value that specifies a IQueryProfilable object.
        /// </summary>
        public IQueryProfilable Profilable
        {
            get { return profiler; }
            set
            {
                // Detaches from the previous profiler before switching; SetProfilable(false) does
                // nothing when there was none. Only a non-null new profiler is attached and resets
                // the right pane to the hint message.
                if (!ReferenceEquals(profiler, value))
                {
                    SetProfilable(false);
                    profiler = value;
                    if (profiler != null)
                    {
                        SetProfilable(true);
                        OnGetNewResultClearMessage();
                    }
                    RefreshCommandStatuses();
                }
            }
        }

        private bool _ReadOnly;

        /// <summary>
        /// Gets or sets the value controls element modification.
        /// </summary>
        public bool ReadOnly
        {
            get { return _ReadOnly; }
            // Hides or shows the remove and clear buttons at once, through RefreshCommandStatuses.
            set
            {
                _ReadOnly = value;
                RefreshCommandStatuses();
            }
        }

        private bool allowPropertiesList;

        public Boolean UseExtendedPropertiesView
        {
            get { return allowPropertiesList; }
            set { allowPropertiesList = value; }
        }

        /// <summary>
        /// Throws InvalidCastException for anything that is not a ProfilerHistoryElement. Inside a
        /// BeginUpdate block only the add happens, and EndUpdate later refreshes once without
        /// auto-compare.
        /// </summary>
        public virtual void AddItem(IQueryProfilerElement element)
        {
            var historyElement = (ProfilerHistoryElement) element;

            profilerHistory.Add(historyElement);

            if (updateCount == 0)
            {
                IQueryProfilerElement focusedElement = GetProfilerElement(historyTreeView.FocusedNode);
                // Auto-compare is allowed here, so a new result can be selected together with
                // earlier results of the same type, according to historyAmount.
                RefreshHistory(focusedElement != null ? focusedElement.ElementType : DefaultProfileElementType, true);
            }
        }

        public void BeginUpdate()
        {
            // Only the outermost BeginUpdate shows the overlay, so nested calls share one handle.
            // Calls must be paired with EndUpdate.
            if (updateCount == 0)
                waitOverlayHandle = WaitOverlayControl.Show(this, 300);
            updateCount++;
        }

        public void EndUpdate()
        {
            // Surplus EndUpdate calls are clamped to zero instead of going negative. Reaching zero
            // closes the overlay and redraws the tree with the default element type and no
            // auto-compare.
            updateCount--;
            if (updateCount < 0)
            {
                updateCount = 0;
            }

            if (updateCount == 0)
            {
                WaitOverlayControl.Close(ref waitOverlayHandle);
                RefreshHistory(DefaultProfileElementType, false);
            }
        }

        public virtual double? GetProgressOfPlanExecution()
        {
            // The base class reports no progress.
            return null;
        }

        /// <summary>
        /// Replaces the whole history with the deserialized entries converted back to profiler
        /// elements. No RefreshHistory is called here, so the selection and right pane are updated
        /// on a later refresh such as OnLoad or EndUpdate.
        /// </summary>
        public void LoadFromXml(XmlReader reader)
        {
            var history = container.Resolve<SqlProfilerHistorySerializer>().Load(reader);
            profilerHistory.Clear();
            profilerHistory.AddRange(history.Select(ProfilerHistoryConverter.ToQueryProfiler));
        }

        public void SaveToXml(XmlWriter writer, bool saveCopy = false)
        {
            var ser = container.Resolve<SqlProfilerHistorySerializer>();
            // Each history entry is converted with ProfilerHistoryConverter before the resolved
            // serializer writes it. The saveCopy argument is not read.
            ser.Save(Algorithms.TypedAs<ProfilerHistoryElement>(profilerHistory).Select(ProfilerHistoryConverter.ToSerialized), writer);
        }

        /// <summary>
        /// Unlike AddItem, this refreshes even inside a BeginUpdate block. It selects nodes of the
        /// requested type and never auto-compares.
        /// </summary>
        public void ShowItem(IQueryProfilerElement element, ProfilerElementType elementType)
        {
            var he = (ProfilerHistoryElement) element;

            profilerHistory.Add(he);

            RefreshHistory(elementType, false);
        }

        public event EventHandler Changed
        {
            // Subscriptions go straight to the history collection, so listeners are told about
            // every change to it, including clears and removals made by this control.
            add { profilerHistory.Changed += value; }
            remove { profilerHistory.Changed -= value; }
        }

        /// <summary>
        /// The tree is rebound and reselected while isLocking is set, and RefreshCommand(false)
        /// then shows the result once, using the selection in tree order. An empty history shows
        /// the hint message instead.
        /// </summary>
        protected void RefreshHistory(ProfilerElementType elementType, bool allowAutoCompare)
        {
            isLocking = true;

            SuspendLayout();
            try
            {
                historyTreeView.RefreshDataSource();
                if (profilerHistory.Count > 0)
                {
                    historyTreeView.ExpandAll();
                    // Runs only when there are entries, because ChangeHistorySelectionRange reads
                    // the first child of the root node.
                    ChangeHistorySelectionRange(elementType, allowAutoCompare);
                }
                else
                {
                    OnGetNewResultClearMessage();
                }

                RefreshCommand(false);
            }
            finally
            {
                isLocking = false;

                ResumeLayout();
            }
        }
                
        protected IProfilerElementView CurrentElementView { get; private set; }

        /// <summary>
        /// Node type selected after EndUpdate, removals, clearing and the initial load. Subclasses
        /// can choose another type.
        /// </summary>
        protected virtual ProfilerElementType DefaultProfileElementType
        {
            get { return ProfilerElementType.SessionStatistics; }
        }

    	protected virtual string SqlProfilerCompareStatusHeader
    	{
    		get 
            { 
                return Devart.SytaTor.ProviderSR.SqlProfilerCompareStatusHeader;
    		}
    	}

    	protected virtual string SqlProfilerComparePropertiesHeader
    	{
    		get 
            { 
                return Devart.SytaTor.ProviderSR.SqlProfilerComparePropertiesHeader;
    		}
    	}

    	protected SqlProfilerStatusControl StatusControl
        {
            // Created on first use through the overridable CreateStatusControl and initialized
            // with this control. Its selection changes refresh the SQL text panel.
            get
            {
                if (_StatusControl == null)
                {
                    _StatusControl = CreateStatusControl();
                    _StatusControl.Initialize(this);
                    _StatusControl.SelectedResultChanged += new EventHandler(StatusControl_SelectedResultChanged);
                }
                return _StatusControl;
            }
        }
        
        protected ProfilerPropertiesControl PropertiesControl
        {
            get
            {
                if (_PropertiesControl == null)
                {
                    // Created on first use with the static property-name map. Its selection
                    // changes refresh the SQL text panel, just as the status view's do.
                    _PropertiesControl = new ProfilerPropertiesControl(this, PropertiesNames);
                    _PropertiesControl.SelectedResultChanged += new EventHandler(PropertiesControl_SelectedResultChanged);
                }
                return _PropertiesControl;
            }
        }

        protected virtual SqlProfilerStatusControl CreateStatusControl()
        {
            SqlProfilerStatusControl sqlProfilerStatusControl = new SqlProfilerStatusControl();

            return sqlProfilerStatusControl;
        }

        /// <summary>
        /// Execution plans are never compared. Any other pair is comparable only when the types
        /// match, so Status with Status is true and Status with ProfilerProperties is false.
        /// </summary>
        protected virtual bool CanCompare(IQueryProfilerElement first, IQueryProfilerElement second)
        {
            if (first.ElementType == ProfilerElementType.ExecutionPlan || second.ElementType == ProfilerElementType.ExecutionPlan)
                return false;

            return first.ElementType == second.ElementType;
        }

        protected void SetHeaderText(string text)
        {
            lbDescription.Caption = text;
        }

        protected void SetDescriptionVisible(bool visible)
        {
            barDockRight.Visible = visible;
        }

        /// <summary>
        /// Properties and status headers name only the history entry. Any other type also puts in
        /// GetElementOperation's text, which is empty in the base class.
        /// </summary>
        protected virtual string GetHeaderText(ProfilerElementType elementType, ProfilerHistoryElement historyElement)
        {
            switch (elementType)
            {
                case ProfilerElementType.ProfilerProperties:
                    return String.Format(ProviderSR.ProfilingHeaderText, GetHistoryElementName(historyElement));
                case ProfilerElementType.Status:
                    return String.Format(CultureInfo.CurrentCulture, ProviderSR.SqlProfilerChangesHeader, GetHistoryElementName(historyElement));
                default:
                    return String.Format(CultureInfo.CurrentCulture, ProviderSR.SqlProfilerResultDescription,
                                              GetElementOperation(elementType), GetHistoryElementName(historyElement));
            }
        }

        protected virtual string GetElementOperation(ProfilerElementType elementType)
        {
            return string.Empty;
        }

        /// <summary>
        /// Steps in order: fill the SQL text, resolve the view (element types without a view, such
        /// as RequestStatement in the base class, throw ArgumentException), set the header, host
        /// the view, and give it the same header text.
        /// </summary>
        protected virtual void ShowInfo(ProfilerHistoryElement result, IQueryProfilerElement element)
        {
            UpdateViewerText(result, element);

            IProfilerElementView resultControl = GetResultControl(element.ElementType);
            if (resultControl == null)
                throw new ArgumentException(@"Could not found a view for selected profiler element.", element.ElementType.ToString());

            string text = GetHeaderText(element.ElementType, result);
            SetHeaderText(text);

            PlaceViewOfElement(resultControl as Control);

            resultControl.ShowInfo(result, element, text);
        }

        protected virtual IProfilerElementView GetResultControl(ProfilerElementType elementType)
        {
            // The plan, properties and status views are created lazily by their accessors on the
            // first request. Any other type returns null, and ShowInfo turns that into an
            // exception.
            switch (elementType)
            {
                case ProfilerElementType.ExecutionPlan:
                    return ExecutionPlanControl;

                case ProfilerElementType.ProfilerProperties:
                    return PropertiesControl;

                case ProfilerElementType.Status:
                    return StatusControl;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Null in the base class, so a multi-selection that cannot be compared falls back to
        /// showing a single element.
        /// </summary>
        protected virtual IProfilerElementView GetViewForElements(IList<IQueryProfilerElement> elements)
        {
            return null;
        }

        protected virtual void ShowCompareInfo(IList<IQueryProfilerElement> results)
        {
            // The first element decides the type; AreCompareResults has already made sure every
            // element is comparable with it. Types other than ProfilerProperties and Status leave
            // the view unchanged.
            ProfilerElementType compareType = results[0].ElementType;
            switch (compareType)
            {
                case ProfilerElementType.ProfilerProperties:
                    {
                        string text = String.Format(CultureInfo.CurrentCulture, SqlProfilerComparePropertiesHeader, Delta);
                        SetHeaderText(text);

                        PlaceViewOfElement(PropertiesControl);

                        PropertiesControl.CompareElements(results, text, Delta);
                        break;
                    }
                case ProfilerElementType.Status:
                    {
                        string text = SqlProfilerCompareStatusHeader;
                        SetHeaderText(text);

                        PlaceViewOfElement(StatusControl);

                        StatusControl.CompareElements(results, text);
                        break;
                    }
            }
        }

        protected void UpdateViewerText(ProfilerHistoryElement result, IQueryProfilerElement element)
        {
            sqlViewer.Text = GetSqlViewerText(result, element);
            // The text is re-parsed after it is replaced so the editor source can update its
            // highlighting. EditorSource is null when no language service created one.
            sqlViewer.EditorSource?.ParseAsync();
        }

        protected virtual string GetSqlViewerText(ProfilerHistoryElement result, IQueryProfilerElement element)
        {
            // A null result, such as a comparison view with nothing selected, shows empty text.
            return result?.SqlText ?? string.Empty;
        }

        /// <summary>
        /// Walks up the Parent chain to the nearest ProfilerProperties element, which is the
        /// history entry. For example, a plan node resolves to its owning entry, and a history
        /// entry resolves to itself. Returns null when there is no such ancestor.
        /// </summary>
        protected ProfilerHistoryElement GetParentHistoryElement(IQueryProfilerElement element)
        {
            while (element != null)
            {
                if (element.ElementType == ProfilerElementType.ProfilerProperties)
                    return (ProfilerHistoryElement)element;

                element = element.Parent;
            }

            return null;
        }

        /// <summary>
        /// Goes to the SQL editor when focus is anywhere inside it, and otherwise to the current
        /// element view. This matches the focus test in SelectAll_Update.
        /// </summary>
        protected virtual void SelectAll_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            if (((Control)sqlViewer).ContainsFocus)
                sqlViewer.InvokeCommand(command, instance);
            else
                CurrentElementView.SelectAll();
        }

        protected virtual string GetHintInfoText()
        {
            return ProviderSR.ProfilerNodeHint;
        }
        
        protected override void OnLoad(EventArgs e)
        {
            // Builds the tree and initial selection before Load is raised to subscribers.
            RefreshHistory(DefaultProfileElementType, false);

            base.OnLoad(e);
        }

        private ExecutionPlanControl ExecutionPlanControl
        {
            get
            {
                if (_ExecutionPlanControl == null)
                {
                    _ExecutionPlanControl = new ExecutionPlanControl(this);
                }
                return _ExecutionPlanControl;
            }
        }

        private static IDictionary<string, string> PropertiesNames
        {
            get
            {
                // Built once per process, mapping property keys to display names. The resource
                // strings are read in the culture that is active on first access.
                if (_PropertiesNames == null)
                {
                    _PropertiesNames = new Dictionary<string, string>
						{
							{
								"ConnectionString",         
								ProviderSR.ConnectionString
							},
							{                                                
                                "ServerVersion", 
								ProviderSR.ServerVersion
							},
							{
								"duration",            
								ProviderSR.ProfilingPropertyDuration
							},
							{                                                
								"ProfilingResultTime",         
								ProviderSR.ProfilingPropertyProfilingResultDateTime
							},
						};
                }
                return _PropertiesNames;
            }
        }

        private bool AreCompareResults(IList<IQueryProfilerElement> elements)
        {
            // Needs no BeginUpdate in progress and at least two elements, each comparable with the
            // first. For example, [Status, Status, Status] is true, [Status, ExecutionPlan] is
            // false, and a single element is always false.
            if (updateCount == 0 && elements.Count >= 2)
            {
                IQueryProfilerElement firstElement = elements[0];
                for (int i = 1; i < elements.Count; i++)
                {
                    if (!CanCompare(firstElement, elements[i]))
                        return false;
                }
                return true;
            }
            return false;
        }

        private void OnGetNewResultClearMessage()
        {
            // The message label is hosted with the SQL panel forced hidden. Because the label is
            // not a profiler view, CurrentElementView becomes null, which disables copy and hides
            // print.
            PlaceViewOfElement(lbEmptyMessage, false);
            RefreshHintLabel();

            sqlViewer.Text = string.Empty;
            lbDescription.Caption = string.Empty;
        }

        private Control CreatePlainTextViewerControl()
        {
            // Sets sqlViewer as a side effect. The editor is read-only and embedded without
            // gutter, bookmarks or border, and it uses the plain-text popup menu.
            sqlViewer = ServiceManager.TextEditors.CreateEditor(TextEditorType.CodeEditor) as ICodeEditor;
            sqlViewer.ReadOnly = true;
            sqlViewer.SetProperty("Inplaced", true);
            sqlViewer.SetProperty("AllowBookmarks", false);
            sqlViewer.SetProperty("GutterVisible", false);
            sqlViewer.SetProperty("AcceptTabs", false);
			sqlViewer.SetProperty("BorderVisible", false);
            sqlViewer.SetProperty("PopupMenuId", "PopupPlainTextEditor");

            //create the source
            if (ServiceManager.IsServiceRegistered<ILanguageService>())
                ServiceManager.GetService<ILanguageService>().CreateEditorSource(sqlViewer);

            var viewerControl = (Control)sqlViewer;
            viewerControl.Dock = DockStyle.Fill;
            viewerControl.TabIndex = 1;
            return viewerControl;
        }

	    protected void PlaceViewOfElement(Control viewControl, bool isQueryTextAllowed = true)
        {
            var viewPanelControls = viewPanel.Controls;
            // When this control is already hosted, CurrentElementView is pointed at it first, so
            // the OnDeactivate call below goes to that view. When a different control is placed,
            // the previously current view is the one that gets OnDeactivate.
            if (viewPanelControls.Count > 0 && viewPanelControls[0] == viewControl)
                CurrentElementView = viewControl as IProfilerElementView;

            SuspendLayout();
            try
            {
                // A false isQueryTextAllowed always hides the SQL panel. A true value keeps
                // whatever visibility it has now.
                ShowQueryTextPanel(isQueryTextAllowed && IsQueryTextVisible);

                viewPanelControls.Clear();
                viewPanelControls.Add(viewControl);

                viewControl.Dock = DockStyle.Fill;
                viewControl.Padding = new Padding(0);
                viewControl.TabStop = true;
                viewControl.TabIndex = 0;
                viewControl.Visible = true;

                CurrentElementView?.OnDeactivate();

                // Becomes null for controls that are not profiler element views, such as the
                // empty-result message label.
                CurrentElementView = viewControl as IProfilerElementView;
            }
            finally
            {
                ResumeLayout();
            }
        }

        /// <summary>
        /// Rename is registered in both the Document and Standard groups with the same handlers.
        /// Delete reaches RemoveSelectedItems, the same action as the remove button.
        /// </summary>
        private void InitializeCommandTargets()
        {
            RegisterCommandHandlers("ProfilerGetNewResults", "Document", OnGetNewResultExecute, OnGetNewResultUpdate);
            RegisterCommandHandlers("ProfilerEditNodeLabel", "Document", OnRenameProfilerElementExecute, OnRenameProfilerElementUpdate);
            RegisterCommandHandlers("ProfilerRemoveAllHistoryResults", "Document", OnRemoveAllHistoryExecute, OnRemoveAllHistoryUpdate);

            RegisterCommandHandlers("Rename", "Standard", OnRenameProfilerElementExecute, OnRenameProfilerElementUpdate);
            RegisterCommandHandlers("Delete", "Standard", OnRemoveProfilerHistoryExecute, OnRemoveProfilerHistoryUpdate);
            RegisterCommandHandlers("SelectAll", "Standard", SelectAll_Invoke, SelectAll_Update);
            RegisterCommandHandlers("Print", "Standard", Print_Invoke, Print_Update);
        }

		private void StatusControl_SelectedResultChanged(object sender, EventArgs e)
		{
			// Passes no element, so GetSqlViewerText works from the chosen result alone.
			UpdateViewerText(_StatusControl.SelectedResult, null);
		}

		private void RefreshHintLabel()
		{
            // A null message, which happens when no profiler is set, shows as an empty label.
            lbEmptyMessage.Text = GetProfilingModeMessage() ?? string.Empty;
			if (lbEmptyMessage.Links.Count > 0)
				lbEmptyMessage.Links[0].Tag = DBNull.Value;
		}

		private string GetProfilingModeMessage()
		{
			if (profiler == null)
				return null;

			// Despite its name, this local is true when profiling mode is off. The cases are: mode
			// off with a next result available gives the full message, mode off alone gives the
			// turn-on message, and mode on gives the get-new-result message.
			var isProfilingModeActive = !profiler.IsProfilingModeActive;
			var isNextResultAvailable = profiler.IsNextResultAvailable;

			if (isProfilingModeActive && isNextResultAvailable)
				return SR.ProfilingStartMessageFull;

			if (isProfilingModeActive)
				return SR.ProfilingStartMessageTurnOnMode;

			return SR.ProfilingStartMessageGetNewResult;
		}

		private bool ValidateMultiSelection(IList<IQueryProfilerElement> selection)
		{
            // Keeps several nodes selected when they can be compared, or when a subclass supplies
            // a combined view for more than one element. Otherwise ChangeHistorySelectionRange
            // falls back to the first node.
            return AreCompareResults(selection) || (GetViewForElements(selection) != null && selection.Count > 1);
		}

        #region IClipboardUser

        public bool CanCopy
        {
            // False whenever no profiler view is hosted, for example while the empty-result
            // message is shown.
            get { return CurrentElementView != null && CurrentElementView.CanCopy; }
        }

        public bool CanCut
        {
            get { return false; }
        }

        public bool CanPaste
        {
            get { return false; }
        }

	    public void Copy()
        {
            // Callers are expected to check CanCopy first, since CurrentElementView can be null.
            CurrentElementView.Copy();
        }

	    /// <summary>
	    /// Cut and paste do nothing, because CanCut and CanPaste are always false.
	    /// </summary>
	    public void Cut()
        {
        }

	    public void Paste()
        {
        }
        #endregion

        #region IShortcutContextProvider

        public string ShortcutContext
        {
            // Shortcut scope name that the shell uses while this control is active.
            get { return "Profiler"; }
        }

        #endregion

        #region ICommandTarget

        /// <summary>
        /// Maps each command name and group pair to its invoke and update handlers. UpdateCommand
        /// and InvokeCommand dispatch through it.
        /// </summary>
        private readonly CommandTargetHelper commandTargetHelper = new CommandTargetHelper();

        public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
	    {
            commandTargetHelper.RegisterCommandHandlers(commandName, commandGroup, invoke, update);
        }
	    
        public CommandStatus UpdateCommand(ICommand command, object instance)
	    {
            return commandTargetHelper.UpdateCommand(command, instance);
	    }

	    public CommandStatus InvokeCommand(ICommand command, object instance)
	    {
			return commandTargetHelper.InvokeCommand(command, instance);
	    }

	    #endregion

        private void ShowQueryTextPanel(bool show)
        {
            // Marks that the panel change comes from here, so the collapse handler does not call
            // ShowQueryTextPanel again for the same change.
            allowShowSql = true;
            SuspendLayout();
            try
            {
                if (show)
                {
                    showQuery.Checked = true;
                    contentSplitControl.PanelVisibility = SplitPanelVisibility.Both;
                    // Showing the panel also clears a collapse left over from comparison mode,
                    // which collapses it through SetPanelCollapsed.
                    contentSplitControl.Collapsed = false;
                }
                else
                {
                    showQuery.Checked = false;
                    contentSplitControl.PanelVisibility = SplitPanelVisibility.Panel1;
                }
            }
            finally
            {
                ResumeLayout();
                allowShowSql = false;
            }
        }

        #region Handlers
        /// <summary>
        /// Remove and clear are hidden in read-only mode and otherwise enabled by CanRemove and
        /// CanClear. Get-new-result is shown only with a profiler and is enabled when it has a next
        /// result.
        /// </summary>
        private void RefreshCommandStatuses()
        {
            btRemove.Visibility = ReadOnly ? BarItemVisibility.Never : BarItemVisibility.Always;
            btRemove.Enabled = CanRemove();

            btClearHistory.Visibility = ReadOnly ? BarItemVisibility.Never : BarItemVisibility.Always;
            btClearHistory.Enabled = CanClear();

            btGetNewResult.Visibility = profiler != null ? BarItemVisibility.Always : BarItemVisibility.Never;
            btGetNewResult.Enabled = profiler != null && profiler.IsNextResultAvailable;

            // The comparison menu is shown for capacity 0 or above 1. Capacity 1 hides it, since
            // only one result can exist.
            btComparison.Visibility = MaxHistoryCapacity == 0 || MaxHistoryCapacity > 1 ?
                                     BarItemVisibility.Always : BarItemVisibility.Never;

            if (MaxHistoryCapacity > 0)
            {
                foreach (BarButtonItemLink barButtonLink in btComparison.ItemLinks)
                {
                    // Hides comparison items whose Tag exceeds the capacity. With capacity 3, the
                    // four- and five-result items are hidden. This loop is skipped for capacity 0.
                    barButtonLink.Item.Visibility = ((int) barButtonLink.Item.Tag > MaxHistoryCapacity) ?
                                                        BarItemVisibility.Never : BarItemVisibility.Always;
                }
            }

            bool haveVisibleItems = false;
            foreach (LinkPersistInfo bi in historyToolBar.LinksPersistInfo)
            {
                if (bi.Item.Visibility == BarItemVisibility.Always)
                {
                    haveVisibleItems = true;
                    break;
                }
            }

            // The left toolbar and its border are hidden when no item is visible. The info item
            // counts as an item, so it alone can keep the toolbar shown.
            historyToolBar.Visible = borderLeft.Visible = haveVisibleItems;
        }


        private void contentSplitControl_SplitGroupPanelCollapsed(object sender, SplitGroupPanelCollapsedEventArgs e)
        {
            // Collapsing the panel from the UI switches the panel off and unchecks the toggle.
            // Collapses that happen during ShowQueryTextPanel are ignored.
            if (!allowShowSql)
                ShowQueryTextPanel(false);
        }

        private void showQuery_ItemClick(object sender, ItemClickEventArgs e)
        {
            ShowQueryTextPanel(showQuery.Checked);
        }

        private void btGetNewResult_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The button is visible only while a profiler is set, so profiler is non-null here.
            profiler.NextResult();
        }

        private void btRemove_ItemClick(object sender, ItemClickEventArgs e)
        {
            RemoveSelectedItems();
        }

        private void btClearHistory_ItemClick(object sender, ItemClickEventArgs e)
        {
            RemoveProfilerHistory();
        }

        private void btComparison_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Only stores the new count and makes the menu items act like radio buttons. The
            // current selection is not redone until the next auto-compare refresh, such as AddItem
            // or a capacity change.
            historyAmount = (int)e.Item.Tag;

            foreach (BarButtonItemLink barLink in btComparison.ItemLinks)
            {
                barLink.Item.Down = barLink.Item == e.Item;
            }
        }
        
        private void OnGetNewResultExecute(ICommand command, ref CommandStatus status, object instance)
        {
            profiler.NextResult();
        }

        private void OnRemoveAllHistoryExecute(ICommand _, ref CommandStatus status, object instance)
        {
            RemoveProfilerHistory();
        }

        private void OnGetNewResultUpdate(ICommand command, ref CommandStatus status, object instance)
        {
            // Offered only while the history tree has focus, and enabled exactly when the toolbar
            // button is.
            command.Visible = command.Enabled = btGetNewResult.Enabled && historyTreeView.Focused;
        }

        private void OnRemoveProfilerHistoryExecute(ICommand _, ref CommandStatus status, object instance)
        {
            RemoveSelectedItems();
        }
        private void OnRemoveProfilerHistoryUpdate(ICommand command, ref CommandStatus status, object instance)
        {
            // Tied to tree focus. Without it, the command is hidden and disabled and status is set
            // to Continue, unlike the focused case.
            if (historyTreeView.Focused)
            {
                command.Visible = true;
                command.Enabled = btRemove.Enabled;
            }
            else
            {
                command.Visible = command.Enabled = false;

                status = CommandStatus.Continue;
            }
        }

        private void OnRemoveAllHistoryUpdate(ICommand command, ref CommandStatus status, object instance)
        {
            // Offered only while the tree has focus, and enabled under the same rule as the clear
            // button.
            command.Visible = command.Enabled = historyTreeView.Focused && CanClear();
        }

        private void SelectAll_Update(ICommand command, ref CommandStatus status, object instance)
        {
            // Because && binds tighter than ||, this reads: editor focused, or else the tree is
            // not focused and the current view exists and can select all.
            command.Visible = command.Enabled = (sqlViewer as Control).Focused
                                                 || !historyTreeView.Focused && CurrentElementView != null && CurrentElementView.CanSelectAll;
        }

        protected void Print_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            // Print_Update hides the command when no view is hosted, so CurrentElementView is set
            // here.
            CurrentElementView.Print();
        }

        private void Print_Update(ICommand command, ref CommandStatus status, object instance)
        {
            // Printing needs a hosted profiler view that reports CanPrint. While the message label
            // is shown, the command is hidden.
            command.Visible = CurrentElementView != null;
            command.Enabled = command.Visible && CurrentElementView.CanPrint;
        }

        private void SetProfilable(bool attach)
        {
            if (attach)
            {
                // Called only after a non-null profiler has been assigned.
                profiler.ProfilingModeChanged += new EventHandler(OnProfilingModeChanged);
            }
            else
            {
                if (profiler != null)
                {
                    // The new delegate compares equal to the one attached earlier, since delegate
                    // removal matches by target and method.
                    profiler.ProfilingModeChanged -= new EventHandler(OnProfilingModeChanged);
                }
            }
        }

        private void lbEmptyMessage_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The tag set in RefreshHintLabel turns profiling mode on first. A link without a tag
            // only asks for the next result.
            if (e.Link.Tag != null)
                profiler.IsProfilingModeActive = true;

            profiler.NextResult();
        }

        private void PropertiesControl_SelectedResultChanged(object sender, EventArgs e)
        {
            // Like the status view, this passes only the result chosen in the properties
            // comparison.
            UpdateViewerText(_PropertiesControl.SelectedResult, null);
        }

        private void OnProfilingModeChanged(object sender, EventArgs e)
        {
            // Mode changes alter both the get-new-result availability and the text of the
            // empty-result hint.
            RefreshCommandStatuses();
            RefreshHintLabel();
        }
        #endregion

        #region Overrides
        protected override void OnVisualStyleChanged(IVisualStyleService visualStyleService)
        {
            // The view panel takes the skin's application background so the area around hosted
            // views matches the theme.
            viewPanel.BackColor = visualStyleService.GetColor(SkinColors.Application);

            base.OnVisualStyleChanged(visualStyleService);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (barManager != null)
                {
                    barManager.Dispose();
                }

                // Detaches from the profiler so its ProfilingModeChanged event no longer refers to
                // this control.
                SetProfilable(false);
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Designer layout: the history tree and its toolbar sit in the left panel, and the element
        /// view panel with the description toolbar sits above the SQL editor on the right. The SQL
        /// panel starts hidden. The comparison items carry Tags 1 to 5 that become historyAmount,
        /// and the "no comparison" item starts pressed with Tag 1, matching the field's initial
        /// value. lbEmptyMessage is not added to any container here; PlaceViewOfElement hosts it.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            mainSplitControl = new SplitContainerControl();
            historyTreeView = new DTreeList();
            borderLeft = new BorderControl();
            barDockLeft = new StandaloneBarDockControl();
            contentSplitControl = new CustomSplitContainer();
            viewPanel = new Panel();
            borderRight = new BorderControl();
            barDockRight = new StandaloneBarDockControl();
            barManager = new DBarManager(components);
            historyToolBar = new DBar();
            btGetNewResult = new DBarButtonItem();
            btRemove = new DBarButtonItem();
            btClearHistory = new DBarButtonItem();
            btComparison = new DBarSubItem();
            biInfo = new DBarStaticItem();
            btComparisonNo = new DBarButtonItem();
            btComparisonTwoResults = new DBarButtonItem();
            btComparisonThreeResults = new DBarButtonItem();
            btComparisonFourResults = new DBarButtonItem();
            btComparisonFiveResults = new DBarButtonItem();
            detailToolBar = new DBar();
            lbDescription = new DBarStaticItem();
            showQuery = new DBarCheckItem();
            lbEmptyMessage = new Devart.Shell.Controls.LinkLabel();
            ((ISupportInitialize)(mainSplitControl)).BeginInit();
            mainSplitControl.SuspendLayout();
            ((ISupportInitialize)(historyTreeView)).BeginInit();
            ((ISupportInitialize)(contentSplitControl)).BeginInit();
            contentSplitControl.SuspendLayout();
            ((ISupportInitialize)(barManager)).BeginInit();
            SuspendLayout();
            // 
            // mainSplitControl
            // 
            mainSplitControl.CollapsePanel = SplitCollapsePanel.Panel1;
            mainSplitControl.Dock = DockStyle.Fill;
            mainSplitControl.Location = new System.Drawing.Point(0, 0);
            mainSplitControl.Margin = new Padding(0);
            mainSplitControl.Name = "mainSplitControl";
            // 
            // mainSplitControl.Panel1
            // 
            mainSplitControl.Panel1.Controls.Add(borderLeft);
            mainSplitControl.Panel1.Controls.Add(barDockLeft);
            mainSplitControl.Panel1.MinSize = 50;
            // 
            // mainSplitControl.Panel2
            // 
            mainSplitControl.Panel2.Controls.Add(contentSplitControl);
            mainSplitControl.Size = new Size(1137, 615);
            mainSplitControl.SplitterPosition = 230;
            mainSplitControl.TabIndex = 0;
            // 
            // historyTreeView
            // 
            historyTreeView.BorderStyle = BorderStyles.NoBorder;
            historyTreeView.Dock = DockStyle.Fill;
            historyTreeView.Location = new System.Drawing.Point(0, 30);
            historyTreeView.Name = "historyTreeView";
            historyTreeView.OptionsBehavior.ImmediateEditor = false;
            historyTreeView.OptionsSelection.MultiSelect = true;
            historyTreeView.OptionsSelection.SelectNodesOnRightClick = true;
            historyTreeView.OptionsSelection.EnableAppearanceFocusedCell = false;
            historyTreeView.OptionsSelection.EnableAppearanceFocusedRow = true;
            historyTreeView.OptionsBehavior.Editable = true;
            historyTreeView.OptionsBehavior.KeepSelectedOnClick = false;
            historyTreeView.OptionsMenu.ShowExpandCollapseItems = false;
            historyTreeView.OptionsView.FocusRectStyle = DrawFocusRectStyle.RowFocus;
            historyTreeView.OptionsView.ShowColumns = false;
            historyTreeView.OptionsView.ShowHorzLines = false;
            historyTreeView.OptionsView.ShowIndicator = false;
            historyTreeView.OptionsView.ShowVertLines = false;
            historyTreeView.Size = new Size(226, 581);
            historyTreeView.TabIndex = 0;
            historyTreeView.TreeLineStyle = LineStyle.Percent50;
            historyTreeView.GetStateImage += new GetStateImageEventHandler(historyTreeView_GetStateImage);
            historyTreeView.SelectionChanged += new EventHandler(historyTreeView_SelectionChanged);
            historyTreeView.CustomDrawNodeImages += new CustomDrawNodeImagesEventHandler(historyTreeView_CustomDrawNodeImages);
            historyTreeView.ShowingEditor += new CancelEventHandler(historyTreeView_ShowingEditor);
            historyTreeView.KeyUp += new KeyEventHandler(historyTreeView_KeyUp);
            historyTreeView.MouseUp += new MouseEventHandler(historyTreeView_MouseUp);
            // 
            // borderLeft
            // 
            borderLeft.Controls.Add(historyTreeView);
            borderLeft.Dock = DockStyle.Fill;
            borderLeft.Location = new System.Drawing.Point(0, 29);
            borderLeft.Name = "borderLeft";
            borderLeft.Padding = new Padding(0, 1, 1, 1);
            borderLeft.TabIndex = 2;
            // 
            // barDockLeft
            // 
            barDockLeft.AutoSize = true;
            barDockLeft.CausesValidation = false;
            barDockLeft.Dock = DockStyle.Top;
            barDockLeft.Location = new System.Drawing.Point(0, 0);
            barDockLeft.Margin = new Padding(0);
            barDockLeft.Name = "barDockLeft";
            barDockLeft.Size = new Size(226, 29);
            // 
            // contentSplitControl
            // 
            contentSplitControl.CollapsePanel = SplitCollapsePanel.Panel2;
            contentSplitControl.Dock = DockStyle.Fill;
            contentSplitControl.Horizontal = false;
            contentSplitControl.Location = new System.Drawing.Point(0, 0);
            contentSplitControl.Margin = new Padding(0);
            contentSplitControl.Name = "contentSplitControl";
            // 
            // contentSplitControl.Panel1
            // 
            contentSplitControl.Panel1.Controls.Add(borderRight);
            contentSplitControl.Panel1.Controls.Add(barDockRight);
            // 
            // contentSplitControl.Panel2
            // 
            contentSplitControl.Panel2.BorderStyle = BorderStyles.Default;
            contentSplitControl.PanelVisibility = SplitPanelVisibility.Panel1;
            contentSplitControl.Size = new Size(902, 615);
            contentSplitControl.SplitRatio = 0.5F;
            contentSplitControl.SplitterPosition = 308;
            contentSplitControl.TabIndex = 1;
            contentSplitControl.TabStop = true;
            contentSplitControl.SplitGroupPanelCollapsed += new SplitGroupPanelCollapsedEventHandler(contentSplitControl_SplitGroupPanelCollapsed);
            // 
            // viewPanel
            // 
            viewPanel.Dock = DockStyle.Fill;
            viewPanel.Location = new System.Drawing.Point(0, 30);
            viewPanel.Margin = new Padding(0);
            viewPanel.Name = "viewPanel";
            viewPanel.Size = new Size(898, 581);
            viewPanel.TabIndex = 2;
            // 
            // borderRight
            // 
            borderRight.Controls.Add(viewPanel);
            borderRight.Dock = DockStyle.Fill;
            borderRight.Location = new System.Drawing.Point(0, 29);
            borderRight.Name = "borderRight";
            borderRight.Padding = new Padding(1, 1, 0, 1);
            borderRight.TabIndex = 4;
            // 
            // barDockRight
            // 
            barDockRight.AutoSize = true;
            barDockRight.CausesValidation = false;
            barDockRight.Dock = DockStyle.Top;
            barDockRight.Location = new System.Drawing.Point(0, 0);
            barDockRight.Margin = new Padding(0);
            barDockRight.Name = "barDockRight";
            barDockRight.Size = new Size(898, 29);
            // 
            // barManager
            // 
            barManager.AllowCustomization = false;
            barManager.AllowMoveBarOnToolbar = false;
            barManager.AllowQuickCustomization = false;
            barManager.AllowShowToolbarsPopup = false;
            barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            historyToolBar,
            detailToolBar});
            barManager.DockControls.Add(barDockLeft);
            barManager.DockControls.Add(barDockRight);
            barManager.Form = this;
            barManager.Items.AddRange(new BarItem[] {
            btGetNewResult,
            btRemove,
            btClearHistory,
            btComparison,
            btComparisonNo,
            btComparisonTwoResults,
            btComparisonThreeResults,
            btComparisonFourResults,
            btComparisonFiveResults,
            lbDescription,
            showQuery,
            biInfo});
            barManager.MaxItemId = 12;
            // 
            // historyToolBar
            // 
            historyToolBar.BarName = "HistoryToolBar";
            historyToolBar.CanDockStyle = BarCanDockStyle.Standalone;
            historyToolBar.DockCol = 0;
            historyToolBar.DockRow = 0;
            historyToolBar.DockStyle = BarDockStyle.Standalone;
            historyToolBar.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
            new LinkPersistInfo(btGetNewResult),
            new LinkPersistInfo(btRemove),
            new LinkPersistInfo(btClearHistory),
            new LinkPersistInfo(btComparison, true),
            new LinkPersistInfo(biInfo)});
            historyToolBar.OptionsBar.AllowQuickCustomization = false;
            historyToolBar.OptionsBar.DisableClose = true;
            historyToolBar.OptionsBar.DisableCustomization = true;
            historyToolBar.OptionsBar.DrawDragBorder = false;
            historyToolBar.OptionsBar.UseWholeRow = true;
            historyToolBar.StandaloneBarDockControl = barDockLeft;
            // 
            // btGetNewResult
            // 
            btGetNewResult.Hint = "Get New Results";
            btGetNewResult.Id = 0;
            btGetNewResult.Name = "btGetNewResult";
            btGetNewResult.ItemClick += new ItemClickEventHandler(btGetNewResult_ItemClick);
            // 
            // btRemove
            // 
            btRemove.Hint = "Remove Results";
            btRemove.Id = 1;
            btRemove.Name = "btRemove";
            btRemove.ItemClick += new ItemClickEventHandler(btRemove_ItemClick);
            // 
            // btClearHistory
            // 
            btClearHistory.Hint = "Clear History";
            btClearHistory.Id = 2;
            btClearHistory.Name = "btClearHistory";
            btClearHistory.ItemClick += new ItemClickEventHandler(btClearHistory_ItemClick);
            // 
            // btComparison
            // 
            btComparison.Hint = @"Sets the auto selection of the ""non batch"" query profiling results for comparison. The automatic selection always works for batch queries and is equal to 100 (maximum) profiling results.";
            btComparison.Id = 3;
            btComparison.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
            new LinkPersistInfo(btComparisonNo),
            new LinkPersistInfo(btComparisonTwoResults),
            new LinkPersistInfo(btComparisonThreeResults),
            new LinkPersistInfo(btComparisonFourResults),
            new LinkPersistInfo(btComparisonFiveResults)});
            btComparison.Name = "btComparison";
            btComparison.PaintStyle = BarItemPaintStyle.CaptionGlyph;
            // 
            // biInfo
            // 
            biInfo.Id = 9;
            biInfo.Name = "biInfo";
            biInfo.Border = BorderStyles.NoBorder;
            biInfo.Alignment = BarItemLinkAlignment.Right;
            biInfo.PaintStyle = BarItemPaintStyle.CaptionInMenu;
            // 
            // btComparisonNo
            // 
            btComparisonNo.ButtonStyle = BarButtonStyle.Check;
            btComparisonNo.Caption = "Not compare";
            btComparisonNo.Down = true;
            btComparisonNo.Id = 4;
            btComparisonNo.Name = "btComparisonNo";
            btComparisonNo.PaintStyle = BarItemPaintStyle.Caption;
            btComparisonNo.Tag = 1;
            btComparisonNo.ItemClick += new ItemClickEventHandler(btComparison_ItemClick);
            // 
            // btComparisonTwoResults
            // 
            btComparisonTwoResults.ButtonStyle = BarButtonStyle.Check;
            btComparisonTwoResults.Caption = "Compare last two results";
            btComparisonTwoResults.Id = 5;
            btComparisonTwoResults.Name = "btComparisonTwoResults";
            btComparisonTwoResults.PaintStyle = BarItemPaintStyle.Caption;
            btComparisonTwoResults.Tag = 2;
            btComparisonTwoResults.ItemClick += new ItemClickEventHandler(btComparison_ItemClick);
            // 
            // btComparisonThreeResults
            // 
            btComparisonThreeResults.ButtonStyle = BarButtonStyle.Check;
            btComparisonThreeResults.Caption = "Compare last three results";
            btComparisonThreeResults.Id = 6;
            btComparisonThreeResults.Name = "btComparisonThreeResults";
            btComparisonThreeResults.PaintStyle = BarItemPaintStyle.Caption;
            btComparisonThreeResults.Tag = 3;
            btComparisonThreeResults.ItemClick += new ItemClickEventHandler(btComparison_ItemClick);
            // 
            // btComparisonFourResults
            // 
            btComparisonFourResults.ButtonStyle = BarButtonStyle.Check;
            btComparisonFourResults.Caption = "Compare last four results";
            btComparisonFourResults.Id = 7;
            btComparisonFourResults.Name = "btComparisonFourResults";
            btComparisonFourResults.PaintStyle = BarItemPaintStyle.Caption;
            btComparisonFourResults.Tag = 4;
            btComparisonFourResults.ItemClick += new ItemClickEventHandler(btComparison_ItemClick);
            // 
            // btComparisonFiveResults
            // 
            btComparisonFiveResults.ButtonStyle = BarButtonStyle.Check;
            btComparisonFiveResults.Caption = "Compare last five results";
            btComparisonFiveResults.Id = 8;
            btComparisonFiveResults.Name = "btComparisonFiveResults";
            btComparisonFiveResults.PaintStyle = BarItemPaintStyle.Caption;
            btComparisonFiveResults.Tag = 5;
            btComparisonFiveResults.ItemClick += new ItemClickEventHandler(btComparison_ItemClick);
            // 
            // detailToolBar
            // 
            detailToolBar.BarName = "DetailToolBar";
            detailToolBar.CanDockStyle = BarCanDockStyle.Standalone;
            detailToolBar.DockCol = 0;
            detailToolBar.DockRow = 0;
            detailToolBar.DockStyle = BarDockStyle.Standalone;
            detailToolBar.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
            new LinkPersistInfo(lbDescription),
            new LinkPersistInfo(showQuery)});
            detailToolBar.OptionsBar.AllowQuickCustomization = false;
            detailToolBar.OptionsBar.DisableClose = true;
            detailToolBar.OptionsBar.DisableCustomization = true;
            detailToolBar.OptionsBar.DrawDragBorder = false;
            detailToolBar.OptionsBar.UseWholeRow = true;
            detailToolBar.StandaloneBarDockControl = barDockRight;
            // 
            // lbDescription
            // 
            lbDescription.AllowHtmlText = DefaultBoolean.True;
            lbDescription.Border = BorderStyles.NoBorder;
            lbDescription.Id = 9;
            lbDescription.Name = "lbDescription";
            lbDescription.TextAlignment = System.Drawing.StringAlignment.Near;
            // 
            // showQuery
            // 
            showQuery.Alignment = BarItemLinkAlignment.Right;
            showQuery.Caption = "SQL Query";
            showQuery.Hint = "Show SQL Query viewer";
            showQuery.Id = 11;
            showQuery.Name = "btnSqlQuery";
            showQuery.PaintStyle = BarItemPaintStyle.CaptionGlyph;
            showQuery.CheckedChanged += new ItemClickEventHandler(showQuery_ItemClick);
            // 
            // lbEmptyMessage
            // 
            lbEmptyMessage.Dock = DockStyle.Fill;
            lbEmptyMessage.Location = new System.Drawing.Point(0, 0);
            lbEmptyMessage.Name = "lbEmptyMessage";
            lbEmptyMessage.Size = new Size(100, 23);
            lbEmptyMessage.TabIndex = 0;
            lbEmptyMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            lbEmptyMessage.LinkClicked += new LinkLabelLinkClickedEventHandler(lbEmptyMessage_LinkClicked);
            // 
            // SqlProfilerControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(mainSplitControl);
            Name = "SqlProfilerControl";
            Size = new Size(1137, 635);
            ((ISupportInitialize)(mainSplitControl)).EndInit();
            mainSplitControl.ResumeLayout(false);
            ((ISupportInitialize)(historyTreeView)).EndInit();
            ((ISupportInitialize)(contentSplitControl)).EndInit();
            contentSplitControl.ResumeLayout(false);
            ((ISupportInitialize)(barManager)).EndInit();
            ResumeLayout(false);

        }
        #endregion


        /// <summary>
        /// Must run after InitializeComponent. It replaces the designer's literal hints and
        /// captions with localized resources.
        /// </summary>
        private void InitializeResources()
        {
            btGetNewResult.Hint = QueryProfilerRes.SqlProfilerControl_btGetNewResult_Hint;
            btRemove.Hint = QueryProfilerRes.SqlProfilerControl_btRemove_Hint;
            btClearHistory.Hint = QueryProfilerRes.SqlProfilerControl_btClearHistory_Hint;
            btComparisonNo.Caption = QueryProfilerRes.SqlProfilerControl_btComparisonNo_Caption;
            btComparisonTwoResults.Caption = QueryProfilerRes.SqlProfilerControl_btComparisonTwoResults_Caption;
            btComparisonThreeResults.Caption = QueryProfilerRes.SqlProfilerControl_btComparisonThreeResults_Caption;
            btComparisonFourResults.Caption = QueryProfilerRes.SqlProfilerControl_btComparisonFourResults_Caption;
            btComparisonFiveResults.Caption = QueryProfilerRes.SqlProfilerControl_btComparisonFiveResults_Caption;

            showQuery.Caption = QueryProfilerRes.SqlProfilerControl_btnSqlQuery_Caption;
            showQuery.Hint = QueryProfilerRes.SqlProfilerControl_btnSqlQuery_Hint;
            btComparison.Hint = QueryProfilerRes.SqlProfilerControl_btComparison_Hint;
        }


        public virtual string GetDescription(IQueryProfilerElement element, object data)
        {
            // Empty in the base class.
            return String.Empty;
        }

        public virtual int GetImageIndex(ProfilerElementType elementType, object data)
        {
            // Only execution plans get an image index in the base class; every other type returns
            // -1.
            if (elementType == ProfilerElementType.ExecutionPlan)
            {
                return ServiceManager.Images.GetImageIndex(1009);
            }
            return -1;
        }


        public string GetTitle(IQueryProfilerElement element)
        {
            // History entries use their own display name. Child elements are named from their
            // type, with a tag taken from the parent entry, which is null in the base class or
            // when the parent is not a history entry.
            var he = element as ProfilerHistoryElement;
            if (he != null)
                return GetHistoryElementName(he);

            he = element.Parent as ProfilerHistoryElement;
            object tag = he != null ? GetElementTag(he) : null;
            return GetElementNodeName(element, tag);
        }

        protected virtual string GetElementNodeName(IQueryProfilerElement element, object tag = null)
        {
            switch (element.ElementType)
            {
                case ProfilerElementType.ExecutionPlan:
                    return ProviderSR.ProfilerNodeNamePlan;
                case ProfilerElementType.RequestStatement:
                    // Statements are shown as condensed one-line text; see GetQueryElementName.
                    return GetQueryElementName(element.Name);
                case ProfilerElementType.Status:
                    return ProviderSR.ProfilerNodeNameStatus;
                case ProfilerElementType.ProfilingInfo:
                    return ProviderSR.ProfilerRootNodeName;
            }
            // Types without a case, including ProfilerProperties, get an empty name here. History
            // entries are named through GetTitle's first branch instead.
            return string.Empty;
        }

        protected virtual object GetElementTag(IQueryProfilerElement element)
        {
            return null;
        }


        public virtual string GetHistoryElementName(ProfilerHistoryElement historyElement)
        {
            if (string.IsNullOrEmpty(historyElement.DisplayName))
            {
                // Without a display name, the date is shown with the duration rounded up to
                // milliseconds. For example, 1.23456 gives Ceiling(1234.56)/1000 = 1.235, shown as
                // "date (1.235s)". A duration of zero or less shows only the date.
                return historyElement.Duration > 0 ? string.Format(CultureInfo.CurrentCulture, @"{0} ({1}s)", SqlProfiler.ConvertDateToString(historyElement.Date), Math.Ceiling(historyElement.Duration * 1000) / 1000D) : SqlProfiler.ConvertDateToString(historyElement.Date);
            }

            return historyElement.DisplayName;
        }

        bool ITreeNodeToolTipProvider.IsRowOriented
        {
            get { return true; }
        }

        ToolTipModel ITreeNodeToolTipProvider.GetToolTip(ISelectionElement element, DTreeList treeList, TreeListColumn column)
        {
            // Assumes every tree record is a SqlProfilerHistory.TreeListData. Only statement nodes
            // get a tooltip.
            var profilerElement = ((SqlProfilerHistory.TreeListData)element.Data).Element;

            if (profilerElement.ElementType != ProfilerElementType.RequestStatement)
                return null;

            return GetQueryElementToolTip(profilerElement);
        }


        protected virtual ToolTipModel GetQueryElementToolTip(IQueryProfilerElement element)
        {
            // The tooltip carries the full statement text, not the 150-character condensed name,
            // under a title taken from the element's data.
            return new ToolTipModel
            {
                Title = (element.Data)?.ToString(),
                Text = element.Name,
                MaxWidth = 1000
            };
        }

        #region Protected

        protected IList<IQueryProfilerElement> ProfilerHistory
        {
            // Exposes the live collection, so changes made through it skip the refresh done by
            // AddItem and ShowItem.
            get { return profilerHistory; }
        }

        protected IQueryProfilerElement GetFocusedElement()
        {
            return GetProfilerElement(historyTreeView.FocusedNode);
        }

        protected static IEnumerable<T> GetElementsData<T>(IEnumerable<IQueryProfilerElement> elements) where T : class
        {
            // Evaluated lazily, and elements whose data is not a T are skipped.
            foreach (IQueryProfilerElement element in elements)
            {
                T data = element.Data as T;
                if (data != null)
                    yield return data;
            }
        }

        protected static List<IQueryProfilerElement> GetNodesElements(ICollection<TreeListNode> nodes, bool needSort, bool historyOnly)
        {
            // Sorting by NodeComparer groups each node right beside its history entry. That
            // matters because the duplicate check below only compares with the previous element.
            if (needSort && nodes.Count > 1)
            {
                var ns = new List<TreeListNode>(nodes);
                ns.Sort(new NodeComparer());
                nodes = ns;
            }

            var elements = new List<IQueryProfilerElement>(nodes.Count);

            IQueryProfilerElement lastSelectedElement = null;
            foreach (TreeListNode node in nodes)
            {
                TreeListNode nd = node;
                // With historyOnly, nodes below level 1 are lifted to their level-1 ancestor, the
                // history entry. For example, selecting entry A, A's plan and B's status gives A,
                // A, B, which reduces to A, B.
                if (historyOnly && nd.Level > 1)
                    nd = NodeComparer.GetNodeParent(nd, nd.Level - 1);

                IQueryProfilerElement currentSelectedElement = GetProfilerElement(nd);
                if (currentSelectedElement != null)
                {
                    // Allow adding the different elements. If the elements are equal, only history elements should be added.
                    if (!historyOnly || currentSelectedElement != lastSelectedElement)
                    {
                        elements.Add(currentSelectedElement);

                        lastSelectedElement = currentSelectedElement;
                    }
                }
            }
            return elements;
        }

        protected static IQueryProfilerElement GetProfilerElement(TreeListNode node)
        {
            // The level-0 root node has no profiler element. Records that are not TreeListData
            // also give null.
            if (node == null || node.Level == 0)
                return null;

            SqlProfilerHistory.TreeListData nodeData = node.TreeList.GetDataRecordByNode(node) as SqlProfilerHistory.TreeListData;
            return nodeData == null ? null : nodeData.Element;
        }

        protected virtual int GetProfilerHistoryNodeImageId(ProfilerHistoryElement element)
        {
            // Image id for history entry nodes, which subclasses can override.
            return 2105;
        }

        protected string GetQueryElementName(string queryText)
        {
            if (String.IsNullOrEmpty(queryText))
                return queryText;

            string text = Regex.Replace(queryText, @"[\t\r\n]|(--[^\r\n]*)|(/\*[\w\W]*?(?=\*/)\*/)", " ", RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant);
            text = Regex.Replace(text, @"[\s]+", " ", RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant).Trim();
            // Text is cut to 150 characters and trailing dots are removed before "..." is added,
            // so the result is at most 153 characters. Null or empty input is returned unchanged.
            if (text.Length > 150)
                text = text.Substring(0, 150).TrimEnd('.') + "...";

            return text;
        }

        protected IList<IQueryProfilerElement> GetSelectedElements(bool needSort, bool historyOnly)
        {
            // Reads the tree's current multi-selection; the two flags are passed to
            // GetNodesElements.
            return GetNodesElements(Algorithms.TypedAs<TreeListNode>(historyTreeView.Selection), needSort, historyOnly);
        }

        protected Image GetTreeElementImage(IQueryProfilerElement element)
        {
            int imageId = GetTreeElementImageId(element);
            // Elements with a warning request the image through the overload with an extra
            // argument, the same one historyTreeView_CustomDrawNodeImages uses.
            if (!element.HasWarning)
                return ServiceManager.Images.GetImage(imageId, SkinColors.TreeView);

            return ServiceManager.Images.GetImage(imageId, 45, SkinColors.TreeView);
        }

        protected virtual int GetTreeElementImageId(IQueryProfilerElement element)
        {
            // Plans get their own image id. All other element types share one default in the base
            // class.
            if (element.ElementType == ProfilerElementType.ExecutionPlan)
                return 2100;

            return 1009;
        }
        #endregion

        #region Private

	    private void RefreshElementInfo(bool needSort)
        {
            IProfilerElementView resultControl = null;
            var selection = GetSelectedElements(needSort, false);
            // There are three cases: comparable results go to the comparison views, other
            // multi-selections use GetViewForElements, and anything else shows a single element.
            // In both multi-result branches the SQL panel is collapsed if it is showing.
            if (AreCompareResults(selection))
            {
                resultControl = GetResultControl(selection[0].ElementType);
                if (resultControl != null)
                {
                    ShowCompareInfo(selection);

                    CurrentElementView = resultControl;
                    if (contentSplitControl.Panel2.Visible)
                    {
                        contentSplitControl.SetPanelCollapsed(true);
                    }
                }
            }
            else if (selection.Count > 1)
            {
                resultControl = GetViewForElements(selection);
                if (resultControl != null)
                {
                	PlaceViewOfElement(resultControl as Control, false);
                	ShowCompareInfo(selection);
                    if (contentSplitControl.Panel2.Visible)
                    {
                        contentSplitControl.SetPanelCollapsed(true);
                    }
                }
            }

            if (resultControl == null)
            {
                // A user-driven refresh (needSort true) shows the focused node. A programmatic
                // refresh shows the first selected element in tree order, which
                // HistoryTreeViewSelectionSet also focuses.
                var element = needSort ? GetProfilerElement(historyTreeView.FocusedNode) : selection.FirstOrDefault();
                if (element != null)
                {
                    ShowInfo(GetParentHistoryElement(element), element);
                }
            }
        }

        private bool CanRemove()
        {
			// Also false when any selected node has no element. For example, selecting the root
			// node blocks removal.
			if (updateCount > 0 || ReadOnly || historyTreeView.Selection.Count == 0) 
				return false;

			foreach (TreeListNode item in historyTreeView.Selection)
			{
				if (GetProfilerElement(item) == null)
					return false;
			}

			return true;
        }

        private bool CanClear()
        {
            // Clearing needs no BeginUpdate in progress, edit rights, and at least one stored
            // entry.
            return updateCount == 0 && !ReadOnly && profilerHistory.Count > 0;
        }

        private void RefreshCommand(bool needSort)
        {
            // Toolbar states are refreshed before the right pane, since showing an element does
            // not affect them.
            RefreshCommandStatuses();
            RefreshElementInfo(needSort);
        }

        private void RemoveProfilerHistory()
        {
            // The whole history is cleared only after the user confirms. The control then returns
            // to the default node type, or to the hint message when nothing is left.
            if (ServiceManager.Messages.AskQuestion(this, CommonServicesSR.ProfilerHistoryRemoveAllQuestionText))
            {
                profilerHistory.Clear();
                RefreshHistory(DefaultProfileElementType, false);
            }
        }

		/// <summary>
		/// Starts from the root's first history entry and collects its nodes of the requested type,
		/// up to 10. If there are none, it takes the entry's first child. With auto-compare and
		/// exactly one match, same-type nodes from later entries are added until historyAmount is
		/// reached. If nothing is found, the entry itself is returned.
		/// </summary>
		private IList<TreeListNode> GetAllItemsTreeViewPath(ProfilerElementType resultType, bool applyAmount)
		{
		    TreeListNode rootNode = historyTreeView.Nodes[0];
            TreeListNode node = rootNode.Nodes.Count > 0 ? rootNode.Nodes[0] : null;

			if (node == null)
				return null;

			var resultNodes = new List<TreeListNode>();

			FindNodesByResultType(resultType, node, resultNodes);

            if (resultNodes.Count == 0 && node.Nodes != null && node.Nodes.Count > 0)
                resultNodes.Add(node.Nodes[0]);

			if (applyAmount && resultNodes.Count == 1)
            {
                // Example: historyAmount 3 with type Status gives the first entry's status node
                // plus status nodes from the next entries, for three nodes in total.
                var historyNodes = GetNodesOfResults(resultType);
                if (historyNodes != null)
                {
                    foreach (TreeListNode historyNode in historyNodes)
                    {
                        if (resultNodes.Count == historyAmount)
                            break;
                        resultNodes.Add(historyNode);
                    }
                }
			}
		    if (resultNodes.Count == 0)
                resultNodes.Add(node);

			return resultNodes;
		}

		private IList<TreeListNode> GetNodesOfResults(ProfilerElementType resultType)
		{
			// Number of extra nodes needed beyond the first entry's. historyAmount 1 gives 0, so
			// no extra nodes are searched for and null is returned.
			var fc = historyAmount - 1;

			if (fc <= 0)
				return null;

			var resultNodes = new List<TreeListNode>(fc);

            TreeListNode resultHistoryNode = historyTreeView.Nodes[0];
            // Index 0 is skipped, since GetAllItemsTreeViewPath has already taken that entry's
            // node. Entries without a node of the type add nothing and the scan moves on.
            for (int i = 1; i < resultHistoryNode.Nodes.Count; i++)
            {
                TreeListNode statementNode = resultHistoryNode.Nodes[i];
                var oldCount = resultNodes.Count;
                FindNodesByResultType(resultType, statementNode, resultNodes);
                //The types of nodes must be one level to every element, if not, we should not take this result.
                if (resultNodes.Count - oldCount > 1)
                    return null;
                if (resultNodes.Count == fc)
                    break;
            }
			return resultNodes;
		}

        /// <summary>
        /// Depth-first, visiting a node before its children. The limit of 10 counts everything
        /// already in resultNodes, including nodes passed in by the caller.
        /// </summary>
        private void FindNodesByResultType(ProfilerElementType resultType, TreeListNode node, List<TreeListNode> resultNodes)
		{
			if (resultNodes.Count == 10)
				return;

	        IQueryProfilerElement element = GetProfilerElement(node);
            if (element != null && element.ElementType == resultType)
                resultNodes.Add(node);

			foreach (TreeListNode subnode in node.Nodes)
			{
                FindNodesByResultType(resultType, subnode, resultNodes);
				if (resultNodes.Count == 10)
					return;
			}
		}

        private void InitializeHistoryTree()
        {
            // The collection gets this control as its argument, is bound as the tree's data
            // source, and is shown through a single visible column.
            profilerHistory = new SqlProfilerHistory(this);
            historyTreeView.DataSource = profilerHistory;
            historyTreeView.ToolTipProvider = this;
            historyTreeView.StateImageList = ServiceManager.Images.ImageList;
            historyTreeView.Columns.Add().Visible = true;
        }

        private void RemoveSelectedItems()
        {
            if (CanRemove() && ServiceManager.Messages.AskQuestion(null, ProviderSR.AskRemoveProfilingResults))
            {
                // Selected nodes are turned into their history entries, sorted and with adjacent
                // duplicates removed, so a selected child removes its whole entry.
                var selection = GetSelectedElements(true, true);

                int itemIndex = 0;
                // Navigate bottom up through collection and remove selected items.
                for (int i = profilerHistory.Count - 1; itemIndex < selection.Count; i--)
                {
                    // i goes down every iteration, while itemIndex moves forward only when the
                    // entry at i is the next selected element. Matched entries are removed in that
                    // order.
                    if (ReferenceEquals(profilerHistory[i], selection[itemIndex]))
                    {
                        profilerHistory.RemoveAt(i);
                        itemIndex++;
                    }
                }
                RefreshHistory(DefaultProfileElementType, false);
            }
        }

        private void ChangeHistorySelectionRange(ProfilerElementType elementType, bool allowAutoCompare)
        {
            // Auto-compare can add nodes from earlier entries. If the result cannot be shown
            // together, it is reduced to the first node.
            IList<TreeListNode> selectedNodeList = GetAllItemsTreeViewPath(elementType, allowAutoCompare);

            if (selectedNodeList == null || selectedNodeList.Count == 0)
                return;

            if (!ValidateMultiSelection(GetNodesElements(selectedNodeList, false, false)))
                selectedNodeList = new List<TreeListNode>(1) { selectedNodeList[0] };

            HistoryTreeViewSelectionSet(selectedNodeList);
        }

        private void HistoryTreeViewSelectionSet(IEnumerable<TreeListNode> selectedNodeList)
        {
            // The update is batched so that clearing and reselecting does not redraw the tree node
            // by node.
            historyTreeView.BeginUpdate();
            try
            {
                historyTreeView.Selection.Clear();
                TreeListNode lastNode = null;
                foreach (TreeListNode n in selectedNodeList)
                {
                    if (lastNode == null)
                        lastNode = n;
                    n.Selected = true;
                }
                // The first node in the list gets focus, which is the one RefreshElementInfo shows
                // for a programmatic single selection.
                historyTreeView.SetFocusedNode(lastNode);
            }
            finally
            {
                historyTreeView.EndUpdate();
            }
        }

        private void OnRenameProfilerElementExecute(ICommand _, ref CommandStatus status, object instance)
        {
            // Opens the inline editor. historyTreeView_ShowingEditor cancels it for anything but a
            // history entry or while read-only.
            historyTreeView.ShowEditor();
        }
        private void OnRenameProfilerElementUpdate(ICommand command, ref CommandStatus status, object instance)
        {
			// Claims the command only for an editable history entry. Otherwise it sets status to
			// Continue and leaves the command's visibility unchanged.
			if (!ReadOnly && GetProfilerElement(historyTreeView.FocusedNode) is ProfilerHistoryElement)
			{
				command.Visible = command.Enabled = true;
			}
			else
			{
				status = CommandStatus.Continue;
			}
        }

        /// <summary>
        /// For elements with a warning, the warning variant of the image is drawn over the normal
        /// state image, and default drawing is suppressed.
        /// </summary>
        private void historyTreeView_CustomDrawNodeImages(object sender, CustomDrawNodeImagesEventArgs e)
        {
            IQueryProfilerElement element = GetProfilerElement(e.Node);
            if (element == null || !element.HasWarning)
                return;

            Image image = ServiceManager.Images.GetImage(GetTreeElementImageId(element), 45, SkinColors.TreeView);

            e.Graphics.DrawImage(image, e.StateImageLocation);
            e.Handled = true;
        }

        private void historyTreeView_GetStateImage(object sender, GetStateImageEventArgs e)
        {
            int iconId;
            // The root node gets a fixed icon. History entries take their icon from the
            // overridable GetProfilerHistoryNodeImageId, and other nodes from
            // GetTreeElementImageId.
            if (e.Node.Level == 0)
                iconId = 2106;
            else
            {
                IQueryProfilerElement element = GetProfilerElement(e.Node);
                if (element.ElementType == ProfilerElementType.ProfilerProperties)
                    iconId = GetProfilerHistoryNodeImageId((ProfilerHistoryElement)element);
                else
                    iconId = GetTreeElementImageId(element);
            }
            e.NodeImageIndex = ServiceManager.Images.GetImageIndex(iconId, SkinColors.TreeView);
        }

        private void historyTreeView_KeyUp(object sender, KeyEventArgs e)
        {
            // The context-menu key opens the profiler popup just below the focused row's first
            // cell, since there is no mouse position to use.
            if (e.KeyCode == Keys.Apps)
            {
                TreeListNode n = historyTreeView.FocusedNode;
                if (n != null)
                {
                    CellInfo c = historyTreeView.ViewInfo.RowsInfo[n].Cells[0];
                    var pc = historyTreeView.PointToScreen(new System.Drawing.Point(c.Bounds.Left, c.Bounds.Bottom));

                    ServiceManager.CommandBars.ShowPopup("PopupQueryProfiler", pc, this);
                }
            }
        }

        private void historyTreeView_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // A right click on a cell focuses that node first, so the popup's commands act on
                // it. Clicks elsewhere keep the current focus.
                TreeListHitInfo hi = historyTreeView.CalcHitInfo(e.Location);
                if (hi.HitInfoType == HitInfoType.Cell)
                    historyTreeView.SetFocusedNode(hi.Node);
                ServiceManager.CommandBars.ShowPopup("PopupQueryProfiler", Cursor.Position, this);
            }
        }

        private void historyTreeView_SelectionChanged(object sender, EventArgs e)
        {
            if (!isLocking)
            {
                // Only user-driven changes get here, because isLocking is set during programmatic
                // refreshes. needSort true makes the focused node the one shown.
                RefreshCommand(true);
            }
        }

        private void historyTreeView_ShowingEditor(object sender, CancelEventArgs e)
        {
            // Only history entries can be renamed, and only when the control is not read-only.
            e.Cancel = ReadOnly || !(GetProfilerElement(historyTreeView.FocusedNode) is ProfilerHistoryElement);
        }
        #endregion

        /// <summary>
        /// Gives the screen point under the bottom-left corner of a grid's focused cell. The grid's
        /// main view must be a GridView, or the cast throws.
        /// </summary>
        public static Point GetCellBottomLeftPoint(CustomGridControl grid)
        {
            var view = (GridView)grid.MainView;
            Rectangle bounds = ((GridViewInfo)view.GetViewInfo()).GetGridCellInfo(view.FocusedRowHandle, view.FocusedColumn).Bounds;
            var pt = new Point(bounds.Left, bounds.Bottom);
            return grid.PointToScreen(pt);
        }

        internal class NodeComparer : IComparer<TreeListNode>
        {
            public int Compare(TreeListNode x, TreeListNode y)
            {
                // Nodes on different levels are compared through the deeper node's ancestor on the
                // shallower node's level. For example, a level-2 node is compared with a level-1
                // node by its level-1 parent's Id, so a child ties with its own history entry.
                int levelDiff = x.Level - y.Level;
                if (levelDiff > 0)
                    x = GetNodeParent(x, levelDiff);
                else if (levelDiff < 0)
                    y = GetNodeParent(y, -levelDiff);

                return x.Id - y.Id;
            }

            public static TreeListNode GetNodeParent(TreeListNode node, int levelCount)
            {
                TreeListNode parent = node;
                // Walks up levelCount parents, and a count of zero returns the node itself. The
                // caller must not ask for more levels than the node has.
                while (--levelCount >= 0)
                    parent = parent.ParentNode;

                return parent;
            }
        }
    }
}
