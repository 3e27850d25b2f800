/*
 * Shows profiling results as a history tree and displays the view for whatever nodes are selected.
 * Each result added to the history becomes a node at the top of a single root, with its profiler
 * elements as child nodes. SqlProfilerHistory events (ElementAdded, ElementRemoved, ListCleared)
 * drive changes to the tree. Tree selection events go through ShowViewOfSelectedProfilerElement,
 * which puts a plan, properties, status or subclass view into the data panel and puts the SQL text
 * into a read-only editor below it. Several comparable selected nodes produce a comparison view,
 * and a new result can join earlier selections up to MaxCountOfAutomaticallySelectedNodes.
 * Document must be set before most actions, and Factory must be set before XML load or save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;
using Crownwood.DotNetMagic.Controls;
using DevExpress.Data;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Devart.Shell;
using Devart.Shell.Common.Document;
using Devart.Shell.Controls;
using Devart.SytaTor.Utils;
using DevExpress.XtraGrid.Views.Grid;
using CommandHandler = Devart.Shell.CommandHandler;
using NodeEventArgs = Crownwood.DotNetMagic.Controls.NodeEventArgs;

namespace Devart.SytaTor {
	public partial class SqlProfilerControl : ToolWindowControl, IDocumentViewControl, IClipboardUser {

		#region constants
		/// <summary>
		/// Filled with the formatted date and the duration in seconds rounded up to three decimals;
		/// see GetHistoryElementName.
		/// </summary>
		public const string HeaderDurationFormat = "{0} ({1}s)";
		/// <summary>
		/// Passed to ControlsPlacer when it lays out the message panel's link label.
		/// </summary>
		private const int EmptyProfilerMessageWordSpacing = 0;
		/// <summary>
		/// Key for finding the hint panel among this control's children, so AddOrRemoveInfoPanel
		/// can tell whether it is present.
		/// </summary>
		private const string InfoPanelName = "infoPanel";
		#endregion

		#region private fields

		#region PropertiesDescriptions
		/// <summary>
		/// Shared by all instances and filled once, on the first read of PropertiesDescriptions.
		/// </summary>
		private static Dictionary<string, string> propertiesDescriptions;
		#endregion
		#region Data
		private SqlDocument document;
		private int sqlViewerHeight;
		private int historyRestoreWidth;
		private IDatabaseProviderObjectFactory factory;
		private ExecutionPlanControl planControl;
		private ProfilerPropertiesControl propertiesControl;
		private SqlProfilerStatusControl statusControl;
		/// <summary>
		/// Node whose font was last made bold. Its element type is also what
		/// GetNodesToSelectAutomatically looks for in a new result. ClearAllHistory resets it.
		/// </summary>
		private Node lastSelectedNode;
		/// <summary>
		/// Holds results oldest first, while the tree shows them newest first.
		/// history_ElementRemoved relies on this when it maps indexes.
		/// </summary>
		private SqlProfilerHistory history = new SqlProfilerHistory();
		/// <summary>
		/// Applied to every view placed by PlaceViewOfElement, leaving a one-pixel gap at the top.
		/// </summary>
		private Padding dataControlPadding = new Padding(0, 1, 0, 0);
		/// <summary>
		/// Backing field of Modified. LoadFromXml writes it directly so that loading does not raise
		/// Changed.
		/// </summary>
		private bool modified;
		/// <summary>
		/// Set when a run started from this control turned profiling mode on; profiler_Done turns
		/// the mode back off and clears this flag.
		/// </summary>
		private bool isNeedToResetDocumentProfiling = false;
		/// <summary>
		/// True right after a label edit is committed, so the Enter key that ended the edit is not
		/// also taken as a request to move focus. Most mouse, key and focus events reset it.
		/// </summary>
		private bool labelEdited = false;
		/// <summary>
		/// The comparison path of ShowViewOfSelectedProfilerElement sets this false, and each
		/// AfterSelectNode sets it true. historyTreeView_MouseUp reselects a clicked, already
		/// selected node only while it is false.
		/// </summary>
		private bool isInNodeDetailView;
		/// <summary>
		/// Option group for every option this control reads, such as ProfilerShowHint and
		/// ProfilerDifferenceDelta; the child views are given it too.
		/// </summary>
		private string optionGroupId;
		#endregion
		#endregion

		#region protected fields
		protected ICodeEditor sqlViewer;
		/// <summary>
		/// The view currently in front. It gets OnDeactivate when replaced and serves Copy, Print
		/// and SelectAll.
		/// </summary>
		protected IProfilerElementView currentElementView;
		/// <summary>
		/// Profiler of the current document; the Document setter keeps it in step.
		/// </summary>
		protected SqlProfiler profiler;
		#endregion

		#region Constructors

		/// <summary>
		/// Order matters here. Designer components must exist before strings, images and panels are
		/// set, and the history must be wired to its handlers before anything can add results.
		/// </summary>
		public SqlProfilerControl(string optionGroupId) {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			InitializeStrings();

			this.historyTreeView.ImageList = ServiceManager.Images.Images;
			// With the default of one, a new result replaces the selection instead of joining a
			// comparison. The comparison menu changes this to a value from 1 to 5.
			MaxCountOfAutomaticallySelectedNodes = 1;
			this.optionGroupId = optionGroupId;
			// The header panel docks at the top and the collapsed SQL bar at the bottom of the
			// same panel that PlaceViewOfElement fills. PlaceViewOfElement never hides the header
			// panel.
			this.scProfilerData.Panel1.Controls.Add(this.pnResultDescription);
			this.scProfilerData.Panel1.Controls.Add(this.viewerSplitterControl);

			// The result of the as-cast is used directly, here and as a Control below, so the
			// editor service must return an ICodeEditor that is also a Control.
			sqlViewer = ServiceManager.TextEditors.CreateEditor(TextEditorType.Language) as ICodeEditor;
			sqlViewer.ReadOnly = true;
			sqlViewer.SetProperty("Inplaced", true);
			sqlViewer.SetProperty("AllowBookmarks", false);
			sqlViewer.SetProperty("GutterVisible", false);
			sqlViewer.SetProperty("AcceptTabs", false);
			sqlViewer.SetProperty("AllowSplit", false);
			sqlViewer.SetProperty("BorderVisible", false);
			Control viewer = sqlViewer as Control;
			viewer.Dock = DockStyle.Fill;
			viewer.TabIndex = 1;
			this.scProfilerData.Panel2.Controls.Add(viewer);
			this.HelpKeyword = DbHelpKeywords.SqlProfiler;

			barManager.Images = ServiceManager.Images.ImageList;
			this.btGetNewResults.ImageIndex = ServiceManager.Images.GetImageIndex(2103);
			this.btRemove.ImageIndex = ServiceManager.Images.GetImageIndex(8);
			this.btClearHistory.ImageIndex = ServiceManager.Images.GetImageIndex(51);
			this.btComparison.ImageIndex = ServiceManager.Images.GetImageIndex(2102);

			// The style service is optional. When it is present, colours are applied now and again
			// on every style change, and Dispose detaches the handler.
			IVisualStyleService visualStyleService = ServiceManager.TryGetService<IVisualStyleService>();
			if (visualStyleService != null) {
				visualStyleService.StyleChanged += this.VisualStyleChanged;
				SetupVisualStyles(visualStyleService);
			}

			RegisterMenuCommandHandlers();
			InitializeHistoryTreeView();

			history.Options = ServiceManager.Options;
			history.OptionGroupId = optionGroupId;
			history.ElementAdded += history_ElementAdded;
			history.ElementRemoved += history_ElementRemoved;
			history.ListCleared += history_ListCleared;
			ServiceManager.Documents.DocumentSaved += Documents_DocumentSaved;
			ServiceManager.Documents.DocumentChanged += Documents_DocumentChanged;
			ServiceManager.Options.OptionsChanged += Options_OptionsChanged;
			// Shows or hides the hint panel from the saved option; Options_OptionsChanged keeps it
			// in step afterwards.
			AddOrRemoveInfoPanel(Convert.ToBoolean(ServiceManager.Options.GetValue(optionGroupId, "ProfilerShowHint")));
		}
		#endregion

		#region public properties

		/// <summary>
		/// Unsubscribing reads the old document and profiler fields, so SubsribeToProfiler(false)
		/// must run before the field is replaced. A non-null document gets its profiler events
		/// wired and the empty-state message panel shown. Assigning null leaves the current views
		/// on screen.
		/// </summary>
		public SqlDocument Document {
			get { return document; }
			set {
				if (document != value) {
					SubsribeToProfiler(false);
					document = value;
					profiler = (document != null) ? document.Profiler : null;
					if (document != null) {
						SubsribeToProfiler(true);
						PlaceMessagePanel();
					}
				}
			}
		}

		/// <summary>
		/// Also gives the SQL viewer a source created by the factory's language container.
		/// LoadFromXml and SaveToXml resolve their serializer through the same factory, so it must
		/// be set before either is called.
		/// </summary>
		public IDatabaseProviderObjectFactory Factory {
			get { return factory; }
			set {
				if (factory != value) {
					factory = value;
					sqlViewer.Source = ServiceManager.GetContainer(factory.Guid).ResolveDbLanguage().CreateSource();
				}
			}
		}

		public override string UIContext {
			get { return "Sql"; }
		}

		/// <summary>
		/// Right-hand panel of the main splitter. It normally holds the data splitter, but a
		/// multi-element view from GetViewForElements can take its place.
		/// </summary>
		public Control ElementViewPlace {
			get { return scProfilerMain.Panel2; }
		}

		#endregion
		#region public methods

		/// <summary>
		/// A DisplayName given by the user wins. Otherwise the date is used, followed by the
		/// duration in seconds rounded up to three decimals when it is positive. For example,
		/// 1.23401 gives Ceiling(1234.01) = 1235, shown as 1.235 in "{date} (1.235s)". A zero or
		/// negative duration shows the date alone.
		/// </summary>
		public virtual string GetHistoryElementName(ProfilerHistoryElement historyElement) {
			if (string.IsNullOrEmpty(historyElement.DisplayName)) {
				if (historyElement.Duration > 0)
					return string.Format(CultureInfo.CurrentCulture, HeaderDurationFormat, SqlProfiler.ConvertDateToString(historyElement.Date), Math.Ceiling(historyElement.Duration * 1000) / 1000);
				return SqlProfiler.ConvertDateToString(historyElement.Date);
			}
			return historyElement.DisplayName;
		}

		/// <summary>
		/// Returns the screen point at the bottom-left corner of the focused cell. The grid's main
		/// view must be a GridView or the cast throws.
		/// </summary>
		public static Point GetCellBottomLeftPoint(CustomGridControl grid) {
			GridView view = (GridView)grid.MainView;
			Rectangle cellBounds = view.ViewInfo.GetGridCellInfo(view.FocusedRowHandle, view.FocusedColumn).Bounds;
			Point point = new Point(cellBounds.Left, cellBounds.Bottom);
			return grid.PointToScreen(point);
		}

		/// <summary>
		/// Adding a result raises history.ElementAdded, which builds the result's node at the top
		/// of the tree and runs automatic selection. When a type is given, the first direct child
		/// of the newest result node with that type is then selected instead, replacing any
		/// selection. A null result skips the add but still reselects and marks modified.
		/// </summary>
		public void UpdateInfo(ProfilerHistoryElement profilerResult, string elementTypeToSelect) {
			if (profilerResult != null)
				history.Add(profilerResult);

			if (!string.IsNullOrEmpty(elementTypeToSelect)) {
				// Result nodes are inserted at index 0 under the single root, so the root's first
				// child is the newest result.
				Node root = this.historyTreeView.Nodes[0];

				if (root.Nodes.Count > 0) {
					Node firstProfileResult = root.Nodes[0];
					Node elementToSelect = null;
					foreach (Node node in firstProfileResult.Nodes) {
						ProfilerElement profilerElement = node.Tag as ProfilerElement;
						if (profilerElement != null && profilerElement.Type == elementTypeToSelect) {
							elementToSelect = node;
							break;
						}
					}

					if (elementToSelect != null) {
						this.UnselectAllSelectedNodes();
						SelectNode(elementToSelect);
					}
				}
			}

			// Raises Changed every time, even when nothing was added.
			this.Modified = true;
		}

		/// <summary>
		/// Each result goes through the single-item overload, so automatic selection runs once per
		/// result, and the last result ends up newest and selected.
		/// </summary>
		public void UpdateInfo(IList<ProfilerHistoryElement> profilerResults) {
			foreach (var profilerResult in profilerResults) {
				this.UpdateInfo(profilerResult, null);
			}
		}

		#endregion
		#region protected properties
		/// <summary>
		/// Limit, set from the comparison menu (1 to 5), on how many nodes automatic selection
		/// leaves selected after a new result arrives.
		/// </summary>
		protected int MaxCountOfAutomaticallySelectedNodes { get; set; }
		protected SqlProfilerHistory ProfilerHistory {
			get { return history; }
		}
		protected virtual string DefaultProfileElementNodeName {
			get { return "ExecutionPlan"; }
		}

		protected virtual string SqlProfilerCompareStatusHeader {
			get { return ProviderSR.SqlProfilerCompareStatusHeader; }
		}

		protected virtual string SqlProfilerComparePropertiesHeader {
			get { return ProviderSR.SqlProfilerComparePropertiesHeader; }
		}

		/// <summary>
		/// Created on first use, subscribing once to its result-change event so the SQL viewer
		/// follows the result picked inside the status view.
		/// </summary>
		protected SqlProfilerStatusControl StatusControl {
			get {
				if (this.statusControl == null) {
					this.statusControl = this.CreateStatusControl();
					this.statusControl.SelectedResultChanged += this.statusControl_SelectedResultChanged;
				}

				return this.statusControl;
			}
		}

		/// <summary>
		/// Created on first use with the shared property captions. Like StatusControl, its
		/// result-change event updates the SQL viewer.
		/// </summary>
		protected ProfilerPropertiesControl PropertiesControl {
			get {
				if (this.propertiesControl == null) {
					this.propertiesControl = new ProfilerPropertiesControl(this, PropertiesDescriptions, this.optionGroupId);
					this.propertiesControl.SelectedResultChanged += this.propertiesControl_SelectedResultChanged;
				}

				return this.propertiesControl;
			}
		}

		/// <summary>
		/// Renaming is allowed only while the tree has focus and exactly one node is selected, and
		/// that node is a result node rather than one of its elements.
		/// </summary>
		protected virtual bool AllowEditTreeNode {
			get {
				Node selectedNode = this.historyTreeView.SelectedNode;
				ProfilerHistoryElement element = (selectedNode == null) ? null : selectedNode.Tag as ProfilerHistoryElement;
				return this.historyTreeView.Focused && element != null && this.historyTreeView.SelectedNodes.Count == 1;
			}
		}
		#endregion
		#region protected methods

		protected virtual SqlProfilerStatusControl CreateStatusControl() {
			return new SqlProfilerStatusControl(this, optionGroupId);
		}

		/// <summary>
		/// Execution plans are never compared. Other elements compare only with elements of exactly
		/// the same type, using an ordinal match.
		/// </summary>
		protected virtual bool CanCompare(ProfilerElement first, ProfilerElement second) {
			if (string.Equals(first.Type, "ExecutionPlan") || string.Equals(second.Type, "ExecutionPlan"))
				return false;
			return string.Equals(first.Type, second.Type, System.StringComparison.Ordinal);
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
		}

		protected void SetHeaderText(string text) {
			this.lbResultDescription.Text = text;
		}

		protected void SetHeaderTextVisible(bool visible) {
			this.pnResultDescription.Visible = visible;
		}

		/// <summary>
		/// Properties and Status have their own header formats. Any other type uses the general
		/// description with the text from GetElementOperation, which is empty in this class.
		/// </summary>
		protected virtual string GetHeaderText(string elementName, ProfilerHistoryElement historyElement) {
			if (elementName == "Properties")
				return string.Format(ProviderSR.ProfilingHeaderText, GetHistoryElementName(historyElement));
			if (elementName == "Status")
				return string.Format(CultureInfo.CurrentCulture, ProviderSR.SqlProfilerChangesHeader, GetHistoryElementName(historyElement));
			return string.Format(CultureInfo.CurrentCulture, ProviderSR.SqlProfilerResultDescription, GetElementOperation(elementName), GetHistoryElementName(historyElement));
		}

		protected virtual string GetElementOperation(string elementName) {
			return string.Empty;
		}

		/// <summary>
		/// The object returned here is passed to GetElementNodeName for each top-level element of a
		/// result; this class returns null.
		/// </summary>
		protected virtual object CreateElementTag(ProfilerElement element) {
			return null;
		}

		/// <summary>
		/// Only plan and status elements get a name in this class; other types get an empty label
		/// unless a subclass overrides this.
		/// </summary>
		protected virtual string GetElementNodeName(ProfilerElement element, object tag = null) {
			if (element.Type == "ExecutionPlan")
				return ProviderSR.ProfilerNodeNamePlan;
			if (element.Type == "Status")
				return ProviderSR.ProfilerNodeNameStatus;
			return string.Empty;
		}

		/// <summary>
		/// Updates the SQL text first, then finds the element's view and sets the header. A view
		/// newly added to the panel is filled on the first tick of a 50 ms timer, which disposes
		/// itself, so the fill runs only after pending window messages. A view that was already
		/// present is filled at once. An element type with no view throws.
		/// </summary>
		protected virtual void ShowInfo(ProfilerHistoryElement result, ProfilerElement element) {
			UpdateViewerText(result, element);

			var elementView = GetResultControl(element.Type);
			if (elementView == null)
				throw new ArgumentException("Could not found a view for selected profiler element.", element.Type);

			string headerText = GetHeaderText(element.Type, result);
			SetHeaderText(headerText);

			if (PlaceProfilerControl(elementView as Control)) {
				var updateApplierTimer = new System.Windows.Forms.Timer();
				updateApplierTimer.Interval = 50;
				updateApplierTimer.Enabled = true;
				updateApplierTimer.Tick += (_, __) => {
					elementView.ShowInfo(result, element, headerText);
					updateApplierTimer.Dispose();
				};
			}
			else {
				elementView.ShowInfo(result, element, headerText);
			}
		}

		/// <summary>
		/// Maps an element type to its lazily created view. Unknown types give null, which callers
		/// treat as "cannot show" and deselect the node.
		/// </summary>
		protected virtual IProfilerElementView GetResultControl(string elementName) {
			if (elementName == "ExecutionPlan")
				return this.PlanControl;
			if (elementName == "Properties")
				return this.PropertiesControl;
			if (elementName == "Status")
				return this.StatusControl;
			return null;
		}

		/// <summary>
		/// Provides a view for a multi-selection whose elements are not otherwise comparable; null
		/// means there is no such view.
		/// </summary>
		protected virtual IProfilerElementView GetViewForElements(IList<ProfilerElement> elements) {
			return null;
		}

		/// <summary>
		/// Uses the first element's type, since CanCompare has already checked that all elements
		/// share it. A Properties comparison also passes the Delta option to its view; Status does
		/// not. Any other type leaves the screen unchanged.
		/// </summary>
		protected virtual void ShowCompareInfo(IList<ProfilerElement> results) {
			string elementName = results[0].Type;
			if (elementName == "Properties") {
				string headerText = string.Format(CultureInfo.CurrentCulture, this.SqlProfilerComparePropertiesHeader, this.Delta);
				this.SetHeaderText(headerText);
				this.PlaceProfilerControl(this.PropertiesControl);
				this.PropertiesControl.CompareElements(results, headerText, this.Delta);
			}
			else if (elementName == "Status") {
				string headerText = this.SqlProfilerCompareStatusHeader;
				this.SetHeaderText(headerText);
				this.PlaceProfilerControl(this.StatusControl);
				this.StatusControl.CompareElements(results, headerText);
			}
		}

		/// <summary>
		/// If a multi-element view replaced the data splitter in the main panel, the splitter is
		/// brought back first. Returns true only when the control was newly added, which ShowInfo
		/// uses to delay filling it.
		/// </summary>
		protected bool PlaceProfilerControl(Control control) {
			if (!scProfilerData.Visible) {
				PlaceViewOfElement(scProfilerData, scProfilerMain.Panel2);
			}

			var controlVisibleChanged = PlaceViewOfElement(control, scProfilerData.Panel1);

			return controlVisibleChanged;
		}
		#endregion

		#region Virtual Methods
		/// <summary>
		/// Plan elements get their own image id; every other type shares one.
		/// </summary>
		protected virtual int GetTreeElementImageId(string elementName) {
			if (elementName == "ExecutionPlan")
				return 2100;
			return 1009;
		}

		/// <summary>
		/// Sets the text, then starts an asynchronous re-parse of the editor's source for the new
		/// text.
		/// </summary>
		protected void UpdateViewerText(ProfilerHistoryElement result, ProfilerElement element) {
			sqlViewer.Text = GetSqlViewerText(result, element);
			sqlViewer.Source.ParseAsync();
		}

		protected virtual string GetSqlViewerText(ProfilerHistoryElement result, ProfilerElement element) {
			if (result != null)
				return result.SqlText;
			return string.Empty;
		}

		/// <summary>
		/// Number of existing selections that may stay beside nodesToSelect new ones. With a limit
		/// of 3 and one new node, 2 may stay; with the default limit of 1, none may stay.
		/// </summary>
		protected virtual int GetCountOfNodesAvailableForSelection(int nodesToSelect) {
			return Math.Max(0, MaxCountOfAutomaticallySelectedNodes - nodesToSelect);
		}

		protected virtual int GetProfilerHistoryNodeImageId(Node root) {
			return 2105;
		}

		/// <summary>
		/// Handles three cases. A comparable multi-selection shows a comparison in the data panel.
		/// Any other multi-selection shows a subclass's multi-element view in place of the data
		/// splitter. A single node shows its own element. When no view fits, only this node is
		/// deselected, without the deselect handler, so the previous view stays.
		/// </summary>
		protected void ShowViewOfSelectedProfilerElement(Node node) {
			List<ProfilerElement> elements = GetSelectedProfilerElements();
			if (CanCompare(elements)) {
				IProfilerElementView view = GetResultControl(elements[0].Type);
				if (view == null) {
					DeselectNode(node);
					return;
				}
				SwitchBoldOfFont(node);
				this.isInNodeDetailView = false;
				ShowCompareInfo(elements);
				this.currentElementView = view;
				// No single result's text belongs to a comparison, so the SQL viewer panel is
				// collapsed if it is open.
				if (this.scProfilerData.Panel2.Visible)
					this.scProfilerData.SetPanelCollapsed(true);
			}
			else if (elements.Count > 1) {
				IProfilerElementView view = GetViewForElements(elements);
				if (view == null) {
					DeselectNode(node);
					return;
				}
				SwitchBoldOfFont(node);
				PlaceViewOfElement((Control)view, scProfilerMain.Panel2);
				ShowCompareInfo(elements);
				if (this.scProfilerData.Panel2.Visible)
					this.scProfilerData.SetPanelCollapsed(true);
			}
			else {
				var element = node.Tag as ProfilerElement;
				if (element == null) {
					DeselectNode(node);
					return;
				}
				SwitchBoldOfFont(node);
				// An element is shown together with the result it belongs to, found by walking up
				// the parent chain.
				ProfilerHistoryElement historyElement = GetParentHistoryElement(element);
				ShowInfo(historyElement, element);
			}
		}

		/// <summary>
		/// A result element is returned as it is. Any other element climbs its Parent links to the
		/// top, which counts only if that top element is a result.
		/// </summary>
		protected ProfilerHistoryElement GetParentHistoryElement(ProfilerElement element) {
			if (element == null)
				return null;
			var historyElement = element as ProfilerHistoryElement;
			if (historyElement != null)
				return historyElement;
			ProfilerElement root = element;
			while (root.Parent != null)
				root = root.Parent;
			return root as ProfilerHistoryElement;
		}

		protected virtual string GetTextForInfoPanel() {
			return ProviderSR.ProfilerNodeHint;
		}

		/// <summary>
		/// Appends the new node after the parent's existing children.
		/// </summary>
		protected void CreateChildNodes(ProfilerElement element, string name, Node parent) {
			CreateChildNodes(element, parent.Nodes.Count, name, parent);
		}

		/// <summary>
		/// Builds the node and, recursively through the array overload, nodes for all nested
		/// elements. Each node's Tag is its element, which the selection code reads back.
		/// </summary>
		protected void CreateChildNodes(ProfilerElement element, int index, string name, Node parent) {
			var elementNode = new Node(name);
			elementNode.Tag = element;
			elementNode.Image = GetTreeElementImage(element);
			parent.Nodes.Insert(index, elementNode);
			CreateChildNodes(element.Elements, elementNode);
		}

		/// <summary>
		/// Elements flagged with a warning use the two-argument image lookup for the same id.
		/// </summary>
		protected Image GetTreeElementImage(ProfilerElement element) {
			int imageId = GetTreeElementImageId(element.Type);
			if (!element.HasWarning)
				return ServiceManager.Images.GetImage(imageId);
			return ServiceManager.Images.GetImage(imageId, 45);
		}

		/// <summary>
		/// Sorts the selection by vertical position, bottom first; since newer results sit higher,
		/// elements from older results come first. Nodes without a ProfilerElement tag, or whose
		/// element has no Data, are left out. The result can therefore be shorter than the
		/// selection, or empty.
		/// </summary>
		protected List<ProfilerElement> GetSelectedProfilerElements() {
			var nodes = new List<Node>();
			foreach (Node selectedNode in this.historyTreeView.SelectedNodes) {
				nodes.Add(selectedNode);
			}
			nodes.Sort((a, b) => b.Bounds.Y.CompareTo(a.Bounds.Y));
			var elements = new List<ProfilerElement>();
			foreach (Node node in nodes) {
				var profilerElement = node.Tag as ProfilerElement;
				if (profilerElement != null && profilerElement.Data != null)
					elements.Add(profilerElement);
			}
			return elements;
		}
		#endregion

		#region private methods

		/// <summary>
		/// Created on first use and bound to the current profiler, so a document with a profiler
		/// must be set before the plan is first shown.
		/// </summary>
		private ExecutionPlanControl PlanControl {
			get {
				if (planControl == null) {
					planControl = new ExecutionPlanControl(this.optionGroupId);
					if (this.profiler == null)
						throw new InvalidOperationException();
					planControl.SqlProfiler = this.profiler;
				}
				return planControl;
			}
		}

		/// <summary>
		/// Captions for the property keys shown by the properties view, filled once from resources.
		/// </summary>
		private static IDictionary<string, string> PropertiesDescriptions {
			get {
				if (propertiesDescriptions == null) {
					propertiesDescriptions = new Dictionary<string, string>();
					propertiesDescriptions.Add("ConnectionString", ProviderSR.ConnectionString);
					propertiesDescriptions.Add("ServerVersion", ProviderSR.ServerVersion);
					propertiesDescriptions.Add("duration", ProviderSR.ProfilingPropertyDuration);
					propertiesDescriptions.Add("ProfilingResultTime", ProviderSR.ProfilingPropertyProfilingResultDateTime);
				}
				return propertiesDescriptions;
			}
		}

		/// <summary>
		/// pnMessages exists only after the first PlaceMessagePanel, hence the null check.
		/// </summary>
		private void SetupVisualStyles(IVisualStyleService visualStyleService) {
			this.pnResultDescription.BackColor = visualStyleService.GetColor(SkinColors.Front);
			this.lbShowSql.ForeColor = this.lbResultDescription.ForeColor = visualStyleService.GetColor(SkinColors.Keyword);
			if (this.pnMessages != null) {
				this.pnMessages.BackColor = this.pnResultDescription.BackColor;
			}
		}

		/// <summary>
		/// A comparison needs an idle profiler, at least two elements, and every element comparable
		/// with the first. Status, Status, Status passes; Status, ExecutionPlan fails.
		/// </summary>
		private bool CanCompare(IList<ProfilerElement> elements) {
			if (!this.Document.Profiler.IsDone) {
				return false;
			}
			if (elements.Count <= 1) {
				return false;
			}
			ProfilerElement first = elements[0];
			for (int i = 1; i < elements.Count; i++) {
				if (!CanCompare(first, elements[i]))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Removal needs an idle profiler, a writable document, and a selection made only of
		/// element or result nodes. A selected root, which has no tag, blocks it.
		/// </summary>
		private bool CanDelete {
			get {
				if (!this.Document.Profiler.IsDone || this.Document.ReadOnly) {
					return false;
				}
				if (this.historyTreeView.SelectedCount == 0) {
					return false;
				}
				if (this.historyTreeView.SelectedCount == 1 && this.historyTreeView.SelectedNode.Tag is ProfilerElement) {
					return true;
				}
				foreach (var selectednode in this.historyTreeView.SelectedNodes) {
					if (!(((Node)selectednode).Tag is ProfilerElement))
						return false;
				}
				return true;
			}
		}

		private bool CanRemoveAll {
			get {
				if (!this.Document.Profiler.IsDone || this.Document.ReadOnly) {
					return false;
				}
				return history.Count > 0;
			}
		}

		/// <summary>
		/// Also asks the document whether it can execute, so a document that cannot run disables
		/// Get New Results.
		/// </summary>
		private bool CanGetNewResults {
			get {
				if (!this.Document.Profiler.IsDone || this.Document.ReadOnly) {
					return false;
				}
				return this.document.CanExecute();
			}
		}

		/// <summary>
		/// Shows the empty-state panel in the data area. The panel and its link are built once and
		/// reused; later calls only refresh which parts are visible and what they say. The SQL
		/// viewer and header are then cleared so nothing from the last result remains.
		/// </summary>
		private void PlaceMessagePanel() {

			if (pnMessages == null) {
				// lbTurnOn
				// 
                this.lbTurnOn = new Devart.Shell.Controls.LinkLabel();
				this.lbTurnOn.Name = "lbTurnOn";
				this.lbTurnOn.FlatStyle = System.Windows.Forms.FlatStyle.System;
				this.lbTurnOn.AutoSize = true;
				this.lbTurnOn.TextAlign = System.Drawing.ContentAlignment.TopCenter;
				this.lbTurnOn.TabIndex = 0;
				this.lbTurnOn.LinkClicked += lbTurnOn_LinkClicked;

				// 
				// pnMessages
				// 
				this.pnMessages = new System.Windows.Forms.Panel();
                this.pnMessages.Name = "pnMessages";
                this.pnMessages.BackColor = this.pnResultDescription.BackColor;
				this.pnMessages.TabStop = true;
				this.pnMessages.TabIndex = 0;
				this.pnMessages.Visible = false;
				this.pnMessages.Controls.Add(this.lbTurnOn);
				this.pnMessages.Resize += new System.EventHandler(this.pnMessages_Resize);
				// Right-clicking the empty panel opens the same context menu as the tree.
				this.pnMessages.MouseUp += new System.Windows.Forms.MouseEventHandler(this.historyTreeView_MouseUp);
			}

			PlaceProfilerControl(pnMessages);
			UpdateLabelVisibility();
			UpdateMessagesTexts();
			PlaceMessages();

			sqlViewer.Text = string.Empty;
			lbResultDescription.Text = string.Empty;
		}

		/// <summary>
		/// Makes view the front control of container, where Controls[0] is the front of the
		/// z-order. A view already at the front only becomes current, and the method returns false.
		/// Otherwise the view is added once, docked and padded, brought to front, and the previous
		/// front control is hidden unless it is the message or header panel. The old current view
		/// is deactivated before being replaced.
		/// </summary>
		private bool PlaceViewOfElement(Control view, SplitGroupPanel container) {

			var visibleChangedFlag = false;
			if (container.Controls.Count > 0 && container.Controls[0] == view) {
				currentElementView = view as IProfilerElementView;
				return false;
			}

			if (!container.Controls.Contains(view)) {
				container.Controls.Add(view);
				view.Dock = DockStyle.Fill;
				view.Padding = dataControlPadding;
				view.TabStop = true;
				view.TabIndex = 0;
				visibleChangedFlag = true;
			}

			Control previousView = null;
			// Read after the Add, because Add places a new control at the back, so Controls[0] is
			// still the control being replaced.
			if (container.Controls.Count > 0 && container.Controls[0] != pnMessages && container.Controls[0] != pnResultDescription)
				previousView = container.Controls[0];

			view.BringToFront();
			view.Visible = true;
			if (previousView != null) {
				previousView.Visible = false;
			}
			if (currentElementView != null) {
				currentElementView.OnDeactivate();
			}
			this.currentElementView = view as IProfilerElementView;

			return visibleChangedFlag;
		}

		/// <summary>
		/// Rename shares handlers with the profiler's own rename command, and Delete shares
		/// handlers with removal, so the standard commands act on this tree.
		/// </summary>
		private void RegisterMenuCommandHandlers() {
			RegisterCommandHandlers("ProfilerGetNewResults", "Document", ProfilerGetNewResults_Invoke, ProfilerHistoryShowCommand_Update);
			RegisterCommandHandlers("ProfilerEditNodeLabel", "Document", new CommandHandler(this.ProfilerEditNodeLabel_Invoke), new CommandHandler(this.ProfilerEditNodeLabel_Update));
			RegisterCommandHandlers("Rename", "Standard", new CommandHandler(this.ProfilerEditNodeLabel_Invoke), new CommandHandler(this.ProfilerEditNodeLabel_Update));
			RegisterCommandHandlers("Delete", "Standard", ProfilerHistoryRemoveCommand_Invoke, new CommandHandler(this.ProfilerHistoryRemoveCommand_Update));
			RegisterCommandHandlers("ProfilerRemoveAllHistoryResults", "Document", ProfilerHistoryRemoveAllCommand_Invoke, ProfilerHistoryRemoveAllCommand_Update);
			RegisterCommandHandlers("SelectAll", "Standard", new CommandHandler(this.SelectAll_Invoke), new CommandHandler(this.SelectAll_Update));
			RegisterCommandHandlers("Print", "Standard", Print_Invoke, Print_Update);
		}

		private void statusControl_SelectedResultChanged(object sender, EventArgs e) {
			UpdateViewerText(this.statusControl.SelectedResult, null);
		}

		/// <summary>
		/// With several nodes selected, the user confirms once, with the count shown; a single node
		/// is confirmed by name inside RemoveParentHistoryElement. Afterwards the node now at the
		/// last removed index is selected, or the last node if the list got shorter. For example,
		/// removing the bottom result of three leaves index 2, which is clamped to 1.
		/// </summary>
		private void RemoveSelectedHistoryItems() {
			if (!CanDelete)
				return;

			int selectedIndex = -1;
			// Copied because removing results takes nodes out of the tree's selection while the
			// loop runs.
			var selectedNodes = new System.Collections.ArrayList(this.historyTreeView.SelectedNodes);
			if (selectedNodes.Count > 1)
				if (!ServiceManager.Messages.AskQuestionFormatted(null, ProviderSR.AskRemoveProfilingResults, selectedNodes.Count))
					return;

			foreach (Node selectedNode in selectedNodes) {
				selectedIndex = RemoveParentHistoryElement(selectedNode, selectedNodes.Count == 1);
			}
			// Nothing was removed, for example because the user declined.
			if (selectedIndex == -1) return;
			// An empty history brings back the message panel instead of a selection.
			if (this.historyTreeView.Nodes[0].Nodes.Count == 0) {
				PlaceMessagePanel();
				return;
			}
			if (selectedIndex >= this.historyTreeView.Nodes[0].Nodes.Count) {
				selectedIndex = this.historyTreeView.Nodes[0].Nodes.Count - 1;
			}

			Node nodeToSelect = this.historyTreeView.Nodes[0].Nodes[selectedIndex];
			this.historyTreeView.ClearSelection();
			this.SelectNode(nodeToSelect);

			this.Modified = true;
		}

		/// <summary>
		/// Climbs from an element node to its result node and removes that result from history,
		/// which removes the node through history_ElementRemoved. Returns -1 when the user declines
		/// or no result node is found.
		/// </summary>
		private int RemoveParentHistoryElement(Node node, bool askQuestion) {
			var res = -1;
			var historyElement = node.Tag as ProfilerHistoryElement;
			if (historyElement != null) {
				if (askQuestion && !ServiceManager.Messages.AskQuestionFormatted(null, ProviderSR.AskRemoveProfilingResult, node.Text))
					return res;
				// Captured before Remove, because removing the result takes the node out of the
				// tree.
				res = node.Index;
				history.Remove(historyElement);
				return res;
			}
			if (node.Tag is ProfilerElement && node.Parent != null) {
				return RemoveParentHistoryElement(node.Parent, askQuestion);
			}
			return res;
		}

		/// <summary>
		/// With isNeedToResetProfilingMode, remembers whether profiling mode was off, so
		/// profiler_Done can turn it off again after the run. With false the flag is left as it is,
		/// so a mode that was off before this run stays on afterwards. Profiling mode is switched
		/// on before execution starts.
		/// </summary>
		private void GenerateNewResult(bool isNeedToResetProfilingMode) {
			if (!CanGetNewResults)
				return;
			if (isNeedToResetProfilingMode) {
				isNeedToResetDocumentProfiling = !this.document.IsInProfilingMode;
			}

			this.document.IsInProfilingMode = true;
			this.document.StartExecution();
		}

		/// <summary>
		/// Every Nodes[0] lookup in this class assumes the single root created here.
		/// </summary>
		private void InitializeHistoryTreeView() {
			var rootNode = new Node(ProviderSR.ProfilerRootNodeName);
			rootNode.ImageIndex = ServiceManager.Images.GetImageIndex(2106);
			this.historyTreeView.Nodes.Clear();
			this.historyTreeView.Nodes.Add(rootNode);
		}

		/// <summary>
		/// The text differs by profiling mode. Tagging the first link with DBNull makes
		/// lbTurnOn_LinkClicked call GenerateNewResult(false), so a run started from this link
		/// leaves profiling mode on. With no links the tag stays null, and a click takes the same
		/// path as the toolbar button.
		/// </summary>
		private void UpdateMessagesTexts() {
			var sb = new StringBuilder();
			sb.Append('<').Append(SR.ProfilingTurnOnExecuteNow).Append('>').Append(' ');
			if (this.document.IsInProfilingMode)
				sb.Append(Shell.StringsRes.Click);
			else
				sb.Append(SR.ProfilingOrText);
			sb.Append(' ').Append(SR.ProfilingGetNewResultsNowText);
			this.lbTurnOn.Text = sb.ToString();
			if (this.lbTurnOn.Links.Count > 0) this.lbTurnOn.Links[0].Tag = DBNull.Value;
		}

		/// <summary>
		/// In profiling mode the link is taken out of the panel; otherwise it is put back and
		/// brought to front.
		/// </summary>
		private void UpdateLabelVisibility() {
			if (this.Document.IsInProfilingMode) {
				if (pnMessages.Controls.Contains(lbTurnOn))
					pnMessages.Controls.Remove(lbTurnOn);
			}
			else {
				if (!pnMessages.Controls.Contains(lbTurnOn)) {
					pnMessages.Controls.Add(lbTurnOn);
					lbTurnOn.BringToFront();
				}
			}
		}

		/// <summary>
		/// True if the elements can be compared, or if there are several of them and a subclass
		/// offers a multi-element view for them.
		/// </summary>
		private bool CanCompareProfilerElements(IList<ProfilerElement> elements) {
			if (CanCompare(elements)) {
				return true;
			}
			if (elements.Count > 1 && GetViewForElements(elements) != null) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// The handler is detached so this deselection does not run AfterDeselectNode and show
		/// another view.
		/// </summary>
		private void DeselectNode(Node node) {
			this.historyTreeView.AfterDeselect -= this.historyTreeView_AfterDeselect;
			node.Deselect();
			this.historyTreeView.AfterDeselect += this.historyTreeView_AfterDeselect;
		}

		/// <summary>
		/// Restores the normal font on the previous node only if that node is still in a tree; a
		/// node removed along with its result is skipped.
		/// </summary>
		private void SwitchBoldOfFont(Node selectedNode) {
			if (this.lastSelectedNode != null && this.lastSelectedNode.TreeControl != null)
				this.lastSelectedNode.NodeFont = VisualStyleConstants.FontUI;
			selectedNode.NodeFont = VisualStyleConstants.FontUIBold;
			this.lastSelectedNode = selectedNode;
		}

		private void PlaceMessages() {
			ControlsPlacer.PlaceControls(this.pnMessages, EmptyProfilerMessageWordSpacing);
		}

		/// <summary>
		/// Looks the panel up by name, so repeated calls with the same value do nothing. Hiding the
		/// panel disposes it.
		/// </summary>
		private void AddOrRemoveInfoPanel(bool visible) {
			if (this.Controls.ContainsKey(InfoPanelName)) {
				if (!visible) {
					var infoPanel = (InfoPanel)this.Controls[InfoPanelName];
					infoPanel.Dispose();
					this.SuspendLayout();
					this.Controls.Remove(infoPanel);
					this.ResumeLayout();
				}
			}
			else
				if (visible) {
					var infoPanel = new Devart.Shell.Controls.InfoPanel();
					infoPanel.Text = GetTextForInfoPanel();
					infoPanel.Dock = DockStyle.Bottom;
					infoPanel.AutoSize = true;
					infoPanel.Padding = new Padding(5, 3, 0, 3);
					infoPanel.Name = InfoPanelName;
					infoPanel.TabIndex = 2;
					infoPanel.CanClose = false;
					infoPanel.Visible = true;
					this.SuspendLayout();
					this.Controls.Add(infoPanel);
					this.ResumeLayout();
				}
		}
		#endregion

		#region From interface IHasDataToSerialize

		/// <summary>
		/// Raised on every assignment to Modified.
		/// </summary>
		public event EventHandler Changed;

		/// <summary>
		/// Clearing the history first raises ListCleared, which empties the tree and marks the
		/// control modified. ElementAdded is detached during AddRange so nodes are built in one
		/// suspended-layout pass without per-item selection. Only the last loaded result, which
		/// ends up on top, goes through automatic selection. The modified field is reset directly
		/// so that loading does not raise Changed.
		/// </summary>
		public void LoadFromXml(XmlReader reader) {
			history.Clear();
			var data = ServiceManager.GetContainer(factory.Guid).Resolve<SqlProfilerHistorySerializer>().Load(reader);
			history.ElementAdded -= history_ElementAdded;
			history.AddRange(data);
			Node lastNode = null;
			this.historyTreeView.SuspendLayout();
			foreach (var profilerHistoryElement in data) {
				lastNode = LayoutProfilerHistoryElement(profilerHistoryElement);
			}
			this.historyTreeView.ResumeLayout();
			history.ElementAdded += history_ElementAdded;
			if (lastNode != null)
				SelectNodeArrayAutomatically(lastNode);
			UpdateActionButtonsAvailable();
			modified = false;
		}

		/// <summary>
		/// Writes the whole history with the serializer resolved for the current factory.
		/// </summary>
		public void SaveToXml(XmlWriter writer, bool saveCopy = false) {
			ServiceManager.GetContainer(factory.Guid).Resolve<SqlProfilerHistorySerializer>().Save(history, writer);
		}
		private void OnChanged() {
			if (Changed != null) Changed(this, EventArgs.Empty);
		}

		#endregion

		#region From interface IDocumentViewControl

		/// <summary>
		/// Setting through the interface accepts only an SqlDocument; any other document becomes
		/// null.
		/// </summary>
		IDocument IDocumentViewControl.Document {
			get { return this.Document; }
			set { this.Document = value as SqlDocument; }
		}

		/// <summary>The view of the document whose control this is, or null.</summary>
		IDocumentView IDocumentViewControl.DocumentView {
			get {
				IDocumentViewProvider provider = this.Document as IDocumentViewProvider;
				if (provider != null && provider.Views != null)
					foreach (IDocumentView view in provider.Views)
						if (view != null && view.Control == this)
							return view;
				return null;
			}
		}

		public bool HasDataToSerialize {
			get { return true; }
		}

		/// <summary>
		/// Setting raises Changed even when the value stays the same.
		/// </summary>
		public bool Modified {
			get { return modified; }
			set {
				modified = value;
				OnChanged();
			}
		}
		#endregion
		public override string ShortcutContext {
			get {
				return "Profiler";
			}
		}
		
		#region Virtual properties
		/// <summary>
		/// Read from options on every call, so a changed option applies to the next comparison.
		/// </summary>
		protected virtual float Delta {
			get {
				return System.Convert.ToSingle(ServiceManager.Options.GetValue(this.optionGroupId, "ProfilerDifferenceDelta"));
			}
		}
		#endregion

		#region From interface IClipboardUser

		public bool CanCopy {
			get {
				if (this.currentElementView == null)
					return false;
				return this.currentElementView.CanCopy;
			}
		}

		public bool CanCut {
			get { return false; }
		}

		public bool CanPaste {
			get { return false; }
		}

		/// <summary>
		/// Callers are expected to check CanCopy first, which guards against a null view.
		/// </summary>
		public void Copy() {
			currentElementView.Copy();
		}

		public void Cut() {
		}

		public void Paste() {
		}

		#endregion

		#region Controls event handlers

		/// <summary>
		/// When the splitter collapses the SQL panel, the collapse bar comes back and only the
		/// upper panel stays visible. This handler is attached from viewerSplitterControl_Toggle.
		/// </summary>
		void scProfilerData_SplitGroupPanelCollapsed(object sender, SplitGroupPanelCollapsedEventArgs e) {
			viewerSplitterControl.Visible = true;
			viewerSplitterControl.Collapsed = true;
			this.scProfilerData.PanelVisibility = SplitPanelVisibility.Panel1;
		}

		/// <summary>
		/// Expands the SQL viewer. The collapse handler is detached while Collapsed is set to false
		/// so it cannot immediately hide the panel again, and it is reattached in finally. A toggle
		/// that is already handled is ignored.
		/// </summary>
		private void viewerSplitterControl_Toggle(object sender, System.ComponentModel.HandledEventArgs e) {
			this.scProfilerData.SplitGroupPanelCollapsed -= scProfilerData_SplitGroupPanelCollapsed;
			try {
				if (!e.Handled) {
					this.viewerSplitterControl.Visible = false;
					this.scProfilerData.PanelVisibility = SplitPanelVisibility.Both;
					this.scProfilerData.Collapsed = false;
					e.Handled = true;
				}
			}
			finally {
				this.scProfilerData.SplitGroupPanelCollapsed += scProfilerData_SplitGroupPanelCollapsed;
			}
		}

		private void btGetNewResults_ItemClick(object sender, ItemClickEventArgs e) {
			GenerateNewResult(true);
		}

		private void btRemove_ItemClick(object sender, ItemClickEventArgs e) {
			RemoveSelectedHistoryItems();
		}

		private void btClearHistory_ItemClick(object sender, ItemClickEventArgs e) {
			ClearAllHistory();
		}

		/// <summary>
		/// Sets the automatic-selection limit from the chosen item (1 for no comparison, otherwise
		/// 2 to 5) and clears the checked state of every other item.
		/// </summary>
		private void btComparisonResults_ItemClick(object sender, ItemClickEventArgs e) {
			BarItem item = e.Item;
			if (item == this.btComparisonNo) {
				this.MaxCountOfAutomaticallySelectedNodes = 1;
				this.btComparisonTwoResults.Down = false;
				this.btComparisonThreeResults.Down = false;
				this.btComparisonFourResults.Down = false;
				this.btComparisonFiveResults.Down = false;
			}
			else if (item == this.btComparisonTwoResults) {
				this.MaxCountOfAutomaticallySelectedNodes = 2;
				this.btComparisonNo.Down = false;
				this.btComparisonThreeResults.Down = false;
				this.btComparisonFourResults.Down = false;
				this.btComparisonFiveResults.Down = false;
			}
			else if (item == this.btComparisonThreeResults) {
				this.MaxCountOfAutomaticallySelectedNodes = 3;
				this.btComparisonNo.Down = false;
				this.btComparisonTwoResults.Down = false;
				this.btComparisonFourResults.Down = false;
				this.btComparisonFiveResults.Down = false;
			}
			else if (item == this.btComparisonFourResults) {
				this.MaxCountOfAutomaticallySelectedNodes = 4;
				this.btComparisonNo.Down = false;
				this.btComparisonTwoResults.Down = false;
				this.btComparisonThreeResults.Down = false;
				this.btComparisonFiveResults.Down = false;
			}
			else if (item == this.btComparisonFiveResults) {
				this.MaxCountOfAutomaticallySelectedNodes = 5;
				this.btComparisonNo.Down = false;
				this.btComparisonTwoResults.Down = false;
				this.btComparisonThreeResults.Down = false;
				this.btComparisonFourResults.Down = false;
			}
		}

		#endregion

		private void historyTreeView_AfterSelect(TreeControl tc, NodeEventArgs e) {
			AfterSelectNode(e.Node);
		}

		private void historyTreeView_AfterDeselect(TreeControl tc, NodeEventArgs e) {
			AfterDeselectNode(tc);
		}

		/// <summary>
		/// Recomputes toolbar availability in one place; the shell command update handlers read
		/// these buttons' Enabled values.
		/// </summary>
		private void UpdateActionButtonsAvailable() {
			this.btComparison.Enabled = !this.Document.ReadOnly;
			this.btRemove.Enabled = CanDelete;
			this.btGetNewResults.Enabled = CanGetNewResults;
			this.btClearHistory.Enabled = CanRemoveAll;
		}

		/// <summary>
		/// Prefers a descendant of the default type, then an execution plan, then the first child,
		/// and falls back to the node itself.
		/// </summary>
		private void SelectNode(Node node) {
			Node nodeToSelect = GetNodeToSelect(node);
			if (nodeToSelect != null) {
				nodeToSelect.Select();
			}
			else {
				node.Select();
				node.ExpandAll();
			}
		}

		/// <summary>
		/// Deselects every node without running the deselect handler for each one, then refreshes
		/// the buttons once and deactivates the current view.
		/// </summary>
		protected void UnselectAllSelectedNodes() {
			if (this.historyTreeView.SelectedNodes.Count > 0) {
				this.historyTreeView.AfterDeselect -= this.historyTreeView_AfterDeselect;
				foreach (Node node in this.historyTreeView.SelectedNodes) {
					node.Deselect();
				}
				this.historyTreeView.AfterDeselect += this.historyTreeView_AfterDeselect;
				this.UpdateActionButtonsAvailable();
				if (currentElementView != null) {
					currentElementView.OnDeactivate();
				}
			}
		}

		private Node GetNodeToSelect(Node historyNode) {
			Node node = GetNodeToSelect(historyNode, DefaultProfileElementNodeName);
			return node ?? GetDefaultNodeToSelect(historyNode);
		}

		/// <summary>
		/// Never returns null: a node with no children returns itself.
		/// </summary>
		private Node GetDefaultNodeToSelect(Node historyNode) {
			Node node = GetNodeToSelect(historyNode, "ExecutionPlan");
			return node ?? (historyNode.Nodes.Count > 0 ? historyNode.Nodes[0] : historyNode);
		}

		/// <summary>
		/// Looks for nodes of the same type as the last selected element, so a new result opens on
		/// the same kind of view; with no prior element, the default type is used. If nothing
		/// matches, the default node is added, so the list always has at least one entry.
		/// </summary>
		private IList<Node> GetNodesToSelectAutomatically(Node historyNode) {
			var nodesToSelect = new List<Node>();
			string type = null;
			if (lastSelectedNode == null)
				type = DefaultProfileElementNodeName;
			else {
				var profilerElement = lastSelectedNode.Tag as ProfilerElement;
				if (profilerElement == null)
					type = DefaultProfileElementNodeName;
				else
					type = profilerElement.Type;
			}
			// At most 10 nodes of the matching type are gathered from the new result; when they are
			// more than the comparison limit, all the current selections are dropped.
			GetNodesToSelectAutomatically(historyNode, type, nodesToSelect, 10);
			if (nodesToSelect.Count == 0)
				nodesToSelect.Add(GetDefaultNodeToSelect(historyNode));
			return nodesToSelect;
		}

		/// <summary>
		/// Searches depth-first in tree order, the root before its children, and stops as soon as
		/// nodesLimit nodes are collected.
		/// </summary>
		private static void GetNodesToSelectAutomatically(Node root, string typeOfElement, List<Node> nodes, int nodesLimit) {
			if (nodes.Count == nodesLimit)
				return;
			var profilerElement = root.Tag as ProfilerElement;
			if (profilerElement != null && string.Equals(profilerElement.Type, typeOfElement, System.StringComparison.Ordinal)) {
				nodes.Add(root);
				if (nodes.Count == nodesLimit)
					return;
			}
			foreach (Node node in root.Nodes) {
				GetNodesToSelectAutomatically(node, typeOfElement, nodes, nodesLimit);
				if (nodes.Count == nodesLimit)
					return;
			}
		}

		/// <summary>
		/// Searches depth-first through the descendants of root, not root itself, and returns the
		/// first match in tree order or null.
		/// </summary>
		private Node GetNodeToSelect(Node root, string typeOfElement) {
			foreach (Node node in root.Nodes) {
				var profilerElement = node.Tag as ProfilerElement;
				if (profilerElement != null && string.Equals(profilerElement.Type, typeOfElement, System.StringComparison.Ordinal)) {
					return node;
				}
				Node nodeToSelect = GetNodeToSelect(node, typeOfElement);
				if (nodeToSelect != null)
					return nodeToSelect;
			}
			return null;
		}

		/// <summary>
		/// Clearing the history raises ListCleared, which empties the tree. lastSelectedNode is
		/// dropped so the next new result is matched against the default type.
		/// </summary>
		private void ClearAllHistory() {
			if (Shell.ServiceManager.Messages.AskQuestion(this, CommonServicesSR.ProfilerHistoryRemoveAllQuestionText)) {
				lastSelectedNode = null;
				history.Clear();
			}
		}

		private void ProfilerGetNewResults_Invoke(ICommand command, ref CommandStatus status, object instance) {
			GenerateNewResult(true);
		}

		private void ProfilerHistoryRemoveCommand_Invoke(ICommand command, ref CommandStatus status, object instance) {
			RemoveSelectedHistoryItems();
		}

		private void ProfilerHistoryRemoveAllCommand_Invoke(ICommand command, ref CommandStatus status, object instance) {
			ClearAllHistory();
		}

		/// <summary>
		/// Shown and enabled only while the tree has focus and the toolbar button is enabled.
		/// </summary>
		private void ProfilerHistoryShowCommand_Update(ICommand command, ref CommandStatus status, object instance) {
			command.Visible = command.Enabled = this.btGetNewResults.Enabled && this.historyTreeView.Focused;
		}

		/// <summary>
		/// Outside the tree the command is hidden and reported as unsupported.
		/// </summary>
		private void ProfilerHistoryRemoveCommand_Update(ICommand command, ref CommandStatus status, object instance) {
			if (this.historyTreeView.Focused) {
				command.Visible = true;
				command.Enabled = this.btRemove.Enabled;
			}
			else {
				command.Visible = command.Enabled = false;
				status = CommandStatus.Unsupported;
			}
		}

		/// <summary>
		/// Assumes a selected node; the update handler enables the command only while
		/// AllowEditTreeNode holds.
		/// </summary>
		private void ProfilerEditNodeLabel_Invoke(ICommand command, ref CommandStatus status, object instance) {
			this.historyTreeView.SelectedNode.BeginEdit();
		}

		private void ProfilerEditNodeLabel_Update(ICommand command, ref CommandStatus status, object instance) {
			if (AllowEditTreeNode) {
				command.Visible = command.Enabled = true;
			}
			else {
				status = CommandStatus.Unsupported;
			}
		}

		private void ProfilerHistoryRemoveAllCommand_Update(ICommand command, ref CommandStatus status, object instance) {
			command.Visible = command.Enabled = this.historyTreeView.Focused && CanRemoveAll;
		}

		/// <summary>
		/// Enabled when the SQL viewer has focus, or when focus is outside the tree and the current
		/// view supports select-all.
		/// </summary>
		private void SelectAll_Update(ICommand command, ref CommandStatus status, object instance) {
			command.Visible = command.Enabled = ((Control)sqlViewer).Focused || !this.historyTreeView.Focused && currentElementView != null && currentElementView.CanSelectAll;
		}

		private void Print_Update(ICommand command, ref CommandStatus status, object instance) {
			command.Visible = this.currentElementView != null;
			command.Enabled = command.Visible && this.currentElementView.CanPrint;
		}

		private void Print_Invoke(ICommand command, ref CommandStatus status, object instance) {
			currentElementView.Print();
		}

		/// <summary>
		/// Forwarded to the SQL viewer when focus is inside it, otherwise to the current view.
		/// </summary>
		protected virtual void SelectAll_Invoke(ICommand command, ref CommandStatus status, object instance) {
			if (((Control)this.sqlViewer).ContainsFocus) {
				this.sqlViewer.InvokeCommand(command, instance);
			}
			else {
				this.currentElementView.SelectAll();
			}
		}

		/// <summary>
		/// Only this control's option group matters; the hint panel follows ProfilerShowHint.
		/// </summary>
		private void Options_OptionsChanged(object sender, OptionsChangedEventArgs args) {
			if (args.OptionGroupId == this.optionGroupId) {
				AddOrRemoveInfoPanel(args.OptionGroup.GetValue<bool>("ProfilerShowHint"));
			}
		}

		/// <summary>
		/// Saving the document clears the modified flag and lets the document window refresh its
		/// state.
		/// </summary>
		private void Documents_DocumentSaved(IDocument document, string oldMoniker) {
			if (document == Document) {
				Modified = false;
				if (document.Window != null) document.Window.OnDocumentStateChanged();
			}
		}

		/// <summary>
		/// A document change can alter whether it can execute, so the Get New Results button is
		/// rechecked.
		/// </summary>
		private void Documents_DocumentChanged(IDocument document) {
			if (Document == document) {
				this.btGetNewResults.Enabled = CanGetNewResults;
			}
		}

		/// <summary>
		/// Reads the current document and profiler fields, so it must run before they change to
		/// unsubscribe and after they change to subscribe. Nothing happens while the profiler is
		/// null.
		/// </summary>
		private void SubsribeToProfiler(bool isNeedToSubsribe) {
			if (isNeedToSubsribe && this.profiler != null) {
				this.profiler.StartOperation += profiler_StartOperation;
				this.profiler.Done += profiler_Done;
				document.ProfilingChanged += document_ProfilingChanged;
			}
			else if (this.profiler != null) {
				this.profiler.StartOperation -= profiler_StartOperation;
				this.profiler.Done -= profiler_Done;
				document.ProfilingChanged -= document_ProfilingChanged;
			}
		}

		/// <summary>
		/// A right-click opens the context menu. A plain left click on an already selected node,
		/// while isInNodeDetailView is false, deselects and reselects it so SelectNode chooses its
		/// default element node. Ctrl-clicks are left to multi-selection.
		/// </summary>
		private void historyTreeView_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
			this.labelEdited = false;
			if (e.Button == MouseButtons.Right) {
				this.Focus();
				ServiceManager.CommandBars.ShowPopup("PopupQueryProfiler", Cursor.Position, this);
			}
			else
				if ((Control.ModifierKeys & Keys.Control) != Keys.Control) {
					Node nodeForMouse = this.historyTreeView.GetNodeAt(e.Location);
					if (!this.isInNodeDetailView && nodeForMouse != null && nodeForMouse.IsSelected) {
						nodeForMouse.Deselect();
						SelectNode(nodeForMouse);
					}
				}
		}

		/// <summary>
		/// History indexes run oldest first while tree nodes run newest first, so index i maps to
		/// Count - i - 1. With three results, removing history index 0 removes the bottom node, at
		/// index 2.
		/// </summary>
		private void history_ElementRemoved(object sender, HistoryElementRemovedEventArgs e) {
			var nodes = this.historyTreeView.Nodes[0].Nodes;
			nodes[nodes.Count - e.Index - 1].Remove();
		}

		/// <summary>
		/// The new element is the last one in history; its node goes on top and is selected
		/// automatically.
		/// </summary>
		private void history_ElementAdded(object sender, EventArgs e) {
			ProfilerHistoryElement element = history[history.Count - 1];
			Node node = this.LayoutProfilerHistoryElement(element);
			this.SelectNodeArrayAutomatically(node);
		}

		/// <summary>
		/// Drops the oldest existing selections so that at most
		/// MaxCountOfAutomaticallySelectedNodes remain together with the new nodes. Example: with a
		/// limit of 3, three selected and one new node, 2 may stay, so 1 is deselected. With the
		/// default limit of 1, every existing selection goes, the lone new element cannot be
		/// compared, and the new node is selected alone.
		/// </summary>
		private void SelectNodeArrayAutomatically(Node historyNode) {
			var nodesToSelect = GetNodesToSelectAutomatically(historyNode);
			int selectedCountLimit = (
				this.historyTreeView.SelectedNodes.Count - GetCountOfNodesAvailableForSelection(nodesToSelect.Count));
			if (selectedCountLimit > 0) {
				var nodes = new List<Node>();
				foreach (Node node in this.historyTreeView.SelectedNodes) {
					nodes.Add(node);
				}
				// Bottom-most first, so the oldest results lose their selection first.
				nodes.Sort((a, b) => b.Bounds.Y.CompareTo(a.Bounds.Y));
				this.historyTreeView.AfterDeselect -= this.historyTreeView_AfterDeselect;
				for (int i = 0; i < selectedCountLimit; i++) {
					nodes[i].Deselect();
				}
				this.historyTreeView.AfterDeselect += this.historyTreeView_AfterDeselect;
				// Runs once after the batch, because the handler was detached for each
				// deselection.
				this.AfterDeselectNode(this.historyTreeView);
			}

			var profilerElements = nodesToSelect.Select(n => (ProfilerElement)n.Tag).ToList();
			for (int i = 0; i < this.historyTreeView.SelectedNodes.Count; i++) {
				profilerElements.Add((ProfilerElement)this.historyTreeView.SelectedNodes[i].Tag);
			}
			if (CanCompareProfilerElements(profilerElements)) {
				if (nodesToSelect.Count > 1) {
					// Selecting with AfterSelect detached avoids showing a view for every node;
					// AfterSelectNode then shows the comparison once.
					SelectNodesArray(nodesToSelect);
					this.AfterSelectNode(nodesToSelect[0]);
				}
				else {
                    SelectAndIfHistoryNodeExpand(nodesToSelect[0]);
				}
			}
			else {
				this.UnselectAllSelectedNodes();
                SelectAndIfHistoryNodeExpand(nodesToSelect[0]);
			}

			if (nodesToSelect.Count > 0) {
				// Scrolls the first new node into view.
				this.historyTreeView.EnsureDisplayed(nodesToSelect[0], false, true);
			}
		}

        private static void SelectAndIfHistoryNodeExpand(Node node) {

            node.Select();
            if(node.Tag is ProfilerHistoryElement)
                node.ExpandAll();
        }

		private void SelectNodesArray(IList<Node> nodesToSelect) {
			this.historyTreeView.AfterSelect -= this.historyTreeView_AfterSelect;
			for (int i = 0; i < nodesToSelect.Count; i++) {
				nodesToSelect[i].Select();
			}
			this.historyTreeView.AfterSelect += this.historyTreeView_AfterSelect;
		}

		/// <summary>
		/// Refreshes the buttons, shows the view for the node, then sets isInNodeDetailView and
		/// clears the label-edit flag.
		/// </summary>
		private void AfterSelectNode(Node node) {
			UpdateActionButtonsAvailable();
			ShowViewOfSelectedProfilerElement(node);
			this.isInNodeDetailView = true;
			this.labelEdited = false;
		}

		/// <summary>
		/// After a deselection, the remaining selected node decides the view, or the focused node
		/// if none is left; with neither, the current view stays.
		/// </summary>
		private void AfterDeselectNode(TreeControl tc) {
			UpdateActionButtonsAvailable();
			if (tc.SelectedNode == null) {
				if (tc.FocusNode != null) {
					ShowViewOfSelectedProfilerElement(tc.FocusNode);
				}
			}
			else {
				ShowViewOfSelectedProfilerElement(tc.SelectedNode);
			}
		}

		/// <summary>
		/// Inserted at index 0, so the newest result is always the first child of the root.
		/// </summary>
		private Node LayoutProfilerHistoryElement(ProfilerHistoryElement element) {
			var node = CreateHistoryItem(element);
			this.historyTreeView.Nodes[0].Nodes.Insert(0, node);
			return node;
		}

		/// <summary>
		/// Top-level elements are named with the tag from CreateElementTag; deeper elements are
		/// named without it.
		/// </summary>
		private Node CreateHistoryItem(ProfilerHistoryElement element) {
			string name = GetHistoryElementName(element);
			var recordNode = new Node(name);
			recordNode.Tag = element;
			recordNode.Image = ServiceManager.Images.GetImage(GetProfilerHistoryNodeImageId(recordNode));
			if (element.Elements != null) {
				var elementTag = CreateElementTag(element);
				foreach (ProfilerElement subelement in element.Elements) {
					CreateChildNodes(subelement, GetElementNodeName(subelement, elementTag), recordNode);
				}
			}
			return recordNode;
		}

		/// <summary>
		/// A null array adds nothing. Otherwise the parent is expanded once its children exist.
		/// </summary>
		private void CreateChildNodes(ProfilerElement[] elements, Node parent) {
			if (elements == null)
				return;
			for (int i = 0; i < elements.Length; i++) {
				var subelement = elements[i];
				CreateChildNodes(subelement, GetElementNodeName(subelement), parent);
			}
			parent.Expand();
		}

		/// <summary>
		/// Clears the nodes without deselect handling; the message panel then replaces whatever
		/// view was shown.
		/// </summary>
		private void history_ListCleared(object sender, EventArgs e) {
			this.historyTreeView.AfterDeselect -= this.historyTreeView_AfterDeselect;
			this.historyTreeView.Nodes[0].Nodes.Clear();
			this.historyTreeView.AfterDeselect += this.historyTreeView_AfterDeselect;
			UpdateActionButtonsAvailable();
			PlaceMessagePanel();
			Modified = true;
		}

		/// <summary>
		/// Cancels the edit unless AllowEditTreeNode holds.
		/// </summary>
		private void historyTreeView_BeforeLabelEdit(TreeControl tc, Crownwood.DotNetMagic.Controls.LabelEditEventArgs e) {
			this.labelEdited = false;
			e.Cancel = !this.AllowEditTreeNode;
		}

		/// <summary>
		/// A non-result node or an unchanged label is ignored. An empty label restores the
		/// generated name and leaves DisplayName as it was; any other text becomes the DisplayName.
		/// The view is then shown again with the new name, and labelEdited makes the Enter that
		/// ended the edit skip the focus move.
		/// </summary>
		private void historyTreeView_AfterLabelEdit(TreeControl tc, Crownwood.DotNetMagic.Controls.LabelEditEventArgs e) {
			var element = e.Node.Tag as ProfilerHistoryElement;
			if (element == null || element.DisplayName == e.Label) {
				return;
			}
			if (string.IsNullOrEmpty(e.Label)) {
				e.Label = GetHistoryElementName(element);
			}
			else {
				element.DisplayName = e.Label;
			}
			ShowViewOfSelectedProfilerElement(e.Node);
			Modified = true;
			this.labelEdited = true;
		}

		private void pnMessages_Resize(object sender, EventArgs e) {
			PlaceMessages();
		}

		/// <summary>
		/// A null link tag means the link was not tagged by UpdateMessagesTexts, so profiling mode
		/// is reset after the run; a tagged link leaves the mode on.
		/// </summary>
		private void lbTurnOn_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			if (e.Link.Tag == null) {
				GenerateNewResult(true);
			}
			else {
				GenerateNewResult(false);
			}
		}

		/// <summary>
		/// Enter moves focus to the front view of the data panel, unless that Enter just ended a
		/// label edit.
		/// </summary>
		private void historyTreeView_KeyPress(object sender, KeyPressEventArgs e) {
			if (e.KeyChar == Convert.ToChar(Keys.Return) && labelEdited == false) {
				this.scProfilerData.Panel1.Controls[0].Focus();
			}
		}

		/// <summary>
		/// Space toggles the selection of the focused node; the Apps key opens the context menu
		/// below the selected node.
		/// </summary>
		private void historyTreeView_KeyUp(object sender, KeyEventArgs e) {
			if (e.KeyCode == Keys.Space) {
				if (this.historyTreeView.FocusNode.IsSelected) {
					this.historyTreeView.DeselectNode(this.historyTreeView.FocusNode, false);
				}
				else {
					this.historyTreeView.SelectNode(this.historyTreeView.FocusNode);
				}
			}
			if (e.KeyCode == Keys.Apps) {
				ServiceManager.CommandBars.ShowPopup("PopupQueryProfiler", this.historyTreeView.PointToScreen(new Point(this.historyTreeView.SelectedNode.Bounds.Left, this.historyTreeView.SelectedNode.Bounds.Bottom)), this);
			}
			labelEdited = false;
		}

		private void historyTreeView_LostFocus(object sender, EventArgs e) {
			labelEdited = false;
		}

		/// <summary>
		/// After a run, if this control turned profiling mode on, the mode and the flag are both
		/// set back to false. Nothing happens once the control is disposed.
		/// </summary>
		private void profiler_Done(object sender, AsyncOperationEventArgs e) {
			if (IsDisposed) {
				return;
			}
			if (isNeedToResetDocumentProfiling) {
				isNeedToResetDocumentProfiling = Document.IsInProfilingMode = false;
			}
			UpdateActionButtonsAvailable();
		}

		private void profiler_StartOperation(object sender, CancelEventArgs e) {
			UpdateActionButtonsAvailable();
		}

		private void propertiesControl_SelectedResultChanged(object sender, EventArgs e) {
			UpdateViewerText(this.propertiesControl.SelectedResult, null);
		}

		private void VisualStyleChanged(object sender, EventArgs e) {
			SetupVisualStyles((IVisualStyleService)sender);
		}

		/// <summary>
		/// Profiling mode changed, so the link's presence, its text and the panel layout are
		/// refreshed.
		/// </summary>
		private void document_ProfilingChanged(object sender, EventArgs e) {
			UpdateLabelVisibility();
			UpdateMessagesTexts();
			PlaceMessages();
		}

	}

}
