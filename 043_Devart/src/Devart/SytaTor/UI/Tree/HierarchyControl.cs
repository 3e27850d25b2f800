/*
 * Shows one or more IHierarchy sources as a tree, keeping a reference-keyed map from each INode to
 * the visual Node that displays it. Child lists load lazily: a collapsed expandable node gets a
 * placeholder child, and expanding it either loads children at once or marks the node as
 * refreshing until the hierarchy reports Refreshed. The hierarchy's add, delete, change, move and
 * children-removed notifications are queued while any hierarchy is refreshing or children are
 * being removed, then replayed in arrival order once the last refresh ends. On top of this sit
 * per-path child filters, three-state check boxes, typeahead search, a back/forward navigation
 * history, clipboard and drag-and-drop through data objects, and command routing to popup
 * providers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using CancelNodeEventArgs = Crownwood.DotNetMagic.Controls.CancelNodeEventArgs;
using CancelNodeEventHandler = Crownwood.DotNetMagic.Controls.CancelNodeEventHandler;
using CheckState = System.Windows.Forms.CheckState;
using LabelEditEventArgs = Crownwood.DotNetMagic.Controls.LabelEditEventArgs;
using LabelEditEventHandler = Crownwood.DotNetMagic.Controls.LabelEditEventHandler;
using Node = Crownwood.DotNetMagic.Controls.Node;
using NodeCollection = Crownwood.DotNetMagic.Controls.NodeCollection;
using NodeEventArgs = Devart.Shell.NodeEventArgs;
using Timer = System.Windows.Forms.Timer;
using TreeCheckState = Crownwood.DotNetMagic.Controls.CheckState;
using TreeNodeEventHandler = Crownwood.DotNetMagic.Controls.NodeEventHandler;

namespace Devart.SytaTor.UI.Tree
{
	// Inside the namespace: 001's Devart.SytaTor.TreeNodeEventArgs (the option tree's) would hide an alias outside it.
	using TreeNodeEventArgs = Crownwood.DotNetMagic.Controls.NodeEventArgs;

	/// <summary>
	/// Public members work in INode terms, and every translation to a visual Node goes through the
	/// hierarchyNodes map, so an INode that is not in the map is treated as absent: lookups return
	/// null or false, or the call does nothing.
	/// </summary>
	public class HierarchyControl : CustomTreeView, IHierarchyWindow, ICommandTarget, IShortcutContextProvider
	{
		/// <summary>
		/// Joins the display texts of a node and its ancestors, root first, into one path string.
		/// These strings key NodesFilters and the navigation history, so a filter follows a node's
		/// text path rather than its object identity.
		/// </summary>
		private const char PathSeparator = '\u0001';
		/// <summary>
		/// Caption of the placeholder child that collapsed expandable nodes carry before their
		/// children are loaded. A node counts as a placeholder only when its text equals this and
		/// its Tag is null (IsFakeNode).
		/// </summary>
		private const string FakeNodeText = "_FakeNodeText_";
		/// <summary>
		/// When a non-replacing entry is added and the history already holds this many entries, the
		/// oldest entry is dropped first.
		/// </summary>
		private const int MaxNavigationHistory = 50;

		private IContainer components;
		/// <summary>
		/// Set together with editedNode by HandleAfterLabelEdit and consumed by RenameNodeFilters
		/// when the NodeChanged notification arrives, so filter keys that contain the old text can
		/// be rewritten.
		/// </summary>
		private string editedNodeOldText;
		private INode editedNode;
		private NodeCheckMode nodeCheckMode;
		private bool multipleSelect;
		/// <summary>
		/// The node whose children a hierarchy is fetching asynchronously, set when GetChildCount
		/// returns -1, and that hierarchy (next field). HandleHierarchyRefreshed expands the node
		/// and clears both fields.
		/// </summary>
		private INode refreshingNode;
		private IHierarchy refreshingHierarchy;
		private bool toggleCheckKeyPressed;
		/// <summary>
		/// Snapshot of the selection (parent, index and caption) taken in HandleRefreshStarted.
		/// HandleHierarchyRefreshed uses it to reselect the same node or a neighbour, and
		/// SelectNode(INode) clears it.
		/// </summary>
		private Node savedParentNode;
		private int savedNodeIndex;
		private string savedNodeText;
		/// <summary>
		/// When set, SelectedNodes reports only this node, the drag handlers refuse drops onto it
		/// or its subtree, and OnDoubleClick swallows one double click.
		/// </summary>
		private Node mouseDownNode;
		/// <summary>
		/// Selection frozen for the duration of StartDrag. While it is set, SelectedNodes returns
		/// it and HandleBeforeSelect lets every selection change through.
		/// </summary>
		private IList<INode> dragSelectedNodes;
		private Timer refreshProgressTimer;
		/// <summary>
		/// Set by HandleBeforeCheck when the user clicks a Mixed node, so that HandleAfterCheck
		/// turns the click into Checked.
		/// </summary>
		private bool isInternalChecked;
		/// <summary>
		/// Suppresses HandleBeforeCheck and HandleAfterCheck while the control changes check states
		/// itself, so its own changes do not re-enter SetNodeChecked.
		/// </summary>
		private bool preventCheckHandling;
		/// <summary>
		/// The only node HandleBeforeSelect accepts for a user selection while Locked. It is
		/// cleared after every before-select.
		/// </summary>
		private Node nodeToSelect;
		private NavigationTimer navigationTimer;
		private bool isNavigating;
		private bool processingDialogKey;
		private Timer searchTimer;
		/// <summary>
		/// Null after an error or a cancel, true while a check waits for the hierarchies in
		/// checkAllHierarchies to finish loading, and false once the check is applied or no loading
		/// was needed.
		/// </summary>
		private bool? checkAllPending;
		/// <summary>
		/// Target of the check now being applied through SetNodeChecked; null means the whole tree.
		/// While it is set, HandleBeforeCheck cancels every user click on a check box.
		/// </summary>
		private INode checkedParentNode;
		/// <summary>
		/// Set around Expand calls made after children are loaded, so that HandleAfterExpand
		/// applies stored filters to the new children.
		/// </summary>
		private bool expandingLoadedNode;
		/// <summary>
		/// Makes HandleBeforeExpand skip loading, for expansions that only restore the visual state
		/// of nodes already marked expanded.
		/// </summary>
		private bool expandingSilently;
		/// <summary>
		/// HandleBeforeSelect cancels any selection change that is neither internal nor
		/// user-driven, so every programmatic select runs with isInternalSelectionChanged set and
		/// every input path runs with isUserSelecting set.
		/// </summary>
		private bool isInternalSelectionChanged;
		private bool isUserSelecting;
		private bool updatingCommands;
		/// <summary>
		/// Counts toward IsLocked, so notifications raised while a node's children are being
		/// removed are queued rather than handled inside the removal.
		/// </summary>
		private bool removingChildren;
		/// <summary>
		/// Raised by BeginLock and lowered by EndLock. It affects only Locked, which gates user
		/// input, and has no effect on whether notifications are queued.
		/// </summary>
		private int lockCounter;
		/// <summary>
		/// Nodes whose load errors the hierarchy reported as continuable. SetTreeNodeChecked leaves
		/// them untouched, and every SetNodeChecked call clears the list when it finishes.
		/// </summary>
		private IList<INode> ignoredNodes;
		private bool processingCommand;
		private bool showingPopup;
		private readonly IImageRepository imageRepository;
		private readonly EventHandler<NodeAddedEventArgs> nodeMovedHandler;
		private readonly EventHandler<NodeAddedEventArgs> nodeAddedHandler;
		private readonly EventHandler<NodeEventArgs> nodeChangedHandler;
		private readonly EventHandler<NodeEventArgs> nodeChildrenInvalidatedHandler;
		private readonly EventHandler<NodeEventArgs> nodeDeletedHandler;
		private readonly EventHandler<HierarchyAsyncErrorEventArgs> asyncErrorHandler;
		private readonly EventHandler<NodeEventArgs> nodeChildrenRemovedHandler;
		private readonly EventHandler<NodeEventArgs> refreshStartedHandler;
		private readonly EventHandler refreshedHandler;
		private readonly EventHandler canceledHandler;
		private SolidBrush loadingTextBrush;
		private bool allowShowNodesCount;
		private bool readOnly;
		private bool removingTreeNode;
		private bool allowHasNoSelection;
		private bool navigationWait;
		/// <summary>
		/// Maps each INode to its visual Node by reference identity. It is the single record of
		/// which INodes are shown: CreateTreeNode adds entries and RemoveTreeNode removes them.
		/// </summary>
		private readonly Hashtable hierarchyNodes = new Hashtable(new ReferenceEqualComparer());
		/// <summary>
		/// Maps each registered IHierarchy to the INode its root nodes hang under: null for a
		/// top-level hierarchy, the owning node for a nested one.
		/// </summary>
		private readonly Hashtable rootHierarchyNodes = new Hashtable(new ReferenceEqualComparer());
		private bool allowDefaultAction = true;
		/// <summary>
		/// Notifications deferred while IsLocked is true, replayed first in, first out by
		/// PerformPendingOperations.
		/// </summary>
		private readonly List<PendingOperation> pendingOperations = new List<PendingOperation>();
		private readonly List<NodePath> navigationHistory = new List<NodePath>();
		/// <summary>
		/// Index of the current history entry; -1 when the history is empty.
		/// </summary>
		private int navigationIndex = -1;
		/// <summary>
		/// Hierarchies between RefreshStarted and Refreshed or AsyncError. While this list is
		/// non-empty, the control is Locked and notifications are queued.
		/// </summary>
		private readonly List<IHierarchy> runningHierarchies = new List<IHierarchy>();
		/// <summary>
		/// Kept in registration order. Index 0 is the drop target for drops on empty space and the
		/// hierarchy the Refresh command reloads.
		/// </summary>
		private readonly ArrayList hierarchies = new ArrayList();
		/// <summary>
		/// Characters typed for typeahead search. SearchTimerTick clears them 1000 ms after the
		/// last key press.
		/// </summary>
		private readonly StringBuilder searchPrefix = new StringBuilder(10);
		private readonly List<IHierarchy> checkAllHierarchies = new List<IHierarchy>();
		/// <summary>
		/// Nodes painted as drop targets during a drag, so ResetDropHighlight can restore their
		/// colours.
		/// </summary>
		private readonly Stack<Node> highlightedNodes = new Stack<Node>();
		private bool allowPopupMenu = true;
		/// <summary>
		/// Filters keyed by the path of the node whose children they filter (GetNodePath).
		/// </summary>
		private readonly IDictionary<string, INodesFilter> nodesFilters = new Dictionary<string, INodesFilter>();

		public HierarchyControl()
		{
			InitializeComponent();
			// The image list comes from the shared image repository when that service exists.
			if (ServiceManager.Images != null) {
				this.imageRepository = ServiceManager.Images;
				this.ImageList = imageRepository.Images;
			}
			this.ExtendToRight = true;
			// Handler delegates are created once and kept in fields, so RegisterHierarchyEvents
			// and UnregisterHierarchyEvents subscribe and remove the same instances.
			nodeMovedHandler = new EventHandler<NodeAddedEventArgs>(HandleNodeMoved);
			nodeAddedHandler = new EventHandler<NodeAddedEventArgs>(HandleNodeAdded);
			nodeChangedHandler = new EventHandler<NodeEventArgs>(HandleNodeChanged);
			nodeChildrenInvalidatedHandler = new EventHandler<NodeEventArgs>(HandleNodeChildrenInvalidated);
			nodeDeletedHandler = new EventHandler<NodeEventArgs>(HandleNodeDeleted);
			asyncErrorHandler = new EventHandler<HierarchyAsyncErrorEventArgs>(HandleAsyncError);
			nodeChildrenRemovedHandler = new EventHandler<NodeEventArgs>(HandleNodeChildrenRemoved);
			refreshStartedHandler = new EventHandler<NodeEventArgs>(HandleRefreshStarted);
			refreshedHandler = new EventHandler(HandleHierarchyRefreshed);
			canceledHandler = new EventHandler(HandleHierarchyCanceled);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				// Unsubscribes from every hierarchy still registered, so none of them keeps
				// calling into a disposed control.
				foreach (IHierarchy hierarchy in hierarchies) {
					UnregisterHierarchyEvents(hierarchy);
				}
				if (components != null) {
					components.Dispose();
				}
				if (loadingTextBrush != null) {
					loadingTextBrush.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		public bool Locked {
			// True while a hierarchy is refreshing, while children are being removed, or while
			// BeginLock calls outnumber EndLock calls. Keyboard, mouse, label editing, RefreshNode
			// and the context menu all check it.
			get { return IsLocked() || lockCounter > 0; }
		}

		private bool IsLocked()
		{
			// Only this narrower test decides whether hierarchy notifications are queued.
			// lockCounter blocks user input but never defers notification processing.
			return runningHierarchies.Count > 0 || removingChildren;
		}

		public bool AllowShowNodesCount {
			get { return allowShowNodesCount; }
			set { allowShowNodesCount = value; }
		}

		public bool ReadOnly {
			get { return readOnly; }
			set { readOnly = value; }
		}

		public bool AllowPopupMenu {
			get { return allowPopupMenu; }
			set { allowPopupMenu = value; }
		}

		public bool RemovingTreeNode {
			get { return removingTreeNode; }
			set { removingTreeNode = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new Node SelectedNode {
			get { throw new NotSupportedException("SelectedNode"); }
			set { throw new NotSupportedException("SelectedNode"); }
		}

		public INode FocusedNode {
			get {
				Node focusedNode = this.FocusNode;
				if (focusedNode == null)
					return null;
				return focusedNode.Tag as INode;
			}
			// An INode that is not in the tree sets FocusNode to null.
			set { this.FocusNode = GetNodeByMetaNode(value); }
		}

		public bool AllowHasNoSelection {
			get { return allowHasNoSelection; }
			set { allowHasNoSelection = value; }
		}

		public INode EditNode {
			get {
				// Reports the INode behind the label currently being edited, or null when no edit
				// is active.
				if (this.GetEditingNode() != null)
					return this.GetEditingNode().Tag as INode;
				else
					return null;
			}
		}

		public bool HasHierarchies {
			get { return hierarchies.Count > 0; }
		}

		public NodeCheckMode NodeCheckMode {
			get { return nodeCheckMode; }
			// Any mode other than None switches the tree to three-state boxes and applies that to
			// every existing non-placeholder node. Nodes created later get three-state boxes if
			// they are expandable and two-state boxes otherwise (CreateTreeNode).
			set {
				nodeCheckMode = value;
				this.CheckStates = (nodeCheckMode == NodeCheckMode.None) ? CheckStates.None : CheckStates.ThreeStateCheck;
				NodeCheckStates result = (this.CheckStates == CheckStates.ThreeStateCheck) ? NodeCheckStates.ThreeStateCheck : NodeCheckStates.None;
				SetCheckStates(this.Nodes, result);
			}
		}

		public bool MultipleSelect {
			get { return multipleSelect; }
			set {
				multipleSelect = value;
				// Maps the flag onto the base tree's selection mode.
				this.SelectMode = multipleSelect ? SelectMode.Multiple : SelectMode.Single;
			}
		}

		public bool AllowDefaultAction {
			get { return allowDefaultAction; }
			set {
				allowDefaultAction = value;
				// When this is true, the base tree toggles expansion on double click.
				// HandleDoubleClick runs its own double-click logic only when it is false.
				this.DoubleClickExpand = allowDefaultAction ? ClickExpandAction.Toggle : ClickExpandAction.None;
			}
		}

		public new IList<INode> SelectedNodes {
			get {
				// Order of precedence: the frozen drag selection, then the mouse-down node, then
				// the base selection sorted into top-to-bottom tree order. Example: selecting the
				// node at positions 0/2 and then 0/1 returns [0/1, 0/2].
				if (dragSelectedNodes != null)
					return dragSelectedNodes;
				if (mouseDownNode != null)
					return new List<INode> { (INode)mouseDownNode.Tag };

				SelectedNodeCollection selectedNodes = base.SelectedNodes;
				// Keys are index paths from GetPosition; the comparer reads them from the root
				// end, so ancestors come before descendants and earlier siblings before later
				// ones.
				SortedList<IList<int>, Node> list = new SortedList<IList<int>, Node>(selectedNodes.Count, new NodePositionComparer());
				foreach (Node node in selectedNodes) {
					list.Add(NodePositionComparer.GetPosition(node), node);
				}
				List<INode> result = new List<INode>(selectedNodes.Count);
				for (int i = 0; i < selectedNodes.Count; i++) {
					result.Add((INode)list.Values[i].Tag);
				}
				return result;
			}
		}

		public void BeginLock()
		{
			// Calls must be paired with EndLock. Only the counter changes, so nothing is triggered
			// when it returns to zero.
			lockCounter++;
		}

		public void EndLock()
		{
			lockCounter--;
		}

		public override void OnAfterDeselect(Node n)
		{
			base.OnAfterDeselect(n);
		}

		public override void OnAfterSelect(Node node)
		{
			base.OnAfterSelect(node);
		}

		public override void OnAfterSelectionChanged()
		{
			base.OnAfterSelectionChanged();
			// Internal selection changes, or any change with NavigationWait off, raise
			// SelectionChanged at once.
			if (!NavigationWait || isInternalSelectionChanged) {
				this.OnSelectionChanged();
				return;
			}
			// User changes with NavigationWait on start the 300 ms navigation timer instead;
			// NavigationTimerTick raises SelectionChanged when it fires. The path is left empty
			// here because HandleAfterSelect supplies the real one.
			if (!isNavigating && !navigationTimer.Enabled) {
				navigationTimer.SetPath(NodePath.Empty);
				navigationTimer.Start();
			}
		}

		public override bool OnBeforeExpand(Node n)
		{
			INode node = n == null ? null : n.Tag as INode;
			// Nodes flagged IsAlwaysLeaf never expand, whatever children they have.
			if (node != null && node.IsAlwaysLeaf)
				return false;
			return base.OnBeforeExpand(n);
		}

		public void AddHierarchy(IHierarchy hierarchy)
		{
			// Registers the hierarchy at top level and loads its roots. Unless an empty selection
			// is allowed, the first top-level node is then selected when nothing is selected. A
			// null Node passed to SelectNode is ignored.
			AddHierarchyCore(hierarchy, null);
			Node selectedNode = null;
			if (!AllowHasNoSelection && this.SelectedNodes.Count == 0 && this.Nodes.Count > 0) {
				selectedNode = this.Nodes[0];
			}
			SelectNode(selectedNode, true);
		}

		public void RemoveHierarchy(IHierarchy hierarchy)
		{
			// Removes the hierarchy's nodes and also unregisters it, unlike the children-removed
			// path, which only clears nodes.
			RemoveHierarchyCore(hierarchy, true);
		}

		public void ExpandNode(INode node)
		{
			Node item = GetNodeByMetaNode(node);
			if (item != null)
				item.Expand();
		}

		public void CollapseNode(INode node)
		{
			Node item = GetNodeByMetaNode(node);
			if (item != null)
				item.Collapse();
		}

		public void EditNodeText(INode node)
		{
			// Selects the node, ends any edit already running, and starts editing only when the
			// node allows text editing and is in the tree.
			SelectNode(node, true);
			EndNodeEditing();
			if (node != null && node.CanEditText) {
				Node item = GetNodeByMetaNode(node);
				if (item != null)
					item.BeginEdit();
			}
		}

		public bool IsNodeExpanded(INode node)
		{
			Node item = GetNodeByMetaNode(node);
			return item != null && item.IsExpanded;
		}

		public bool IsNodeSelected(INode node)
		{
			Node item = GetNodeByMetaNode(node);
			return item != null && item.IsSelected;
		}

		public bool IsNodeChecked(INode node)
		{
			Node item = GetNodeByMetaNode(node);
			return item != null && item.Checked;
		}

		public void SelectNode(INode node, bool clearCurrent)
		{
			// A null node with clearCurrent deselects everything. A null node without it, or an
			// INode not in the tree, changes nothing.
			if (node == null && clearCurrent) {
				this.DeselectAll();
				return;
			}

			// Clears the refresh snapshot, so a refresh that finishes later does not replace this
			// explicit choice with the node saved when it started.
			this.savedNodeText = null;
			this.savedParentNode = null;
			this.savedNodeIndex = -1;
			// Also marks the one node HandleBeforeSelect accepts while the control is Locked.
			this.nodeToSelect = GetNodeByMetaNode(node);
			if (nodeToSelect == null)
				return;

			// When a filtered ancestor hides the node, a warning is shown and the nearest such
			// ancestor is selected instead.
			Node nodeToExpand = GetInvisibleFilteredNode(nodeToSelect);
			if (nodeToExpand != null) {
				ServiceManager.Messages.ShowWarning(this, ControlsSR.CantSelectNodeMessage, node.DisplayText);
				SelectNode(nodeToExpand, clearCurrent);
				return;
			}

			// A node hidden by its own parent's filter is not selected.
			if (this.nodeToSelect.Visible) {
				this.SelectNode(this.nodeToSelect, clearCurrent);
			}
		}

		public void DeselectNode(INode node)
		{
			Node item = GetNodeByMetaNode(node);
			if (item != null && item == base.SelectedNode) {
				base.SelectedNode = null;
			}
		}

		public void SetNodeChecked(INode node, CheckState checkState)
		{
			// In MultiDimensional mode, CheckNodeRecursive may first force the subtree to load,
			// and Indeterminate is rejected. In the other modes, the state is applied at once to
			// the loaded tree nodes. A null node means the whole tree. Check mode None ignores the
			// call.
			if (this.NodeCheckMode != NodeCheckMode.None) {
				this.checkedParentNode = node;
				try {
					switch (NodeCheckMode) {
						case NodeCheckMode.MultiDimensional:
							if (checkState == CheckState.Indeterminate)
								throw new ArgumentException();
							CheckNodeRecursive(node, checkState);
							break;

						default:
							ApplyCheckState(checkState);
							break;
					}
				}
				finally {
					// Runs for every call, even one that threw: errors recorded during a
					// load-for-check no longer shield nodes, and user check clicks are accepted
					// again.
					if (this.ignoredNodes != null) {
						this.ignoredNodes.Clear();
						this.ignoredNodes = null;
					}
					this.checkedParentNode = null;
				}
			}
		}

		public INode GetTopLevelNode(INode node)
		{
			Node item = GetNodeByMetaNode(node);
			if (item != null) {
				// Walks up the visual parents to the top-level node.
				while (item.Parent != null) {
					item = item.Parent;
				}
			}
			if (item == null)
				return null;
			return (INode)item.Tag;
		}

		public INode FindNode(object nodeObject)
		{
			// Walks only displayed nodes, so nodes under collapsed parents are not found.
			// NodeObject is compared by reference.
			for (Node item = this.GetFirstNode(); item != null; item = item.NextDisplayedNode) {
				INode node = (INode)item.Tag;
				if (node.NodeObject == nodeObject)
					return node;
			}
			return null;
		}

		public void DeleteNode(INode node)
		{
			if (node != null) {
				try {
					// The node decides both whether deletion is allowed and whether the user
					// confirmed it. The wait indicator runs only while the hierarchy deletes.
					if (node.CanDeleteNode && node.ConfirmDeleteNode()) {
						ServiceManager.Wait.Start();
						Node nodeToSelect = null;
						bool focused = this.Focused;
						try {
							Node item = GetNodeByMetaNode(node);
							// When the node is its parent's only child, the parent is remembered
							// as the next selection.
							if (item != null && item.Parent != null && item.ParentNodes.Count == 1) {
								nodeToSelect = item.Parent;
							}
							node.ParentHierarchy.DeleteNode(node);
						}
						finally {
							// The parent is selected only if the node really left the tree. If the
							// deletion was queued or did not happen, the selection stays as it is.
							if (nodeToSelect != null && GetNodeByMetaNode(node) == null) {
								this.isInternalSelectionChanged = true;
								try {
									this.SelectNode(nodeToSelect, false, false);
								}
								finally {
									this.isInternalSelectionChanged = false;
								}
							}
							// Keyboard focus is returned if the control had it before the
							// deletion.
							if (focused) {
								this.Focus();
							}
							ServiceManager.Wait.Stop();
						}
					}
				}
				finally {
					// Any label edit ends whether or not the deletion went ahead.
					EndNodeEditing();
				}
			}
		}

		public string GetNodePath(INode node)
		{
			Node currentNode = this.GetNodeByMetaNode(node);
			// An INode that is not in the tree has an empty path.
			if (currentNode == null)
				return string.Empty;
			return GetNodePath(currentNode);
		}

		private static string GetNodePath(Node currentNode)
		{
			// Example: a node C under B under A gives A, separator, B, separator, C. The loop
			// appends a separator after every text, and the last one is removed afterwards.
			List<string> list = new List<string>();
			do {
				list.Add(((INode)currentNode.Tag).DisplayText);
				currentNode = currentNode.Parent;
			} while (currentNode != null);
			var strBuilder = new StringBuilder();
			for (int i = list.Count - 1; i >= 0; i--) {
				strBuilder.Append(list[i]).Append(PathSeparator);
			}
			strBuilder.Remove(strBuilder.Length - 1, 1);
			return strBuilder.ToString();
		}

		private Node GetInvisibleFilteredNode(Node node)
		{
			// Returns the nearest ancestor that has a filter and hides the child on the path down
			// to this node. Returns null when there is no such ancestor, including for top-level
			// nodes.
			bool nodeVisible = node.Visible;
			node = node.Parent;
			if (node == null)
				return null;

			if (IsFilteredOut(node) && !nodeVisible)
				return node;

			return GetInvisibleFilteredNode(node);
		}

		#region public Event

		public event EventHandler<NodeStateChangeEventArgs> NodeStateChanged;

		public event EventHandler SelectionChanged;

		public event DataObjectCreatedEventHandler DataObjectCreated;

		#endregion

		#region IShortcutContextProvider Members

		public virtual string ShortcutContext {
			// Subclasses supply the context name; here it is empty.
			get { return string.Empty; }
		}

		#endregion

		#region ICommandTarget Members

		public void BeginUpdateCommand()
		{
			// UpdateCommand treats calls inside this bracket as coming from a popup and forwards
			// them to the popup service.
			this.updatingCommands = true;
		}

		public void EndUpdateCommand()
		{
			this.updatingCommands = false;
		}

		public void RegisterCommandHandlers(string commandName, string commandGroup, Devart.Shell.CommandHandler invoke, Devart.Shell.CommandHandler update)
		{
			// Always throws; commands reach this control only through UpdateCommand and
			// InvokeCommand.
			throw new InvalidOperationException();
		}

		public CommandStatus UpdateCommand(ICommand command, object instance)
		{
			// The status stays Unknown when the command is neither a built-in one nor forwarded to
			// the popup service.
			CommandStatus status = CommandStatus.Unknown;
			UpdateCommand(command, ref status, instance);
			return status;
		}

		public CommandStatus InvokeCommand(ICommand command, object instance)
		{
			var status = CommandStatus.Unknown;
			InvokeCommand(command, ref status, instance);
			return status;
		}

		#endregion

		#region INavigationControl Members

		public bool CanNavigateBack {
			// Example: with 3 entries and index 1, both directions are possible; with index 2,
			// only back is.
			get { return navigationHistory.Count > 0 && this.navigationIndex > 0; }
		}

		public bool CanNavigateForward {
			get { return navigationHistory.Count > 0 && this.navigationIndex + 1 < navigationHistory.Count; }
		}

		public bool NavigationWait {
			get { return navigationWait; }
			set { navigationWait = value; }
		}

		public IDictionary<string, INodesFilter> NodesFilters {
			get { return this.nodesFilters; }
		}

		public bool Contains(INode node)
		{
			return GetNodeByMetaNode(node) != null;
		}

		public INodesFilter GetNodesFilter(INode node)
		{
			if (node == null)
				return null;
			// Returns the filter registered under the node's current path, or null when there is
			// none or the node is not shown.
			Node nodeInTree = (Node)this.hierarchyNodes[node];
			if (nodeInTree == null)
				return null;
			INodesFilter result;
			GetNodeFilter(nodeInTree, out result);
			return result;
		}

		public void ApplyFilter(INode node, INodesFilter filter)
		{
			if (node == null)
				throw new ArgumentNullException("node");
			// All argument checks run before anything is stored, because the key is computed
			// before the null filter throws.
			if (node.IsAlwaysLeaf || !node.AllowFilterChildren)
				throw new ArgumentException("The node can not be filtered.");
			Node currentNode = (Node)hierarchyNodes[node];
			if (currentNode == null)
				throw new InvalidOperationException("The node was not found in the tree view.");
			// The filter is stored under the node's path, so children loaded later get it through
			// ApplyNodeFilter and HandleAfterExpand.
			this.NodesFilters[GetNodePath(currentNode)] = filter ?? throw new ArgumentNullException("filter");
			// Children are filtered now only if they are actually present, which SpecialCondition
			// tests.
			if (this.SpecialCondition(node, currentNode)) {
				ApplyFilter(currentNode, node, filter);
			}
			// Passing true adds the filtered marker to the caption even when counts are not shown.
			this.UpdateNodeText(currentNode, node, true);
		}

		public void RemoveFilter(INode node)
		{
			if (node == null)
				throw new ArgumentNullException("node");
			Node currentNode = (Node)hierarchyNodes[node];
			if (currentNode == null)
				throw new InvalidOperationException("The node was not found in the tree view.");
			this.NodesFilters.Remove(GetNodePath(currentNode));
			// Loaded children are made visible again; the filter is already removed, so children
			// loaded later stay visible too.
			if (SpecialCondition(node, currentNode)) {
				NodeCollection nodes = currentNode.Nodes;
				for (int i = 0; i < nodes.Count; i++) {
					nodes[i].Visible = true;
				}
			}
			this.UpdateNodeText(currentNode, node, false);
		}

		public void UpdateNodesText()
		{
			// Starts at the first node, follows NextNode, and rebuilds each caption with the
			// current count and filter markers.
			for (Node node = this.GetFirstNode(); node != null; node = node.NextNode) {
				INode node2 = node.Tag as INode;
				if (node2 != null) {
					UpdateNodeText(node, node2, false);
				}
			}
		}

		public void NavigateBack()
		{
			NavigateBackForward(false);
		}

		public void NavigateForward()
		{
			NavigateBackForward(true);
		}

		#endregion

		#region HierarchyTreeView Members

		public void RefreshNode()
		{
			Node selectedNode = this.GetSelectedTreeViewNode();
			if (selectedNode == null)
				return;
			// Ignored while Locked, so a new refresh cannot start while another refresh or a
			// children removal runs. The refresh is started on the selected node, or on the
			// focused node when nothing is selected.
			if (Locked)
				return;
			var node = (INode)selectedNode.Tag;
			if (node == null)
				return;
			node.ParentHierarchy.StartRefresh(node);
		}

		public void CancelOperation()
		{
			// Stops every running refresh, collapses the node that was loading, and gives it back
			// its placeholder so it can be expanded again.
			for (int i = 0; i < this.runningHierarchies.Count; i++) {
				this.runningHierarchies[i].StopRefresh();
			}
			this.CollapseLoadingNode();
			this.EnsureFakeNodeExist(GetNodeByMetaNode(this.refreshingNode));
		}

		public void ClearHierarchies()
		{
			// Unsubscribes every registered hierarchy and empties all maps, the tree and the
			// history. No HierarchyRemoved events are raised here.
			foreach (IHierarchy hierarchy in this.rootHierarchyNodes.Keys) {
				UnregisterHierarchyEvents(hierarchy);
			}
			lock (this.hierarchyNodes.SyncRoot) {
				this.hierarchyNodes.Clear();
			}
			lock (rootHierarchyNodes.SyncRoot) {
				this.rootHierarchyNodes.Clear();
			}
			lock (this.hierarchies.SyncRoot) {
				this.hierarchies.Clear();
			}
			this.Nodes.Clear();
			this.HideToolTip(false);
			this.navigationHistory.Clear();
			this.navigationIndex = -1;
			this.OnCanNavigateChanged();
		}

		public void SetTopNode(INode node)
		{
			Node item = GetNodeByMetaNode(node);
			if (item != null) {
				SetTopNode(item, false, true);
			}
		}

		public void SetNodeVisible(INode node, bool visible)
		{
			Node item = GetNodeByMetaNode(node);
			if (item != null) {
				item.Visible = visible;
			}
		}

		public void SetTreeNodesChecked(INode node, CheckState checkState)
		{
			// Changes only the visual boxes: handling is suppressed, parents are not updated and
			// NodeStateChanged is not raised. A null node means every top-level node and all their
			// loaded descendants.
			this.preventCheckHandling = true;
			if (node == null) {
				foreach (Node item in this.Nodes) {
					SetTreeNodeChecked(item, checkState, false);
				}
			}
			else {
				Node item = GetNodeByMetaNode(node);
				if (item != null) {
					SetTreeNodeChecked(item, checkState, false);
				}
			}
			this.preventCheckHandling = false;
		}

		#endregion

		#region HiearchyWindow Members

		public INode GetSelectedNode()
		{
			// Falls back to the focused node when the base tree has no selected node.
			Node selectedNode = GetSelectedTreeViewNode();
			if (selectedNode != null) {
				return (INode)selectedNode.Tag;
			}
			return null;
		}

		public object CreateDataObject(INode node)
		{
			// The node must implement IHierarchyDropSource. Nodes that report no data object yield
			// null.
			if (!((IHierarchyDropSource)node).HasDataObject)
				return null;
			IDataObject nodeData = ((IHierarchyDropSource)node).CreateDataObject();
			try {
				// Stores the INode itself under a custom format so that HandleDragDrop can recover
				// it. Any failure is reported and yields null.
				nodeData.SetData("CF_META_DATA_NODE", node);
			}
			catch (Exception ex) {
				ServiceManager.HandleException(this, ex);
				return null;
			}
			// DataObjectCreated subscribers may replace the object. A registered
			// IDataObjectConverter wraps the result for OLE transfer.
			OnDataObjectCreated(node, ref nodeData);
			if (ServiceManager.Container.IsRegistered<IDataObjectConverter>())
				return ServiceManager.Container.Resolve<IDataObjectConverter>().ConvertToOleDataObject(nodeData);
			return nodeData;
		}

		#endregion

		#region Filters

		private bool IsFilteredOut(Node node)
		{
			// With no filters at all, no path string is built.
			if (NodesFilters.Count == 0)
				return false;
			return NodesFilters.ContainsKey(GetNodePath(node));
		}

		private bool GetNodeFilter(Node node, out INodesFilter filter)
		{
			if (NodesFilters.Count == 0) {
				filter = null;
				return false;
			}
			return NodesFilters.TryGetValue(GetNodePath(node), out filter);
		}

		private void ApplyNodeFilter(Node treeNode, Node parentTreeNode, INode parentNode)
		{
			INodesFilter filter;
			if (parentNode != null && parentNode.AllowFilterChildren && GetNodeFilter(parentTreeNode, out filter)) {
				// Sets one child's visibility from its parent's filter, but only when the parent
				// allows filtering and has a filter stored under its path.
				treeNode.Visible = filter.Match(treeNode.Tag);
			}
		}

		private void ApplyFilter(Node treeNode, INode node, INodesFilter filter)
		{
			// Visibility of every child follows the filter's Match result for that child's INode.
			for (int i = 0; i < treeNode.Nodes.Count; i++) {
				Node child = treeNode.Nodes[i];
				child.Visible = filter.Match(child.Tag);
			}
		}

		private int GetVisibleChildCount(Node treeNode)
		{
			int collectionCount = 0;
			// Skips the run of children from index 0 whose NodeObject is an ICollection. Example:
			// 4 visible children whose first two hold collections give a count of 2.
			while (collectionCount < treeNode.Nodes.VisibleCount && ((INode)treeNode.Nodes[collectionCount].Tag).NodeObject is ICollection) {
				collectionCount++;
			}
			return treeNode.Nodes.VisibleCount - collectionCount;
		}

		private void RemoveNodeFilters(INode node)
		{
			if (NodesFilters.Count > 0) {
				string text = node.DisplayText;
				// Keys are copied to an array so the dictionary can be changed inside the loop.
				// Any key with a segment equal to the deleted node's text, at any depth, is
				// removed (ordinal comparison).
				string[] keys = NodesFilters.Keys.ToArray();
				for (int i = 0; i < keys.Length; i++) {
					foreach (string part in keys[i].Split(PathSeparator)) {
						if (string.Equals(part, text, StringComparison.Ordinal)) {
							NodesFilters.Remove(keys[i]);
							break;
						}
					}
				}
			}
		}

		private void RenameNodeFilters(INode node)
		{
			// Runs only after a label edit has set editedNode; the parameter only gates the call.
			if (node == null || editedNode == null)
				return;
			if (NodesFilters.Count > 0) {
				string[] keys = NodesFilters.Keys.ToArray();
				for (int i = 0; i < keys.Length; i++) {
					string[] parts = keys[i].Split(PathSeparator);
					for (int j = 0; j < parts.Length; j++) {
						// Rewrites the first segment equal to the pre-edit text and keeps the same
						// filter under the new key. Example: key A·B becomes A·C after B is
						// renamed to C.
						if (string.Equals(parts[j], editedNodeOldText, StringComparison.Ordinal)) {
							parts[j] = editedNode.DisplayText;
							INodesFilter filter = NodesFilters[keys[i]];
							NodesFilters.Remove(keys[i]);
							NodesFilters[string.Join(PathSeparator.ToString(), parts)] = filter;
							break;
						}
					}
				}
			}
			// Clears the edit record, so a later unrelated NodeChanged does not rename keys again.
			editedNode = null;
			editedNodeOldText = null;
		}

		private void UpdateNodeText(Node treeNode, INode node, bool filtered = false)
		{
			// A node counts as filtered when asked, or when it allows filtering and has a stored
			// filter.
			bool isFiltered = filtered || node.AllowFilterChildren && IsFilteredOut(treeNode);
			// Counts are shown only for loaded children (no placeholder), and a count of 0 is
			// shown only for filtered nodes.
			bool showCount = AllowShowNodesCount && node.AllowCountChildren && GetFakeNode(treeNode) == null;
			int count = 0;
			if (showCount) {
				count = GetVisibleChildCount(treeNode);
				showCount = isFiltered || count > 0;
			}
			// Caption forms: Text (marker: n), Text (marker), Text (n), or plain Text. Example:
			// filtered with 3 visible children gives Text (marker: 3).
			if (isFiltered && showCount) {
				treeNode.Text = string.Format(CultureInfo.CurrentCulture, "{0} ({1}: {2})", node.DisplayText, ControlsSR.NodeFiltered, count);
				return;
			}
			if (isFiltered) {
				treeNode.Text = string.Format(CultureInfo.CurrentCulture, "{0} ({1})", node.DisplayText, ControlsSR.NodeFiltered);
				return;
			}
			if (showCount) {
				treeNode.Text = string.Format(CultureInfo.CurrentCulture, "{0} ({1})", node.DisplayText, count);
				return;
			}
			treeNode.Text = node.DisplayText;
		}

		#endregion

		#region Clipboard

		private object CreateDataObject(IList<INode> nodes)
		{
			// A single node goes through the single-node path, including DataObjectCreated and the
			// converter.
			if (nodes.Count == 1)
				return CreateDataObject(nodes[0]);
			// Every node must be able to produce a data object, otherwise nothing is created. Any
			// exception while building them aborts with null.
			foreach (INode node in nodes) {
				if (!((IHierarchyDropSource)node).HasDataObject)
					return null;
			}
			var dataObjects = new List<IDataObject>(nodes.Count);
			foreach (INode node in nodes) {
				IDataObject nodeData = null;
				try {
					nodeData = ((IHierarchyDropSource)node).CreateDataObject();
					nodeData.SetData("CF_META_DATA_NODE", node);
				}
				catch (Exception ex) {
					ServiceManager.HandleException(this, ex);
					return null;
				}
				if (nodeData != null) {
					dataObjects.Add(nodeData);
				}
			}
			// The list of per-node objects is packed under one custom format, which HandleDragDrop
			// unpacks.
			DataObject dataObject = new DataObject(DataFormats.GetFormat("CF_DATA_OBJECTS").Name, dataObjects);
			if (ServiceManager.Container.IsRegistered<IDataObjectConverter>())
				return ServiceManager.Container.Resolve<IDataObjectConverter>().ConvertToOleDataObject(dataObject);
			return dataObject;
		}

		public void CopyNodes()
		{
			IList<INode> nodes = SelectedNodes;
			if (nodes.Count == 0)
				return;
			// For several nodes, only the id string from each node's data object is copied, and
			// only when every node can produce one.
			if (nodes.Count > 1) {
				foreach (INode node in nodes) {
					if (!((IHierarchyDropSource)node).HasDataObject)
						return;
				}
				var ids = new List<string>(nodes.Count);
				foreach (INode node in nodes) {
					IDataObject nodeData = ((IHierarchyDropSource)node).CreateDataObject();
					if (nodeData != null) {
						object id = nodeData.GetData("CF_DATA_OBJECT_ID");
						if (id != null) {
							ids.Add((string)id);
						}
					}
				}
				ClipboardUtils.SetDataToClipboard(ids, DataFormats.GetFormat("CF_DATA_OBJECT_IDS").Name);
				return;
			}
			INode selectedNode = nodes[0];
			// A single node copies its data object, or its display text when it has none. If
			// creating the object fails, an empty string is copied.
			object data = string.Empty;
			if (selectedNode != null) {
				if (((IHierarchyDropSource)selectedNode).HasDataObject) {
					object dataObject = CreateDataObject(selectedNode);
					if (dataObject != null) {
						data = dataObject;
					}
				}
				else {
					data = selectedNode.DisplayText;
				}
			}
			if (data != null) {
				ClipboardUtils.SetDataToClipboard(data, true);
			}
		}

		#endregion

		#region Input

		protected override bool ProcessDialogKey(Keys keyData)
		{
			// While Locked, every dialog key is swallowed. Escape is consumed when it ends an
			// active label edit.
			if (Locked || keyData == Keys.Escape && EndNodeEditing())
				return true;
			toggleCheckKeyPressed = ((int)keyData & 0x2E) > 0;
			if (Nodes.Count > 0) {
				Node lastNode = Nodes[Nodes.LastVisibleIndex];
				if (toggleCheckKeyPressed && GetSelectedTreeViewNode() == lastNode) {
					lastNode.Checked = !lastNode.Checked;
				}
			}
			// isUserSelecting lets HandleBeforeSelect accept keyboard selection, and
			// processingDialogKey keeps keyboard moves out of the navigation history.
			isUserSelecting = true;
			processingDialogKey = true;
			try {
				return base.ProcessDialogKey(keyData);
			}
			finally {
				isUserSelecting = false;
				processingDialogKey = false;
			}
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// Ignored while Locked. With check boxes on, a leading whitespace character does not
			// start a search.
			if (Locked || NodeCheckMode != NodeCheckMode.None && searchPrefix.Length == 0 && char.IsWhiteSpace(e.KeyChar))
				return;
			base.OnKeyPress(e);
			// Characters accumulate into one prefix. Restarting the 1000 ms timer keeps the prefix
			// alive while typing continues.
			searchPrefix.Append(e.KeyChar);
			searchTimer.Stop();
			searchTimer.Start();
			SearchNode();
		}

		protected override bool IsInputChar(char charCode)
		{
			// Every character reaches OnKeyPress, which feeds typeahead search.
			return true;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			this.toggleCheckKeyPressed = false;
			if (!Locked) {
				// The selection before the click is kept so that HandleShiftSelect can check the
				// range between it and the clicked node.
				Node selectedNode = base.SelectedNode;
				this.OnBeforeMouseDown(e);
				// Lets the base tree change the selection for this click; HandleBeforeSelect would
				// cancel it otherwise.
				this.isUserSelecting = true;
				try {
					base.OnMouseDown(e);
					Node node = base.GetNodeAt(e.Y);
					if (node != null) {
						HandleShiftSelect(this, selectedNode, node);
					}
				}
				finally {
					this.isUserSelecting = false;
					this.OnAfterMouseDown(e);
				}
			}
		}

		protected void OnBeforeMouseDown(MouseEventArgs e)
		{
			BeforeMouseDown?.Invoke(this, e);
		}

		protected void OnAfterMouseDown(MouseEventArgs e)
		{
			AfterMouseDown?.Invoke(this, e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			// AutoEdit is turned back on at the next mouse-up after OnGotFocus turned it off.
			this.AutoEdit = true;
		}

		protected override void OnGotFocus(EventArgs e)
		{
			this.AutoEdit = false;
			// isUserSelecting is cleared while the base handles focus, so any selection it
			// attempts is cancelled by HandleBeforeSelect; the previous value is then restored.
			bool old = this.isUserSelecting;
			this.isUserSelecting = false;
			base.OnGotFocus(e);
			this.isUserSelecting = old;
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// Scrolling ends any label edit first.
			this.EndNodeEditing();
			base.OnMouseWheel(e);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// With no nodes while Locked, the control repaints so the loading caption drawn by
			// OnPaint fits the new size.
			if (this.Locked) {
				if (this.Nodes.Count == 0) {
					this.Refresh();
				}
			}
		}

		protected override void OnFontChanged(EventArgs e)
		{
			// Applies the new font to every mapped node; placeholders are not in the map and keep
			// theirs.
			foreach (DictionaryEntry entry in hierarchyNodes) {
				((Node)entry.Value).NodeFont = this.Font;
			}
		}

		protected void DoDelete(INode node)
		{
			// The global Delete command gets the first chance. DeleteNode runs only when no
			// handler reports Handled.
			if (ServiceManager.Commands.InvokeCommand("Delete", "Standard", null) != CommandStatus.Handled) {
				this.DeleteNode(node);
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			Form form = this.FindForm();
			// Delete, F2 and F5 act here only when the control sits on a modal form.
			bool modal = form != null && form.Modal;
			INode selectedNode = this.GetSelectedNode();
			switch (e.KeyCode) {
				// Keypad * is marked handled, and base OnKeyDown is not called from this override
				// for any key.
				case Keys.Multiply:
					e.Handled = true;
					break;
				case Keys.Space:
					// Plain Space flips the selected node's box when check boxes are on;
					// HandleAfterCheck then applies the result.
					if ((e.Modifiers == Keys.None) && (this.NodeCheckMode != NodeCheckMode.None)) {
						if (base.SelectedNode != null) {
							base.SelectedNode.Checked = !base.SelectedNode.Checked;
						}
					}
					break;
				case Keys.Delete:
					if (modal && !ReadOnly && e.Modifiers == Keys.None)
						DoDelete(selectedNode);
					break;
				case Keys.Return:
					if (selectedNode != null) {
						// Enter always raises NodeDoubleClick. Without modifiers it also toggles
						// expansion when the node's own double-click handler returns false.
						OnNodeDoubleClick(selectedNode.ParentHierarchy, selectedNode);
						if (e.Modifiers == Keys.None) {
							if (!selectedNode.OnDoubleClick()) {
								Node selNode = GetNodeByMetaNode(selectedNode);
								if (selNode != null)
									selNode.Toggle();
							}
						}
					}
					break;
				case Keys.F2:
					if (modal && selectedNode != null && e.Modifiers == Keys.None)
						this.EditNodeText(selectedNode);
					break;
				case Keys.F5:
					if (modal && e.Modifiers == Keys.None) {
						this.RefreshNode();
					}
					break;
			}
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			// The context-menu key, or Shift+F10, opens the menu just below the centre of the
			// selected node.
			if ((e.KeyCode == Keys.Apps && e.Modifiers == Keys.None)
				|| (e.KeyCode == Keys.F10 && e.Modifiers == Keys.Shift)) {
				var node = this.GetSelectedNode();
				if (node != null) {
					var treenode = this.GetSelectedTreeViewNode();
					var point = new Point(treenode.Bounds.Left + (treenode.Bounds.Width / 2), treenode.Bounds.Bottom);
					DisplayContextMenu(this.PointToScreen(this.NodePointToClient(point)));

					e.Handled = true;
				}
			}

			// Releasing Shift clears the toggle flag set in ProcessDialogKey.
			if (e.KeyCode == Keys.ShiftKey && toggleCheckKeyPressed) {
				this.toggleCheckKeyPressed = false;
			}

			base.OnKeyUp(e);
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);
			if (this.Locked) {
				// While Locked with no nodes yet, a loading caption is drawn over the display area
				// in the brush created by OnVisualServiceStyleChanged.
				if (this.Nodes.Count == 0) {
					pe.Graphics.DrawString(StringsRes.TreeNodeLoading + "...", this.Font, this.loadingTextBrush, this.GetDisplayBounds());
				}
			}
			AfterPaint?.Invoke(this, EventArgs.Empty);
		}

		#endregion

		#region HierarchyTreeView Overrides

		protected internal override DefaultNodeVC CreateDefaultNodeVC()
		{
			// Supplies the node view-controller this control uses instead of the base default.
			return new HierarchyNodeVC();
		}

		protected virtual void OnSelectionChanged()
		{
			SelectionChanged?.Invoke(this, EventArgs.Empty);
		}

		#endregion

		#region HierarchyTreeView Methods

		private bool SpecialCondition(INode node, Node treeNode)
		{
			// True when the node's children are really present: it is expanded, or it does not
			// have exactly one placeholder child. Filters touch children only in this case.
			if (node.IsExpanded || treeNode.Nodes.Count != 1 || !IsFakeNode(treeNode.Nodes[0]))
				return true;
			return false;
		}

		private Node FindString(Node startNode, string nodeText)
		{
			// Case-insensitive prefix search over displayed nodes from startNode, wrapping at most
			// once to the first node. A null start begins at the top and does not wrap. Returns
			// null when nothing matches.
			bool wrapped = false;
			if (startNode == null) {
				wrapped = true;
				startNode = this.GetFirstNode();
			}
			while (startNode != null) {
				if ((startNode.Text != null ? startNode.Text.Length : 0) >= nodeText.Length &&
				    string.Compare(startNode.Text, 0, nodeText, 0, nodeText.Length, true) == 0)
					return startNode;
				startNode = startNode.NextDisplayedNode;
				if (!wrapped && startNode == null) {
					wrapped = true;
					startNode = this.GetFirstNode();
				}
			}
			return null;
		}

		private void SelectNode(Node node, bool clearCurrent)
		{
			// Null or already-selected nodes are skipped. The internal flag makes
			// HandleBeforeSelect accept the change. The base call receives the inverse of
			// clearCurrent as its third argument.
			if (node == null || node.IsSelected)
				return;
			this.isInternalSelectionChanged = true;
			try {
				this.SelectNode(node, false, !clearCurrent);
			}
			finally {
				this.isInternalSelectionChanged = false;
			}
		}

		private void HandleNodeMoved(object sender, NodeAddedEventArgs e)
		{
			// This and the next four handlers share one pattern: while a refresh or a children
			// removal is in progress, the event is queued under the name PerformPendingOperations
			// switches on; otherwise it is processed at once.
			if (IsLocked()) {
				pendingOperations.Add(new PendingOperation("NodeMovedOperation", e));
				return;
			}
			ProcessNodeMoved(e);
		}

		private void HandleNodeAdded(object sender, NodeAddedEventArgs e)
		{
			if (IsLocked()) {
				pendingOperations.Add(new PendingOperation("NodeAdded", e));
				return;
			}
			ProcessNodeAdded(e);
		}

		private void HandleNodeDeleted(object sender, NodeEventArgs e)
		{
			if (IsLocked()) {
				pendingOperations.Add(new PendingOperation("NodeDeleted", e));
				return;
			}
			ProcessNodeDeleted(e);
		}

		private void HandleNodeChanged(object sender, NodeEventArgs e)
		{
			if (IsLocked()) {
				pendingOperations.Add(new PendingOperation("NodeChanged", e));
				return;
			}
			ProcessNodeChanged(e);
		}

		private void HandleNodeChildrenRemoved(object sender, NodeEventArgs e)
		{
			if (IsLocked()) {
				pendingOperations.Add(new PendingOperation("NodeChildrenRemoved", e));
				return;
			}
			ProcessNodeChildrenRemoved(e);
		}

		private void HandleNodeChildrenInvalidated(object sender, NodeEventArgs e)
		{
			// Never queued: the loading-caption timer is stopped and the children are loaded
			// immediately.
			this.refreshProgressTimer.Stop();
			this.LoadChildren(e.Hierarchy, e.Node);
		}

		private void HandleAsyncError(object sender, HierarchyAsyncErrorEventArgs e)
		{
			// handleException turns false only for a continuable error that a HierarchyError
			// subscriber saw. For other errors, subscribers are notified but the exception is
			// still reported unless the user aborted.
			bool handleException = true;
			if (e.CanContinue) {
				handleException = !OnHierarchyError(e);
				// Unless the choice was Abort, a continuable error leaves the refresh running and
				// records the failing node so later checks skip it.
				if (e.ErrorAction != HierarchyErrorAction.Abort) {
					if (e.Node != null) {
						if (this.ignoredNodes == null)
							this.ignoredNodes = new List<INode>();
						this.ignoredNodes.Add(e.Node);
					}
					return;
				}
			}
			else
				OnHierarchyError(e);
			// Errors that end the refresh are reported through the exception handler, or only
			// traced when handled or aborted by the user.
			this.refreshProgressTimer.Stop();
			if (handleException && !e.OperationWasAbortedByUser)
				ServiceManager.HandleException(this, ((System.Threading.ThreadExceptionEventArgs)e).Exception);
			else
				Devart.Shell.Common.Tracer.WriteException(((System.Threading.ThreadExceptionEventArgs)e).Exception);
			IHierarchy hierarchy = (IHierarchy)sender;
			// Queued notifications from the failing hierarchy are discarded; those from other
			// hierarchies stay queued.
			RemovePendingOperations(hierarchy);
			// If this hierarchy was loading a node's children, the node is collapsed and gets back
			// its plain caption and its placeholder, so a later expand retries.
			if (ReferenceEquals(hierarchy, refreshingHierarchy)) {
				CollapseLoadingNode();
				Node parentNode = GetNodeByMetaNode(this.refreshingNode);
				if (parentNode != null) {
					parentNode.Text = this.refreshingNode.DisplayText;
					this.EnsureFakeNodeExist(parentNode);
				}
			}
			if (this.checkAllHierarchies.Contains(hierarchy)) {
				this.checkAllHierarchies.Remove(hierarchy);
			}
			// Any pending check that waited for loading is dropped before the refresh ends and the
			// remaining queue is replayed.
			this.checkAllPending = null;
			this.EndRefresh(hierarchy, true);
			if (this.runningHierarchies.Count == 0) {
				this.PerformPendingOperations();
			}
		}

		private void HandleRefreshStarted(object sender, NodeEventArgs e)
		{
			Node selectedNode = GetSelectedTreeViewNode();
			// The caption is reset even when nothing is selected, so an old caption is never
			// matched after the refresh.
			this.savedNodeText = string.Empty;
			if (selectedNode != null) {
				this.savedNodeIndex = selectedNode.Index;
				this.savedParentNode = selectedNode.Parent;
				this.savedNodeText = selectedNode.Text;
			}
			BeginRefresh(e.Hierarchy);
		}

		private void HandleHierarchyCanceled(object sender, EventArgs e)
		{
			this.checkAllPending = null;
			this.checkAllHierarchies.Clear();
		}

		private void HandleHierarchyRefreshed(object sender, EventArgs e)
		{
			// True when this is the only or last running hierarchy, so queued notifications can be
			// replayed before the selection is restored.
			bool isFirstRefresh = this.runningHierarchies.Count <= 1;
			Node nodeToSelect = null;
			this.BeginUpdate();
			try {
				if (isFirstRefresh) {
					PerformPendingOperations();
				}
				IHierarchy hierarchy = (IHierarchy)sender;
				if (NodeCheckMode != NodeCheckMode.None) {
					// A check that waited for this hierarchy to load is completed now. In
					// SingleDimensional mode, the expand-triggered check target is then released.
					CompleteCheckAll(hierarchy);
					if (NodeCheckMode == NodeCheckMode.SingleDimensional) {
						this.checkedParentNode = null;
					}
				}

				// When this hierarchy was loading a node's children, the node is expanded (unless
				// it still holds only its placeholder), its caption is rebuilt, and the focused
				// node is kept selected.
				if (ReferenceEquals(this.refreshingHierarchy, hierarchy)) {
					Node currentNode = GetNodeByMetaNode(this.refreshingNode);
					if (currentNode != null) {
						if (this.GetFakeNode(currentNode) == null) {
							this.expandingLoadedNode = true;
							try {
								currentNode.Expand();
							}
							finally {
								this.expandingLoadedNode = false;
							}
						}
						UpdateNodeText(currentNode, this.refreshingNode, false);
					}
					this.refreshingNode = null;
					this.refreshingHierarchy = null;
					if (this.FocusNode != null) {
						nodeToSelect = this.FocusNode;
					}
				}
				else {
					if (this.savedParentNode != null) {
						// When the saved parent has left the tree, the method returns early; the
						// finally block still ends the refresh.
						if (this.savedParentNode.TreeControl == null || this.savedParentNode.VC == null) {
							if (this.Nodes.Count > 0)
								nodeToSelect = this.Nodes[0];
							return;
						}
					}
					if (this.savedParentNode == null || this.savedParentNode.IsExpanded) {
						var nodes = new List<Node>();
						foreach (Node node in (this.savedParentNode == null) ? this.Nodes : this.savedParentNode.Nodes) {
							nodes.Add(node);
						}
						for (int i = 0; i < nodes.Count; i++) {
							// Hidden siblings are dropped, so index-based matching counts only
							// visible ones.
							if (!nodes[i].Visible) {
								nodes.RemoveAt(i);
								i--;
							}
						}
						// The same caption among the visible siblings wins, then the same index,
						// then the last sibling, then the parent. Example: saved index 4, caption
						// gone and 3 visible siblings left, so the sibling at index 2 is chosen.
						if (this.savedNodeIndex >= 0) {
							foreach (Node item in nodes) {
								if (item.Text == this.savedNodeText) {
									nodeToSelect = item;
									break;
								}
							}
							if (nodeToSelect == null) {
								int count = nodes.Count;
								if (this.savedNodeIndex < count) {
									nodeToSelect = nodes[this.savedNodeIndex];
								}
								else if (count > 0) {
									nodeToSelect = nodes[count - 1];
								}
								else {
									nodeToSelect = this.savedParentNode;
								}
							}
						}
					}
					else if (this.savedParentNode != null && !this.savedParentNode.IsExpanded) {
						// A collapsed saved parent takes the selection, since its children are not
						// visible.
						nodeToSelect = this.savedParentNode;
					}

					this.savedNodeIndex = -1;
					this.savedNodeText = string.Empty;
				}

				// As a last resort, the first top-level node is selected after the first refresh
				// when nothing else is.
				if (!this.AllowHasNoSelection && isFirstRefresh && nodeToSelect == null && this.SelectedNodes.Count == 0 &&
				    this.Nodes.Count > 0) {
					nodeToSelect = this.Nodes[0];
				}

				SelectNode(nodeToSelect, true);
			}
			finally {
				// Always ends the refresh for this hierarchy, which unlocks the control when no
				// other hierarchy is running.
				this.EndRefresh((IHierarchy)sender, false);

				this.EndUpdate();
			}
		}

		private void ProcessNodeChanged(NodeEventArgs e)
		{
			INode node = e.Node;
			// Filter keys are renamed first, using the pre-edit text recorded by
			// HandleAfterLabelEdit.
			RenameNodeFilters(node);
			Node treeNode = GetNodeByMetaNode(node);
			if (treeNode != null) {
				UpdateNodeText(treeNode, node, false);
				UpdateNodeImage(node, treeNode);
				treeNode.NodeFont = this.Font;
				// A collapsed expandable node left with no children gets its placeholder back.
				// Otherwise the parent's filter is re-applied to this node and the parent's count
				// is refreshed.
				if (IsExpandable(node) && (!node.IsExpanded) && treeNode.Nodes.Count == 0) {
					EnsureFakeNodeExist(treeNode);
				}
				else if (node.ParentNode != null) {
					Node parentNode = GetNodeByMetaNode(node.ParentNode);
					ApplyNodeFilter(treeNode, parentNode, node.ParentNode);
					UpdateNodeText(parentNode, node.ParentNode, false);
				}
				// The visual expansion follows the node's IsExpanded flag.
				if (treeNode.IsExpanded != node.IsExpanded) {
					treeNode.Toggle();
				}
			}
		}

		private void ProcessNodeAdded(NodeAddedEventArgs e)
		{
			// A null parent means a root of the hierarchy, which hangs under the node recorded for
			// it in rootHierarchyNodes.
			INode parentNode = (e.ParentNode == null) ? (INode)this.rootHierarchyNodes[e.Hierarchy] : e.ParentNode;

			Node parentTreeNode = GetNodeByMetaNode(parentNode);

			// If the parent's children were never loaded (it still holds the placeholder), the new
			// node is not inserted.
			if (GetFakeNode(parentTreeNode) == null) {
				Node child = InsertChildNode(e.NewNode, parentNode, e.PreviousSiblingNode);
				if (parentTreeNode != null) {
					ApplyNodeFilter(child, parentTreeNode, parentNode);
					if (AllowShowNodesCount && parentNode != null) {
						UpdateNodeText(parentTreeNode, parentNode, false);
					}
				}
			}
		}

		private void ProcessNodeMoved(NodeAddedEventArgs e)
		{
			Node nodeToMove = GetNodeByMetaNode(e.NewNode);
			if (nodeToMove == null)
				return;
			INode selectedNode = null;
			INode parentNode;
			Node parentTreeNode;
			Node previousTreeNode;

			// The selection is restored after the move when the moved node, or a selected node
			// beneath it, was selected.
			if (nodeToMove.IsSelected) {
				selectedNode = (INode)nodeToMove.Tag;
			}
			else {
				Node currentNode = this.GetSelectedTreeViewNode();
				if (currentNode != null && IsSub(nodeToMove, currentNode) && currentNode.IsSelected) {
					selectedNode = (INode)currentNode.Tag;
				}
			}

			// While the node is detached, RemovingTreeNode makes HandleBeforeSelect cancel any
			// selection change caused by the removal.
			RemovingTreeNode = true;
			try {
				nodeToMove.Remove();
			}
			finally {
				RemovingTreeNode = false;
			}

			parentNode = (e.ParentNode == null) ? (INode)this.rootHierarchyNodes[e.Hierarchy] : e.ParentNode;
			parentTreeNode = GetNodeByMetaNode(parentNode);
			previousTreeNode = (e.PreviousSiblingNode == null) ? null : GetNodeByMetaNode(e.PreviousSiblingNode);

			// Reinserted after its new previous sibling, or first when there is none, under the
			// new parent or at top level.
			Add(nodeToMove, previousTreeNode, parentTreeNode == null ? this.Nodes : parentTreeNode.Nodes);
			if (selectedNode != null) {
				SelectNode(selectedNode, true);
				this.Refresh();
				this.EnsureDisplayed(nodeToMove);
			}
		}

		private void ProcessNodeDeleted(NodeEventArgs e)
		{
			Node treeNode = GetNodeByMetaNode(e.Node);
			// An edit on the deleted node is ended before the node disappears.
			if (treeNode == this.GetEditingNode()) {
				this.EndNodeEditing();
			}
			bool isVisible = false;
			this.RemoveNodeFilters(e.Node);
			// Deleting a node that hosts a nested hierarchy removes that hierarchy as well.
			foreach (IHierarchy hierarchy in rootHierarchyNodes.Keys) {
				if (rootHierarchyNodes[hierarchy] == e.Node) {
					RemoveHierarchy(hierarchy);
					break;
				}
			}

			Node nodeToSelect = null;
			if (treeNode != null) {
				// The next selection is chosen only when the node was visible (top level, or under
				// an expanded parent).
				isVisible = treeNode.Parent == null || treeNode.Parent.IsExpanded;
				if (isVisible) {
					// Prefers the next sibling; otherwise walks back through displayed nodes to
					// the nearest previous sibling or the parent. Example: deleting B from A, B, C
					// selects C; deleting C selects B.
					int index = treeNode.ParentNodes.IndexOf(treeNode) + 1;
					Node nextNode = (index < treeNode.ParentNodes.Count) ? treeNode.ParentNodes[index] : null;
					while (nextNode != null && nextNode.Parent == treeNode) {
						nextNode = nextNode.NextDisplayedNode;
					}
					if (nextNode == null || nextNode.Parent != treeNode.Parent) {
						Node prevNode = treeNode.PreviousDisplayedNode;
						while (prevNode != null && prevNode != treeNode.Parent && prevNode.Parent != treeNode.Parent) {
							prevNode = prevNode.PreviousDisplayedNode;
						}
						nodeToSelect = prevNode;
					}
					if (nodeToSelect == null) {
						nodeToSelect = nextNode;
					}
				}
			}
			this.RemoveNode(e.Node);

			if (e.Node != null && e.Node.ParentNode != null) {
				Node parentTreeNode = GetNodeByMetaNode(e.Node.ParentNode);
				if (parentTreeNode != null) {
					// The parent's count caption is rebuilt after the child goes.
					UpdateNodeText(parentTreeNode, e.Node.ParentNode, false);
				}
			}

			// The computed node is applied only when the removal left nothing selected, and as an
			// internal change. When the tree is empty, SelectionChanged is raised instead.
			if (isVisible && base.SelectedNodes.Count == 0) {
				this.isInternalSelectionChanged = true;
				try {
					if (nodeToSelect != null) {
						this.SelectNode(nodeToSelect, false, false);
					}
					else if (this.Nodes.Count > 0) {
						this.SelectNode(this.Nodes[0], false, false);
					}
					else {
						this.OnAfterSelectionChanged();
					}
				}
				finally {
					this.isInternalSelectionChanged = false;
				}
			}

			// An empty tree has no history left to navigate.
			if (this.Nodes.Count == 0) {
				this.navigationHistory.Clear();
				this.navigationIndex = -1;
				this.OnCanNavigateChanged();
			}
		}

		private void ProcessNodeChildrenRemoved(NodeEventArgs e)
		{
			// Hierarchies that are no longer registered are ignored.
			if (!hierarchies.Contains(e.Hierarchy))
				return;
			// Sets the lock, so notifications raised during the removal are queued instead of
			// handled re-entrantly.
			this.removingChildren = true;
			try {
				if (e.Node == null) {
					// A null node means every node of the hierarchy; the hierarchy stays
					// registered.
					RemoveHierarchyCore(e.Hierarchy, false);
					return;
				}
				Node parent = GetNodeByMetaNode(e.Node);
				var nodes = parent == null ? null : parent.Nodes;
				BeginUpdate();
				try {
					while (nodes != null && nodes.Count > 0) {
						// Each call removes nodes[0], so the collection shrinks to empty. Only the
						// last child is removed with the internal-selection flag set.
						RemoveNodeRecursive(nodes[0], nodes.Count == 1);
					}
					if (parent != null) {
						if (e.Node != null) {
							UpdateNodeText(parent, e.Node, false);
						}
						if (IsExpandable(e.Node)) {
							EnsureFakeNodeExist(parent);
						}
						// A node that was expanded is collapsed, stripped of its new placeholder
						// and re-expanded silently, so it shows as open with no children.
						bool wasExpanded = e.Node.IsExpanded;
						parent.Collapse();
						if (wasExpanded) {
							parent.Nodes.Clear();
							expandingSilently = true;
							try {
								parent.Expand();
							}
							finally {
								expandingSilently = false;
							}
						}
					}
				}
				finally {
					EndUpdate();
				}
				if (this.Nodes.Count == 0) {
					this.navigationHistory.Clear();
					this.navigationIndex = -1;
					this.OnCanNavigateChanged();
				}
			}
			finally {
				this.removingChildren = false;
			}
		}

		private void PerformPendingOperations()
		{
			BeginUpdate();
			try {
				// The head is removed after it is processed, so operations queued meanwhile stay
				// behind it. The Count check guards against processing having emptied the list.
				while (pendingOperations.Count > 0) {
					var item = pendingOperations[0];
					switch (item.Name) {
						case "NodeAdded":
							ProcessNodeAdded((NodeAddedEventArgs)item.GetArgs());
							break;
						case "NodeDeleted":
							ProcessNodeDeleted((NodeEventArgs)item.GetArgs());
							break;
						case "NodeChanged":
							ProcessNodeChanged((NodeEventArgs)item.GetArgs());
							break;
						case "NodeMovedOperation":
							ProcessNodeMoved((NodeAddedEventArgs)item.GetArgs());
							break;
						case "NodeChildrenRemoved":
							ProcessNodeChildrenRemoved((NodeEventArgs)item.GetArgs());
							break;
					}
					if (pendingOperations.Count > 0) {
						pendingOperations.RemoveAt(0);
					}
				}
			}
			finally {
				EndUpdate();
			}
		}

		private void RemovePendingOperations(IHierarchy hierarchy)
		{
			for (int i = 0; i < pendingOperations.Count; i++) {
				var item = pendingOperations[i];
				IHierarchy item2 = null;
				// Each queued operation is matched to its hierarchy through whichever argument
				// type it carries.
				if (item.GetArgs() is NodeAddedEventArgs) {
					item2 = (item.GetArgs() as NodeAddedEventArgs).Hierarchy;
				}
				else if (item.GetArgs() is NodeEventArgs) {
					item2 = (item.GetArgs() as NodeEventArgs).Hierarchy;
				}
				if (ReferenceEquals(item2, hierarchy)) {
					pendingOperations.Remove(item);
					i--;
				}
			}
		}

		private bool EndNodeEditing()
		{
			if (this.GetEditingNode() != null) {
				// Returns whether an edit was running; StopLabelEdit is called with true.
				this.StopLabelEdit(true);
				return true;
			}
			return false;
		}

		private void LoadChildren(IHierarchy hierarchy, INode node)
		{
			INode parentNode = (node == null) ? (INode)this.rootHierarchyNodes[hierarchy] : node;
			Node parent = GetNodeByMetaNode(parentNode);
			IList children = null;
			BeginUpdate();
			try {
				// CreateTreeNode returns the existing Node for INodes already mapped, so reloading
				// never duplicates them.
				children = hierarchy.GetChildren(node);
				if (children != null) {
					for (int i = 0; i < children.Count; i++) {
						AddChildNode((INode)children[i], parentNode);
					}
				}
			}
			finally {
				EndUpdate();
				// A null or empty result removes the placeholder, so the node no longer shows a
				// pending child.
				if (children == null || children.Count == 0) {
					if (GetFakeNode(parent) != null) {
						parent.Nodes.Clear();
					}
				}
			}
		}

		private void LoadChildrenRecursive(IHierarchy hierarchy, INode node)
		{
			// Skipped while the hierarchy is refreshing. Otherwise each child marked expanded is
			// expanded and loaded the same way, which restores the previous expansion depth.
			if (hierarchy.IsRefreshing)
				return;
			INode parentNode = (node == null) ? (INode)this.rootHierarchyNodes[hierarchy] : node;
			Node parent = GetNodeByMetaNode(parentNode);
			IList children = hierarchy.GetChildren(node);
			BeginUpdate();
			try {
				if (children != null) {
					for (int i = 0; i < children.Count; i++) {
						INode item = (INode)children[i];
						Node child = AddChildNode(item, parentNode);
						if (item.IsExpanded && child != null) {
							child.Expand();
							LoadChildrenRecursive(item.ParentHierarchy, item);
						}
					}
				}
			}
			finally {
				EndUpdate();
			}

			if (children == null || children.Count == 0) {
				if (GetFakeNode(parent) != null) {
					parent.Nodes.Clear();
				}
			}
		}

		private void PopulateChildren(IHierarchy hierarchy, INode node)
		{
			// HandleBeforeExpand catches this exception and gives the node back its placeholder.
			if (hierarchy.IsRefreshing)
				throw new OperationCanceledException();

			// A count of -1 means the children are not available yet. The parent becomes the
			// refreshing node, and HandleHierarchyRefreshed finishes the expansion.
			if (hierarchy.GetChildCount(node) == -1) {
				INode parentNode = (node == null) ? (INode)this.rootHierarchyNodes[hierarchy] : node;
				this.refreshingNode = parentNode;
				this.refreshingHierarchy = hierarchy;
			}
			else {
				LoadChildrenRecursive(hierarchy, node);
				INode parentNode = (node == null) ? (INode)this.rootHierarchyNodes[hierarchy] : node;
				Node parent = GetNodeByMetaNode(parentNode);
				if (parent != null) {
					// A placeholder left after loading means there were no children, so it is
					// removed. Otherwise the parent is expanded with expandingLoadedNode set, so
					// that HandleAfterExpand applies the parent's stored filter to the loaded
					// children.
					if (GetFakeNode(parent) != null) {
						parent.Nodes.Clear();
					}
					else {
						this.expandingLoadedNode = true;
						try {
							parent.Expand();
						}
						finally {
							this.expandingLoadedNode = false;
						}
					}
					UpdateNodeText(parent, parentNode, false);
				}
			}
		}

		private Node GetNodeByMetaNode(INode node)
		{
			return node != null ? (Node)this.hierarchyNodes[node] : null;
		}

		private void BeginRefresh(IHierarchy hierarchy)
		{
			// The first running hierarchy locks the UI: no user expand or collapse, a wait cursor,
			// and the Lock event.
			bool first = runningHierarchies.Count == 0;
			runningHierarchies.Add(hierarchy);
			if (first) {
				this.CanUserExpandCollapse = false;
				this.Cursor = Cursors.WaitCursor;
				this.OnLock();
			}
		}

		private void EndRefresh(IHierarchy hierarchy, bool afterError)
		{
			// Calls made when nothing is running do nothing.
			if (runningHierarchies.Count == 0)
				return;
			runningHierarchies.Remove(hierarchy);
			// Removing the last running hierarchy restores the UI, replays queued notifications,
			// and then raises Unlock.
			if (runningHierarchies.Count == 0) {
				this.CanUserExpandCollapse = true;
				this.Cursor = Cursors.Arrow;
				PerformPendingOperations();
				this.OnUnlock(afterError);
				if (Nodes.Count == 0)
					Refresh();
			}
		}

		private void CollapseLoadingNode()
		{
			if (this.refreshingNode != null) {
				this.CollapseNode(refreshingNode);
			}
		}

		private void AddHierarchyCore(IHierarchy hierarchy, INode parentNode)
		{
			// Per hierarchy, events are subscribed and HierarchyAdded is raised only on the first
			// call. HierarchyUnfolding and child loading happen on every call.
			if (hierarchy == null)
				return;

			lock (rootHierarchyNodes.SyncRoot) {
				if (!rootHierarchyNodes.Contains(hierarchy)) {
					RegisterHierarchyEvents(hierarchy);
					rootHierarchyNodes.Add(hierarchy, parentNode);
					hierarchy.HierarchyWindow = this;
					this.OnHierarchyAdded(hierarchy);
				}
			}

			lock (hierarchies.SyncRoot) {
				if (!hierarchies.Contains(hierarchy))
					hierarchies.Add(hierarchy);
			}

			OnHierarchyUnfolding(parentNode, hierarchy);
			PopulateChildren(hierarchy, null);
		}

		private void RegisterHierarchyEvents(IHierarchy hierarchy)
		{
			hierarchy.NodeMoved += this.nodeMovedHandler;
			hierarchy.NodeAdded += this.nodeAddedHandler;
			hierarchy.NodeChanged += this.nodeChangedHandler;
			hierarchy.NodeChildrenInvalidated += this.nodeChildrenInvalidatedHandler;
			hierarchy.NodeDeleted += this.nodeDeletedHandler;
			hierarchy.AsyncError += this.asyncErrorHandler;
			hierarchy.NodeChildrenRemoved += this.nodeChildrenRemovedHandler;
			hierarchy.RefreshStarted += this.refreshStartedHandler;
			hierarchy.Refreshed += this.refreshedHandler;
			hierarchy.Canceled += this.canceledHandler;
		}

		private void UnregisterHierarchyEvents(IHierarchy hierarchy)
		{
			hierarchy.NodeMoved -= this.nodeMovedHandler;
			hierarchy.NodeAdded -= this.nodeAddedHandler;
			hierarchy.NodeChanged -= this.nodeChangedHandler;
			hierarchy.NodeChildrenInvalidated -= this.nodeChildrenInvalidatedHandler;
			hierarchy.NodeDeleted -= this.nodeDeletedHandler;
			hierarchy.AsyncError -= this.asyncErrorHandler;
			hierarchy.NodeChildrenRemoved -= this.nodeChildrenRemovedHandler;
			hierarchy.RefreshStarted -= this.refreshStartedHandler;
			hierarchy.Refreshed -= this.refreshedHandler;
			hierarchy.Canceled -= this.canceledHandler;
		}

		private void Add(Node nodeToAdd, Node prevNode, NodeCollection nodesColl)
		{
			// Records the parent's expansion state so it can be restored after the insert.
			bool needToggle = false;
			if (nodesColl.ParentNode != null) {
				needToggle = nodesColl.ParentNode.IsExpanded;
			}
			// Inserts after prevNode, first when prevNode is null, or last when prevNode is not in
			// the collection.
			if (nodesColl.Count == 0) {
				nodesColl.Add(nodeToAdd);
			}
			else if (prevNode == null) {
				nodesColl.Insert(0, nodeToAdd);
			}
			else {
				int index = nodesColl.IndexOf(prevNode);
				if (index != -1) {
					index++;
					if (index == nodesColl.Count) {
						nodesColl.Add(nodeToAdd);
					}
					else {
						nodesColl.Insert(index, nodeToAdd);
					}
				}
				else {
					nodesColl.Add(nodeToAdd);
				}
			}
			// If inserting changed the parent's expansion state, Toggle puts it back.
			if (nodesColl.ParentNode != null && needToggle != nodesColl.ParentNode.IsExpanded) {
				nodesColl.ParentNode.Toggle();
			}
		}

		private Node AddChildNode(INode node, INode parentNode)
		{
			return CreateTreeNode(node, parentNode, null, true);
		}

		private Node InsertChildNode(INode node, INode parentNode, INode previousSiblingNode)
		{
			return CreateTreeNode(node, parentNode, previousSiblingNode, false);
		}

		private Node CreateTreeNode(INode node, INode parentNode, INode previousSiblingNode, bool append)
		{
			if (node == null)
				return null;
			Node nodeToGet = GetNodeByMetaNode(node);
			// An INode already in the tree returns its existing Node, so adding it twice never
			// duplicates it.
			if (nodeToGet != null)
				return nodeToGet;

			NodeCollection parentTreeColl;
			Node parentTreeNode = GetNodeByMetaNode(parentNode);
			if (parentTreeNode != null) {
				// The placeholder is cleared before the first real child goes in.
				if (this.GetFakeNode(parentTreeNode) != null) {
					parentTreeNode.Nodes.Clear();
				}
				parentTreeColl = parentTreeNode.Nodes;
			}
			else if (parentNode == null) {
				parentTreeColl = this.Nodes;
			}
			else {
				// A child whose parent INode is not in the tree is dropped and null is returned.
				return null;
			}
			// No tooltip is shown when it would only repeat the display text.
			nodeToGet = new Node { TooltipProvider = delegate { return (node.ToolTip == node.DisplayText) ? null : node.ToolTip; } };
			if (append) {
				parentTreeColl.Add(nodeToGet);
			}
			else {
				Add(nodeToGet, GetNodeByMetaNode(previousSiblingNode), parentTreeColl);
			}
			nodeToGet.Tag = node;
			UpdateNodeImage(node, nodeToGet);
			nodeToGet.NodeFont = this.Font;
			// Expandable nodes marked expanded open without loading; collapsed ones get a
			// placeholder and a three-state box. Leaves get a two-state box.
			if (IsExpandable(node)) {
				if (node.IsExpanded) {
					expandingSilently = true;
					try {
						nodeToGet.Expand();
					}
					finally {
						expandingSilently = false;
					}
				}
				else {
					EnsureFakeNodeExist(nodeToGet);
				}
				nodeToGet.CheckStates = (NodeCheckMode == NodeCheckMode.None)
					? NodeCheckStates.None
					: NodeCheckStates.ThreeStateCheck;
			}
			else {
				nodeToGet.CheckStates = (NodeCheckMode == NodeCheckMode.None)
					? NodeCheckStates.None
					: NodeCheckStates.TwoStateCheck;
			}

			this.UpdateNodeText(nodeToGet, node, false);

			// A new child starts Checked only when its parent is fully Checked. Handling is
			// suppressed so this does not start SetNodeChecked.
			this.preventCheckHandling = true;
			SetTreeNodeChecked(nodeToGet, (parentTreeNode != null && parentTreeNode.CheckState == TreeCheckState.Checked) ? CheckState.Checked : CheckState.Unchecked, false);
			this.preventCheckHandling = false;
			// The map entry is added last, after the node is fully set up.
			lock (this.hierarchyNodes.SyncRoot) {
				this.hierarchyNodes.Add(node, nodeToGet);
			}
			return nodeToGet;
		}

		private bool IsExpandable(INode node)
		{
			// Leaf nodes still expand when they host a nested hierarchy.
			return !node.IsAlwaysLeaf || node.HasNestedHierarchy;
		}

		private void EnsureFakeNodeExist(Node node)
		{
			// At most one placeholder: nothing is added when it is already the only child.
			if (node != null && this.GetFakeNode(node) == null) {
				Node newNode = new Node(FakeNodeText) {
					Image = null,
					SelectedImage = null,
					CheckStates = NodeCheckStates.None
				};
				node.Nodes.Add(newNode);
			}
		}

		private void RemoveTreeNode(Node node)
		{
			if (node == null)
				return;
			lock (this.hierarchyNodes.SyncRoot) {
				// The node is unmapped first. An INode that implements IDisposable is disposed
				// along with its visual node.
				if (node.Tag != null) {
					this.hierarchyNodes.Remove(node.Tag);
					IDisposable disposable = node.Tag as IDisposable;
					if (disposable != null) {
						disposable.Dispose();
					}
				}
			}
			// RemovingTreeNode makes HandleBeforeSelect cancel selection changes caused by the
			// removal.
			this.RemovingTreeNode = true;
			try {
				node.Remove();
				node.Dispose();
			}
			finally {
				this.RemovingTreeNode = false;
			}
		}

		private void Clear(NodeCollection nodes, IHierarchy hierarchy)
		{
			// Walks backwards because matching nodes are removed in place. Placeholders are
			// skipped, and nodes of other hierarchies are kept but searched for nested ones.
			for (int i = nodes.Count - 1; i > -1; i--) {
				Node node = nodes[i];
				if (this.IsFakeNode(node))
					continue;
				if (ReferenceEquals(((INode)node.Tag).ParentHierarchy, hierarchy)) {
					this.RemoveNodeRecursive(node, true);
				}
				else {
					Clear(node.Nodes, hierarchy);
				}
			}
		}

		private void RemoveNodeRecursive(Node node, bool selectInternally)
		{
			// Children go first, so every descendant is unmapped and disposed before its parent.
			while (node.Nodes.Count > 0) {
				RemoveNodeRecursive(node.Nodes[0], false);
			}
			if (selectInternally) {
				this.isInternalSelectionChanged = true;
			}
			try {
				RemoveTreeNode(node);
			}
			finally {
				if (selectInternally) {
					this.isInternalSelectionChanged = false;
				}
			}
		}

		private void RemoveNode(INode node)
		{
			Node treeNode = this.GetNodeByMetaNode(node);
			if (treeNode != null) {
				RemoveNodeRecursive(treeNode, true);
			}
		}

		private void RemoveHierarchyCore(IHierarchy hierarchy, bool remove = false)
		{
			if (hierarchy == null)
				return;
			int oldCount = this.navigationHistory.Count;
			// Entries of this hierarchy are removed, and the index moves back once for each
			// removed entry at or before it. Example: entries [h, x, h, y] with index 3 leave [x,
			// y] with index 1.
			for (int i = 0; i < this.navigationHistory.Count; i++) {
				if (ReferenceEquals(this.navigationHistory[i].Hierarchy, hierarchy)) {
					if (i <= this.navigationIndex) {
						navigationIndex--;
					}
					this.navigationHistory.RemoveAt(i--);
				}
			}
			if (oldCount != navigationHistory.Count)
				this.OnCanNavigateChanged();
			// Nodes are always cleared. Unregistering and HierarchyRemoved happen only when remove
			// is true.
			if (rootHierarchyNodes.Contains(hierarchy)) {
				Clear(Nodes, hierarchy);
				this.HideToolTip(false);
				if (remove) {
					lock (this.rootHierarchyNodes.SyncRoot) {
						this.rootHierarchyNodes.Remove(hierarchy);
					}
					hierarchy.HierarchyWindow = null;
					this.UnregisterHierarchyEvents(hierarchy);
					lock (this.hierarchies.SyncRoot) {
						this.hierarchies.Remove(hierarchy);
					}
					this.OnHierarchyRemoved(hierarchy);
				}
			}
		}

		private void UpdateNodeImage(INode node, Node visualNode)
		{
			// An explicit image wins. Otherwise the image index comes from the repository, built
			// from the icon and overlay indexes.
			if (node.Image != null)
				visualNode.Image = visualNode.SelectedImage = node.Image;
			else {
				visualNode.SelectedImage = null;
				visualNode.Image = null;
				visualNode.ImageIndex = visualNode.SelectedImageIndex =
					this.imageRepository.GetImageIndex(node.IconIndex, node.OverlayIndex, SkinColors.BackColor);
			}
		}

		private bool IsFakeNode(Node node)
		{
			// Real nodes always carry an INode in Tag, so the null Tag separates the placeholder
			// from a node whose caption happens to match.
			return node != null && string.Equals(node.Text, FakeNodeText) && node.Tag == null;
		}

		private Node GetFakeNode(Node node)
		{
			// A placeholder counts only when it is the sole child.
			if (node != null && node.Nodes.Count == 1 && IsFakeNode(node.Nodes[0])) {
				return node.Nodes[0];
			}
			return null;
		}

		private void DisplayContextMenu(Point point)
		{
			// Nothing is shown when popup menus are disabled.
			if (!AllowPopupMenu)
				return;
			ICommandTarget commandTarget = null;
			List<INode> nodes = (List<INode>)GetPopupNodes(ref commandTarget);
			if (nodes != null) {
				try {
					showingPopup = true;
					((IPopupService)ServiceManager.CommandBars).ShowPopup(point, nodes, commandTarget);
				}
				finally {
					showingPopup = false;
				}
			}
		}

		private IList<INode> GetPopupNodes(ref ICommandTarget commandTarget)
		{
			IList<INode> nodes = SelectedNodes;
			commandTarget = null;
			IPopupService popupService = (IPopupService)ServiceManager.CommandBars;
			// With one hierarchy, its popup provider is the target. With several, the target is
			// the provider shared by all selected nodes' hierarchies, or null as soon as two
			// differ.
			if (hierarchies.Count == 1) {
				commandTarget = popupService.GetPopupProvider(hierarchies[0].GetType()) as ICommandTarget;
			}
			else {
				for (int i = 0; i < nodes.Count; i++) {
					INode node = nodes[i];
					if (commandTarget == null) {
						commandTarget = popupService.GetPopupProvider(node.ParentHierarchy.GetType()) as ICommandTarget;
					}
					else if (popupService.GetPopupProvider(node.ParentHierarchy.GetType()) != commandTarget) {
						commandTarget = null;
						return nodes;
					}
				}
			}
			return nodes;
		}

		#endregion

		#region Check states

		private void UpdateParentCheckState(Node node, bool isChecked)
		{
			bool mixed = false;
			// Example: isChecked true with children [Checked, Unchecked] makes the parent Mixed;
			// with all children Checked, it becomes Checked.
			if (isChecked) {
				foreach (Node child in node.Nodes) {
					if (child.CheckState != TreeCheckState.Checked) {
						mixed = true;
						break;
					}
				}
			}
			else {
				foreach (Node child in node.Nodes) {
					if (child.CheckState != TreeCheckState.Unchecked) {
						mixed = true;
						break;
					}
				}
			}
			if (mixed)
				node.CheckState = TreeCheckState.Mixed;
			else
				node.CheckState = isChecked ? TreeCheckState.Checked : TreeCheckState.Unchecked;
		}

		private void UpdateParentsCheckState(Node node, bool isChecked)
		{
			Node parent = node.Parent;
			if (parent != null) {
				// The same isChecked value is applied at every level on the way to the top.
				UpdateParentCheckState(parent, isChecked);
				if (parent.Parent != null) {
					UpdateParentsCheckState(parent, isChecked);
				}
			}
		}

		private void SetTreeNodeChecked(Node node, CheckState checkState, bool updateParents)
		{
			// Nodes whose load errors were reported as continuable keep their current state.
			if (ignoredNodes != null) {
				INode metaNode = node.Tag as INode;
				if (metaNode != null && ignoredNodes.IndexOf(metaNode) > -1)
					return;
			}
			TreeCheckState state = TreeCheckState.Unchecked;
			// Indeterminate is rejected in MultiDimensional mode. In the other modes, the node is
			// left as it is and only its parents are updated.
			if (checkState == CheckState.Indeterminate) {
				if (NodeCheckMode == NodeCheckMode.MultiDimensional)
					throw new ArgumentException();
			}
			else {
				state = (checkState == CheckState.Checked) ? TreeCheckState.Checked : TreeCheckState.Unchecked;
				// The state is pushed to loaded children first, then derived from them: any child
				// that ends up different from the requested state makes this node Mixed.
				if (GetFakeNode(node) == null) {
					foreach (Node child in node.Nodes) {
						SetTreeNodeChecked(child, checkState, false);
						if (child.Checked) {
							if (state == TreeCheckState.Unchecked)
								state = TreeCheckState.Mixed;
						}
						else if (state == TreeCheckState.Checked) {
							state = TreeCheckState.Mixed;
						}
					}
				}
				node.CheckState = state;
			}
			if (updateParents) {
				UpdateParentsCheckState(node, node.Checked);
			}
		}

		private void CompleteCheckAll(IHierarchy hierarchy)
		{
			// When the last hierarchy this check waited for finishes, Checked is applied and the
			// wait ends.
			if (checkAllPending == true) {
				if (checkAllHierarchies.Contains(hierarchy)) {
					checkAllHierarchies.Remove(hierarchy);
				}
				if (checkAllHierarchies.Count == 0) {
					ApplyCheckState(CheckState.Checked);
					checkAllPending = false;
				}
			}
		}

		private void CheckNodeRecursive(INode node, CheckState checkState)
		{
			// A leaf needs no loading, so the state is applied at once.
			if (node != null && node.IsAlwaysLeaf) {
				ApplyCheckState(checkState);
				return;
			}
			ArrayList nodeHierarchies;
			if (node == null) {
				nodeHierarchies = new ArrayList(hierarchies);
			}
			else {
				nodeHierarchies = new ArrayList { node.ParentHierarchy };
			}
			checkAllPending = false;
			for (int i = 0; i < nodeHierarchies.Count; i++) {
				IHierarchy hierarchy = (IHierarchy)nodeHierarchies[i];
				// A null answer from a hierarchy that is not refreshing means it must load the
				// subtree first, so the check waits for it.
				if (!hierarchy.IsRefreshing && hierarchy.GetChildrenRecursive(node) == null) {
					checkAllPending = true;
					checkAllHierarchies.Add(hierarchy);
				}
			}
			nodeHierarchies.Clear();
			for (int i = 0; i < checkAllHierarchies.Count; i++) {
				IHierarchy hierarchy = checkAllHierarchies[i];
				// Pumps messages while any recorded hierarchy is refreshing, restarting the scan
				// each time one was found busy.
				if (hierarchy.IsRefreshing) {
					i = 0;
					while (hierarchy.IsRefreshing) {
						Application.DoEvents();
					}
				}
			}
			// With nothing left to load, the state is applied now. Otherwise CompleteCheckAll
			// applies it when the last hierarchy reports Refreshed.
			if (checkAllPending == false) {
				ApplyCheckState(checkState);
			}
		}

		private void ApplyCheckState(CheckState checkState)
		{
			preventCheckHandling = true;
			try {
				// A null target means every top-level node. Parents are updated and
				// NodeStateChanged is raised in both cases.
				if (checkedParentNode == null) {
					foreach (Node node in Nodes) {
						SetTreeNodeChecked(node, checkState, true);
					}
					RaiseNodeStateChanged(null, checkState);
					return;
				}
				Node treeNode = GetNodeByMetaNode(checkedParentNode);
				if (treeNode != null) {
					SetTreeNodeChecked(treeNode, checkState, true);
				}
				RaiseNodeStateChanged(checkedParentNode, checkState);
			}
			finally {
				preventCheckHandling = false;
			}
		}

		private void RaiseNodeStateChanged(INode node, CheckState checkState)
		{
			ArrayList checkedNodes = new ArrayList();
			// The event carries every highest-level fully checked node plus all its descendants.
			CollectCheckedNodes(checkedNodes, Nodes);
			List<INode> nodes = new List<INode>();
			foreach (INode checkedNode in checkedNodes) {
				nodes.Add(checkedNode);
				if (!checkedNode.IsAlwaysLeaf && checkedNode.ParentHierarchy != null) {
					CollectChildNodes(nodes, checkedNode);
				}
			}
			NodeStateChanged?.Invoke(this, new NodeStateChangeEventArgs(node, checkState, nodes));
		}

		private void CollectCheckedNodes(ArrayList checkedNodes, NodeCollection nodes)
		{
			// Descends through Unchecked and Mixed nodes and stops at each Checked one.
			// Placeholders have no INode and are skipped.
			foreach (Node node in nodes) {
				if (node.Tag is INode) {
					TreeCheckState state = node.CheckState;
					if (state == TreeCheckState.Unchecked || state == TreeCheckState.Mixed) {
						CollectCheckedNodes(checkedNodes, node.Nodes);
					}
					else if (state == TreeCheckState.Checked) {
						checkedNodes.Add(node.Tag);
					}
				}
			}
		}

		private void CollectChildNodes(IList<INode> nodes, INode node)
		{
			IList children = null;
			// SingleDimensional takes the checked children already in the tree. The other modes
			// ask the hierarchy for all children of the node.
			if (NodeCheckMode == NodeCheckMode.SingleDimensional) {
				Node treeNode = hierarchyNodes[node] as Node;
				if (treeNode != null && GetFakeNode(treeNode) == null) {
					children = new ArrayList();
					for (int i = 0; i < treeNode.Nodes.Count; i++) {
						Node child = treeNode.Nodes[i];
						if (child.CheckState == TreeCheckState.Checked) {
							children.Add(child.Tag);
						}
					}
				}
			}
			else {
				children = node.ParentHierarchy.GetChildren(node);
			}
			if (children != null) {
				foreach (INode child in children) {
					nodes.Add(child);
					if (!child.IsAlwaysLeaf && child.ParentHierarchy != null) {
						CollectChildNodes(nodes, child);
					}
				}
			}
		}

		private void SetCheckStates(NodeCollection nodes, NodeCheckStates checkStates)
		{
			foreach (Node node in nodes) {
				// Placeholders never get check boxes.
				if (!IsFakeNode(node)) {
					node.CheckStates = checkStates;
					SetCheckStates(node.Nodes, checkStates);
				}
			}
		}

		#endregion

		#region Selection and navigation

		private bool IsSub(Node parent, Node node)
		{
			// True only when node lies strictly below parent. A node is never below itself, and a
			// null on either side gives false.
			if (parent == null || node == null || node == parent)
				return false;
			return node.Parent == parent || IsSub(parent, node.Parent);
		}

		private Node GetSelectedTreeViewNode()
		{
			if (base.SelectedNode != null)
				return base.SelectedNode;
			// The focused node counts only while it has a view-controller.
			if (FocusNode != null && FocusNode.VC != null)
				return FocusNode;
			return null;
		}

		private void SearchNode()
		{
			string prefix = searchPrefix.ToString();
			Node selectedNode = base.SelectedNode;
			// A prefix of two or more characters that still matches the selection keeps it.
			if (selectedNode != null && prefix.Length > 1 && string.Compare(selectedNode.Text, 0, prefix, 0, prefix.Length, true) == 0)
				return;
			// A single character starts after the selection, so pressing one letter repeatedly
			// cycles through the matches.
			Node startNode = selectedNode == null ? null : prefix.Length == 1 ? selectedNode.NextDisplayedNode : selectedNode;
			Node foundNode = FindString(startNode, prefix);
			if (foundNode == null) {
				bool sameChars = true;
				char firstChar = searchPrefix[0];
				for (int i = 1; i < searchPrefix.Length && sameChars; i++) {
					sameChars = firstChar.Equals(searchPrefix[i]);
				}
				// A prefix of one repeated letter with no full match falls back to that letter.
				// Example: typing b, b with no bb match selects the next node starting with b.
				if (sameChars) {
					foundNode = FindString(startNode == null ? null : startNode.NextDisplayedNode, prefix[0].ToString());
				}
			}
			if (foundNode != null) {
				isInternalSelectionChanged = true;
				try {
					ClearSelection();
					foundNode.Select();
				}
				finally {
					isInternalSelectionChanged = false;
				}
			}
		}

		private void AddToNavigationHistory(NodePath path, bool replace)
		{
			// Selections made through dialog keys are not recorded.
			if (processingDialogKey)
				return;
			// With replace, the current entry is dropped along with every entry whose path starts
			// with its path, and neighbouring duplicates are then merged.
			if (replace) {
				if (navigationHistory.Count > 0) {
					string oldPath = navigationHistory[navigationIndex].Path;
					navigationHistory.RemoveAt(navigationIndex--);
					if (oldPath != string.Empty) {
						RemoveFromNavigationHistory(oldPath);
						RemoveDuplicateHistoryEntries();
					}
				}
			}
			else if (navigationHistory.Count == MaxNavigationHistory) {
				if (navigationIndex > 0) {
					navigationIndex--;
				}
				navigationHistory.RemoveAt(0);
			}
			// Inserts after the current entry without dropping later ones. Example: [A, B, C] at
			// index 1 plus D gives [A, B, D, C] at index 2.
			navigationIndex++;
			navigationHistory.Insert(navigationIndex, path);
			OnCanNavigateChanged();
		}

		private void RemoveFromNavigationHistory(string path)
		{
			for (int i = 0; i < navigationHistory.Count; i++) {
				// Removes every entry whose path starts with the given string, moving the index
				// back once for each removed entry at or before it.
				if (navigationHistory[i].Path.StartsWith(path)) {
					if (i <= navigationIndex) {
						navigationIndex--;
					}
					navigationHistory.RemoveAt(i--);
				}
			}
		}

		private void RemoveDuplicateHistoryEntries()
		{
			if (navigationHistory.Count == 0)
				return;
			NodePath previous = navigationHistory[0];
			for (int i = 1; i < navigationHistory.Count; i++) {
				NodePath current = navigationHistory[i];
				// When neighbouring entries share a path, the earlier one goes. Example: [A, A, B]
				// at index 2 becomes [A, B] at index 1.
				if (previous.Path == current.Path) {
					if (i <= navigationIndex) {
						navigationIndex--;
					}
					navigationHistory.RemoveAt(i-- - 1);
				}
				previous = current;
			}
		}

		private void NavigateBackForward(bool forward)
		{
			isNavigating = true;
			try {
				if (forward && CanNavigateForward || !forward && CanNavigateBack) {
					INode selectedNode = GetSelectedNode();
					string path = GetNodePath(selectedNode);
					NodePath entry = navigationHistory[navigationIndex];
					// If the selection already matches the current entry, navigation steps once
					// first; otherwise it returns to the current entry.
					if (path == entry.Path) {
						navigationIndex += forward ? 1 : -1;
						entry = navigationHistory[navigationIndex];
					}
					Node treeNode;
					while (true) {
						path = entry.Path;
						INode rootNode = (INode)rootHierarchyNodes[entry.Hierarchy];
						if (rootNode != null) {
							string rootPath = GetNodePath(rootNode);
							if (rootPath != string.Empty) {
								// The path is made relative to the hierarchy's root node. Example:
								// root path R and entry R·A·B give A·B.
								path = path.Remove(0, rootPath.Length).TrimStart(PathSeparator);
							}
						}
						INode node = entry.Hierarchy.ExpandPath(path, false, false, true);
						// Entries the hierarchy can no longer resolve are pruned, and navigation
						// stops.
						if (node == null) {
							RemoveFromNavigationHistory(entry.Path);
							RemoveDuplicateHistoryEntries();
							return;
						}
						path = GetNodePath(node);
						// An entry that resolves to a different path is replaced by the path
						// actually reached.
						if (path != entry.Path) {
							AddToNavigationHistory(new NodePath(path, node.ParentHierarchy), true);
						}
						SelectNode(node, true);
						treeNode = GetNodeByMetaNode(node);
						if (treeNode != null) {
							// Entries that resolve to the node that was already selected, or to a
							// hidden node, are skipped in the chosen direction until another
							// visible node is found or the history ends.
							if (treeNode.Visible && node != selectedNode)
								break;
							if (forward) {
								if (navigationIndex + 1 >= navigationHistory.Count)
									return;
								navigationIndex++;
							}
							else {
								if (navigationIndex - 1 < 0)
									return;
								navigationIndex--;
							}
							entry = navigationHistory[navigationIndex];
						}
					}
					IgnoreEnsureDisplayedH = true;
					try {
						EnsureDisplayed(treeNode);
					}
					finally {
						IgnoreEnsureDisplayedH = false;
					}
				}
			}
			finally {
				OnCanNavigateChanged();
				isNavigating = false;
			}
		}

		private void OnCanNavigateChanged()
		{
			CanNavigateChanged?.Invoke(this, EventArgs.Empty);
		}

		private void OnHierarchyUnfolding(INode node, IHierarchy hierarchy)
		{
			HierarchyUnfolding?.Invoke(this, new HierarchyUnfoldingEventArgs(node, hierarchy));
		}

		private bool OnHierarchyError(HierarchyAsyncErrorEventArgs e)
		{
			// Returns whether any subscriber was present.
			if (HierarchyError != null) {
				HierarchyError(this, e);
				return true;
			}
			return false;
		}

		#endregion

		#region Component

		/// <summary>
		/// The timer intervals are 300 ms before a user selection is recorded, 1000 ms before the
		/// typeahead prefix resets, and 200 ms before a loading node's caption gains the loading
		/// marker.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.navigationTimer = new NavigationTimer(this.components);
			this.searchTimer = new Timer(this.components);
			this.refreshProgressTimer = new Timer(this.components);
			this.SuspendLayout();
			this.navigationTimer.Interval = 300;
			this.navigationTimer.Tick += new EventHandler(this.NavigationTimerTick);
			this.searchTimer.Interval = 1000;
			this.searchTimer.Tick += new EventHandler(this.SearchTimerTick);
			this.refreshProgressTimer.Interval = 200;
			this.refreshProgressTimer.Tick += new EventHandler(this.RefreshProgressTimerTick);
			this.AllowDefaultAction = true;
			this.NodeCheckMode = NodeCheckMode.None;
			this.AllowPopupMenu = true;
			this.ExpandOnDragHover = false;
			this.LabelEdit = true;
			this.MultipleSelect = false;
			this.MouseWheelUnits = 3;
			this.Name = "HierarchyControl";
			this.AfterCheck += new TreeNodeEventHandler(this.HandleAfterCheck);
			this.BeforeCheck += new CancelNodeEventHandler(this.HandleBeforeCheck);
			this.BeforeExpand += new CancelNodeEventHandler(this.HandleBeforeExpand);
			this.BeforeLabelEdit += new LabelEditEventHandler(this.HandleBeforeLabelEdit);
			this.BeforeSelect += new CancelNodeEventHandler(this.HandleBeforeSelect);
			this.AfterLabelEdit += new LabelEditEventHandler(this.HandleAfterLabelEdit);
			this.AfterCollapse += new TreeNodeEventHandler(this.HandleAfterCollapse);
			this.AfterSelect += new TreeNodeEventHandler(this.HandleAfterSelect);
			this.AfterExpand += new TreeNodeEventHandler(this.HandleAfterExpand);
			this.DoubleClick += new EventHandler(this.HandleDoubleClick);
			this.MouseUp += new MouseEventHandler(this.HandleMouseUp);
			this.DragEnter += new DragEventHandler(this.HandleDragEnter);
			this.DragOver += new DragEventHandler(this.HandleDragOver);
			this.DragLeave += new EventHandler(this.HandleDragLeave);
			this.DragDrop += new DragEventHandler(this.HandleDragDrop);
			this.NodeDrag += new StartDragEventHandler(this.HandleNodeDrag);
			this.ResumeLayout(false);
		}

		#endregion

		#region Tree event handlers

		private void HandleNodeDrag(TreeControl sender, StartDragEventArgs e)
		{
			Node node = e.Object as Node;
			if (node != null) {
				// Nodes with a negative index cannot be dragged.
				e.Cancel = node.Index < 0;
			}
		}

		private void HandleBeforeExpand(TreeControl sender, CancelNodeEventArgs e)
		{
			// A pending delayed history entry is recorded before any loading starts.
			if (navigationTimer.Enabled) {
				navigationTimer.Stop();
				NavigationTimerTick(navigationTimer, EventArgs.Empty);
			}
			Node treeNode = e.Node;
			INode node = (INode)treeNode.Tag;
			// A node without an INode (the placeholder) just loses its children.
			if (node == null) {
				treeNode.Nodes.Clear();
				return;
			}
			if (expandingSilently)
				return;
			if (GetFakeNode(treeNode) != null) {
				refreshProgressTimer.Start();
				try {
					// Expanding a checked node in SingleDimensional mode makes it the check target
					// and marks the check as pending, so CompleteCheckAll checks the loaded
					// children.
					if (NodeCheckMode == NodeCheckMode.SingleDimensional && treeNode.CheckState == TreeCheckState.Checked) {
						checkedParentNode = node;
						checkAllPending = true;
					}
					if (node.HasNestedHierarchy) {
						AddHierarchyCore(node.NestedHierarchy, node);
					}
					else {
						PopulateChildren(node.ParentHierarchy, node);
					}
				}
				catch (Exception ex) {
					refreshProgressTimer.Stop();
					EnsureFakeNodeExist(treeNode);
					e.Cancel = true;
					ServiceManager.HandleException(this, ex);
				}
				// Unless an enclosing call set expandingLoadedNode, this expansion request is
				// cancelled. The node is opened instead by the nested Expand in PopulateChildren
				// after a synchronous load, or in HandleHierarchyRefreshed after an asynchronous
				// one.
				if (!expandingLoadedNode) {
					e.Cancel = true;
				}
			}
		}

		private void HandleAfterExpand(TreeControl sender, TreeNodeEventArgs e)
		{
			Node treeNode = e.Node;
			INode node = treeNode.Tag as INode;
			if (node != null) {
				// The INode records its own expanded state, which node reloads use to restore
				// expansion.
				node.IsExpanded = true;
				INodesFilter filter;
				if (expandingLoadedNode && node.AllowFilterChildren && GetNodeFilter(treeNode, out filter)) {
					ApplyFilter(treeNode, node, filter);
				}
				UpdateNodeImage(node, treeNode);
			}
		}

		private void HandleBeforeCheck(TreeControl sender, CancelNodeEventArgs e)
		{
			if (this.preventCheckHandling)
				return;

			// While a SetNodeChecked target is active, user clicks on check boxes are refused.
			if (this.checkedParentNode != null) {
				e.Cancel = true;
				return;
			}

			if (e.Node.CheckState == TreeCheckState.Mixed) {
				this.isInternalChecked = true;
			}
		}

		private void HandleAfterCheck(TreeControl sender, TreeNodeEventArgs e)
		{
			if (this.preventCheckHandling)
				return;
			this.preventCheckHandling = true;

			// Turns the user's click into two states: a click on a Mixed node ends Checked, and a
			// click that leaves Mixed ends Unchecked.
			if (this.isInternalChecked) {
				e.Node.CheckState = TreeCheckState.Checked;
				this.isInternalChecked = false;
			}

			try {
				if (e.Node.CheckState == TreeCheckState.Mixed) {
					e.Node.CheckState = TreeCheckState.Unchecked;
				}
			}
			finally {
				this.preventCheckHandling = false;
			}

			CheckState newCheckState = CheckState.Unchecked;
			if (e.Node.CheckState == TreeCheckState.Checked) {
				newCheckState = CheckState.Checked;
			}
			else if (e.Node.CheckState == TreeCheckState.Mixed) {
				newCheckState = CheckState.Indeterminate;
			}
			this.SetNodeChecked((INode)e.Node.Tag, newCheckState);
			// In MultiDimensional mode, a node that still holds only its placeholder after the
			// check has its box cleared, with handling suppressed.
			if (NodeCheckMode == NodeCheckMode.MultiDimensional && GetFakeNode(e.Node) != null) {
				try {
					this.preventCheckHandling = true;
					e.Node.Checked = false;
				}
				finally {
					this.preventCheckHandling = false;
				}
			}
		}

		private void HandleBeforeLabelEdit(TreeControl sender, LabelEditEventArgs e)
		{
			e.Cancel = this.Locked || this.ReadOnly;
			if (!e.Cancel) {
				INode node = (INode)e.Node.Tag;
				e.Cancel = !node.CanEditText;
				// The edit box starts from EditText rather than the caption, which may carry count
				// or filter markers.
				e.Label = node.EditText;
			}
		}

		private void HandleAfterLabelEdit(TreeControl sender, LabelEditEventArgs e)
		{
			INode node = (INode)e.Node.Tag;
			// Empty or unchanged labels cancel the edit.
			if (e.Label == null || e.Label.Equals(string.Empty) || Equals(node.EditText, e.Label)) {
				e.Cancel = true;
				return;
			}
			// The old text and the node are recorded for RenameNodeFilters, which runs when the
			// NodeChanged notification arrives.
			editedNodeOldText = node.DisplayText;
			editedNode = node;
			e.Node.Text = e.Label;
			try {
				node.EditText = e.Label;
			}
			catch (Exception exc) {
				ServiceManager.HandleException(this, exc);
				// If setting EditText throws, the error is reported, the caption shows DisplayText
				// and editing restarts on the node.
				e.Cancel = true;
			}
			e.Label = node.DisplayText;
			e.Node.Text = node.DisplayText;
			if (e.Cancel) {
				e.Node.BeginEdit();
			}
		}

		private void HandleBeforeSelect(TreeControl sender, CancelNodeEventArgs e)
		{
			if (this.dragSelectedNodes != null)
				return;

			var selectedNodes = SelectedNodes;
			// Changes that are neither internal nor from user input are cancelled, and so is
			// reselecting the node that is already selected.
			if (!isInternalSelectionChanged && !isUserSelecting ||
			    selectedNodes.Count > 0 && this.GetSelectedTreeViewNode() == e.Node) {
				e.Cancel = true;
				return;
			}

			if (!isInternalSelectionChanged) {
				// For user changes, anything but nodeToSelect is cancelled while Locked, and every
				// change is cancelled while a tree node is being removed. BeforeNodeSelected
				// subscribers then see that decision and may change it.
				if (Locked && this.nodeToSelect != e.Node || RemovingTreeNode) {
					e.Cancel = true;
				}
				if ((e.Node.Tag is INode) && this.BeforeNodeSelected != null) {
					CancelNodeEventArgs args = new CancelNodeEventArgs(e.Node);
					args.Cancel = e.Cancel;
					this.BeforeNodeSelected(sender, args);
					e.Cancel = args.Cancel;
				}
			}
			this.nodeToSelect = null;
		}

		private void HandleAfterSelect(TreeControl sender, TreeNodeEventArgs e)
		{
			EndNodeEditing();
			navigationTimer.Stop();
			INode node = (INode)e.Node.Tag;
			NodePath newNavigNode = new NodePath(this.GetNodePath(node), node.ParentHierarchy);
			// User selections in NavigationWait mode are recorded by NavigationTimerTick. Each new
			// selection restarts the timer, so only a selection that stays 300 ms is recorded.
			if (NavigationWait && isUserSelecting && !isInternalSelectionChanged) {
				navigationTimer.SetPath(newNavigNode);
				navigationTimer.Start();
				return;
			}
			if (!isNavigating) {
				this.AddToNavigationHistory(newNavigNode, false);
			}
		}

		private void HandleShiftSelect(TreeControl sender, Node initialNode, Node clickedNode)
		{
			// With check boxes shown, Shift+click between two siblings checks the whole index
			// range if any node in it is unchecked, and clears it otherwise. Example: siblings 2
			// to 5 with one unchecked become all checked.
			if ((this.CheckStates == CheckStates.ThreeStateCheck) ||
			    (this.CheckStates == CheckStates.TwoStateCheck)) {
				if (initialNode != null && ReferenceEquals(initialNode.Parent, clickedNode.Parent) &&
				    ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)) {
					int startIndex = Math.Max(initialNode.Index, clickedNode.Index);
					int endIndex = Math.Min(initialNode.Index, clickedNode.Index);

					var ccolls = clickedNode.Parent == null ? Nodes : clickedNode.Parent.Nodes;
					var localItem = false;
					for (int i = endIndex; i <= startIndex; i++) {
						if (!ccolls[i].Checked) {
							localItem = true;
							break;
						}
					}

					while (endIndex <= startIndex) {
						ccolls[endIndex].Checked = localItem;
						endIndex++;
					}
				}
			}
		}

		private void HandleAfterCollapse(TreeControl sender, TreeNodeEventArgs e)
		{
			Node selectedNode = GetSelectedTreeViewNode();
			Node treeNode = e.Node;
			INode node = (INode)treeNode.Tag;
			if (node != null) {
				node.IsExpanded = false;
			}
			// If the selection was inside the collapsed subtree, it moves to the collapsed node.
			// If nothing was selected, the collapsed node is selected, or focus is cleared when an
			// empty selection is allowed.
			if (selectedNode == null || IsSub(treeNode, selectedNode)) {
				if (selectedNode == null && AllowHasNoSelection) {
					FocusNode = null;
				}
				else {
					SelectNode(treeNode, true);
				}
			}
			UpdateNodeImage(node, treeNode);
		}

		private void HandleMouseUp(object sender, MouseEventArgs e)
		{
			// Right-click opens the menu at the cursor unless the control is Locked.
			if (!Locked && e.Button == MouseButtons.Right) {
				this.DisplayContextMenu(Cursor.Position);
			}
		}

		private void HandleDoubleClick(object sender, EventArgs e)
		{
			MouseEventArgs mouseArgs = e as MouseEventArgs;
			// Right-button double clicks are ignored. The node is toggled here only when the
			// default action is off and the node's own handler returns false; errors are reported.
			if (mouseArgs != null && mouseArgs.Button == MouseButtons.Right) {
				return;
			}
			if (!Locked && !allowDefaultAction) {
				Node treeNode = this.GetNodeAt(this.PointToClient(Control.MousePosition));
				if (treeNode == null) {
					return;
				}
				INode nodeToClick = (INode)treeNode.Tag;
				try {
					OnNodeDoubleClick(nodeToClick.ParentHierarchy, nodeToClick);
					if (!nodeToClick.OnDoubleClick()) {
						treeNode.Toggle();
					}
				}
				catch (Exception ex) {
					ServiceManager.HandleException(this, ex);
				}
			}
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			// While mouseDownNode is set, one double click is swallowed and the field is cleared.
			if (mouseDownNode == null) {
				base.OnDoubleClick(e);
				return;
			}
			mouseDownNode = null;
		}

		protected override void StartDrag(StartDragEventArgs args)
		{
			EndNodeEditing();
			// The base drag is cancelled and replaced by an OLE drag of the selection frozen in
			// dragSelectedNodes.
			args.Cancel = true;
			IList<INode> nodes = SelectedNodes;
			dragSelectedNodes = nodes;
			try {
				object dataObject = CreateDataObject(nodes);
				if (dataObject != null) {
					DragDropEffects effect = DoDragDrop(dataObject, DragDropEffects.All);
					if (effect.HasFlag(DragDropEffects.Move) || effect.HasFlag(DragDropEffects.None)) {
						// After the drag, the frozen nodes are reselected in order; the first one
						// clears the old selection, and nodes that left the tree are skipped.
						for (int i = 0; i < dragSelectedNodes.Count; i++) {
							SelectNode(dragSelectedNodes[i], i == 0);
						}
					}
				}
			}
			finally {
				dragSelectedNodes = null;
			}
			// Drop highlighting ends whether or not anything was dropped.
			ResetDropHighlight();
		}

		protected virtual void OnLock()
		{
			Lock?.Invoke(this, EventArgs.Empty);
		}

		protected virtual void OnUnlock(bool afterError)
		{
			Unlock?.Invoke(this, new UnlockEventArgs(afterError));
		}

		private void OnDataObjectCreated(INode node, ref IDataObject dataObject)
		{
			// Handlers receive the node's hierarchy as sender and may replace the data object
			// through the arguments.
			if (DataObjectCreated != null) {
				DataObjectCreatedArgs args = new DataObjectCreatedArgs(node, dataObject);
				DataObjectCreated(node.ParentHierarchy, args);
				dataObject = args.DataObject;
			}
		}

		#endregion

		#region Drag and drop

		private void HandleDragLeave(object sender, EventArgs e)
		{
			// The focused node's hierarchy, not the one under the pointer, is told that the drag
			// left.
			Node focusNode = this.FocusNode;
			if (focusNode != null) {
				INode node = focusNode.Tag as INode;
				if (node.ParentHierarchy is IHierarchyDropTarget) {
					((IHierarchyDropTarget)(node.ParentHierarchy)).DragLeave();
				}
			}
			this.ResetDropHighlight();
		}

		private void HandleDragEnter(object sender, DragEventArgs e)
		{
			// The target is the node under the pointer, or the focused node over empty space.
			Point clientPoint = this.PointToClient(new Point(e.X, e.Y));
			Node node = base.GetNodeAt(clientPoint.Y);
			var effect = DragDropEffects.None;
			if (node == null)
				node = FocusNode;
			if (node != null) {
				INode treeNode = node.Tag as INode;
				// Drops onto the dragged node, its subtree, or any node of the dragged set get no
				// effect. Otherwise the target's hierarchy decides when it is a drop target.
				if (this.mouseDownNode == node || IsSub(mouseDownNode, node) ||
				    this.dragSelectedNodes != null && this.dragSelectedNodes.IndexOf(treeNode) > -1) {
					e.Effect = effect;
					return;
				}
				IHierarchy hierarchy = treeNode.ParentHierarchy;
				if (hierarchy is IHierarchyDropTarget) {
					((IHierarchyDropTarget)hierarchy).DragEnter(e.Data, e.KeyState, treeNode, out effect);
				}
			}
			e.Effect = effect;
		}

		private void HandleDragOver(object sender, DragEventArgs e)
		{
			// A read-only tree refuses every drop.
			if (this.ReadOnly) {
				e.Effect = DragDropEffects.None;
				return;
			}
			Point clientPoint = this.PointToClient(new Point(e.X, e.Y));
			Node node = base.GetNodeAt(clientPoint.Y);
			var effect = DragDropEffects.None;
			if (node == null)
				node = FocusNode;
			if (node != null) {
				INode treeNode = node.Tag as INode;
				if (this.mouseDownNode == node || IsSub(this.mouseDownNode, node) ||
				    this.dragSelectedNodes != null && this.dragSelectedNodes.IndexOf(treeNode) > -1) {
					e.Effect = effect;
					return;
				}
				IHierarchy hierarchy = treeNode.ParentHierarchy;
				if (hierarchy is IHierarchyDropTarget) {
					((IHierarchyDropTarget)hierarchy).DragOver(e.Data, e.KeyState, treeNode, out effect);
					// Only one node is highlighted at a time, because earlier highlights are
					// cleared first.
					this.ResetDropHighlight();
					this.HighlightDropNode(node);
				}
			}
			e.Effect = effect;
		}

		private void HighlightDropNode(Node node)
		{
			node.BackColor = this.SelectedBackColor;
			node.ForeColor = this.SelectedForeColor;
			this.highlightedNodes.Push(node);
		}

		private void ResetDropHighlight()
		{
			while (this.highlightedNodes.Count > 0) {
				Node lastNode = this.highlightedNodes.Pop();
				if (lastNode == null)
					return;
				lastNode.ResetBackColor();
				lastNode.ResetForeColor();
			}
		}

		private void HandleDragDrop(object sender, DragEventArgs e)
		{
			IEnumerable<IDataObject> dataObjects;
			// Accepts either the multi-node package built by CreateDataObject(IList) or a single
			// data object, and gathers the INodes stored in them.
			if (e.Data.GetDataPresent("CF_DATA_OBJECTS")) {
				dataObjects = e.Data.GetData("CF_DATA_OBJECTS") as IEnumerable<IDataObject>;
			}
			else {
				dataObjects = new[] { e.Data };
			}

			var nodes = new List<INode>();
			foreach (IDataObject item in dataObjects) {
				if (item.GetDataPresent("CF_META_DATA_NODE")) {
					var dropNode = item.GetData("CF_META_DATA_NODE") as INode;
					if (dropNode != null) {
						nodes.Add(dropNode);
					}
				}
			}

			if (nodes.Count == 0)
				return;

			Point clientPoint = this.PointToClient(new Point(e.X, e.Y));
			Node node = base.GetNodeAt(clientPoint.Y);
			if (node == null)
				node = FocusNode;
			INode targetNode = (node == null) ? null : node.Tag as INode;
			var effect = DragDropEffects.None;
			IHierarchyDropTarget targetHierachy = null;
			// A drop on empty space goes to the first hierarchy with a null target node. The
			// target hierarchy must implement IHierarchyDropTarget, and it receives the original
			// data as well.
			if (targetNode != null) {
				targetHierachy = (IHierarchyDropTarget)targetNode.ParentHierarchy;
			}
			else if (this.hierarchies.Count > 0) {
				targetHierachy = (IHierarchyDropTarget)this.hierarchies[0];
			}
			else {
				return;
			}
			targetHierachy.Drop(e.Data, e.KeyState, nodes.ToArray(), targetNode, out effect);
			this.ResetDropHighlight();
			e.Effect = effect;
		}

		#endregion

		#region Timers and notifications

		private void NavigationTimerTick(object sender, EventArgs e)
		{
			// Records the selection the timer was waiting on, unless a back or forward navigation
			// is running. HandleBeforeExpand also calls this directly to flush a pending entry.
			navigationTimer.Stop();
			if (!isNavigating) {
				this.AddToNavigationHistory(navigationTimer.GetPath(), false);
			}
			navigationTimer.SetPath(NodePath.Empty);
			if (NavigationWait) {
				this.OnSelectionChanged();
			}
		}

		private void SearchTimerTick(object sender, EventArgs e)
		{
			this.searchTimer.Stop();
			// The typeahead prefix resets once typing has paused for the timer interval.
			this.searchPrefix.Remove(0, this.searchPrefix.Length);
		}

		private void RefreshProgressTimerTick(object sender, EventArgs e)
		{
			// Fires once, 200 ms after a load began, and appends the loading marker to the
			// refreshing node's caption. UpdateNodeText or HandleAsyncError later restores the
			// caption.
			this.refreshProgressTimer.Stop();
			Node currentNode = GetNodeByMetaNode(refreshingNode);
			if (currentNode != null) {
				currentNode.Text = new StringBuilder(refreshingNode.DisplayText).Append(' ').Append('(')
					.Append(StringsRes.TreeNodeLoading)
					.Append(')')
					.ToString();
			}
		}

		private void OnHierarchyAdded(IHierarchy hierarchy)
		{
			HierarchyAdded?.Invoke(hierarchy, EventArgs.Empty);
		}

		private void OnHierarchyRemoved(IHierarchy hierarchy)
		{
			HierarchyRemoved?.Invoke(hierarchy, EventArgs.Empty);
		}

		private void OnNodeDoubleClick(IHierarchy sender, INode node)
		{
			NodeDoubleClick?.Invoke(this, new NodeEventArgs(sender, node));
		}

		protected override void OnVisualServiceStyleChanged(object sender, EventArgs e)
		{
			var service = (IVisualStyleService)sender;
			// The loading-caption brush follows the current skin's text colour; the old brush is
			// disposed first.
			if (this.loadingTextBrush != null)
				this.loadingTextBrush.Dispose();
			this.loadingTextBrush = new SolidBrush(service.GetColor(SkinColors.TextColor));
			base.OnVisualServiceStyleChanged(sender, e);
		}

		#endregion

		#region Commands

		private void UpdateCommand(ICommand command, ref CommandStatus status, object instance)
		{
			// Re-entrant calls report NotHandled.
			if (processingCommand) {
				status = CommandStatus.NotHandled;
				return;
			}
			if (command.Name == "HierarchyNavigationBackward") {
				command.Enabled = CanNavigateBack;
				status = CommandStatus.Handled;
				return;
			}
			if (command.Name == "HierarchyNavigationForward") {
				command.Enabled = CanNavigateForward;
				status = CommandStatus.Handled;
				return;
			}
			// Delete is disabled while any hierarchy is refreshing.
			if (command.Name == "Delete" && runningHierarchies.Count != 0) {
				status = CommandStatus.Handled;
				command.Enabled = false;
				return;
			}
			ICommandTarget commandTarget = null;
			ICollection nodes = GetPopupNodes(ref commandTarget) as ICollection;
			if (nodes != null || commandTarget != null) {
				processingCommand = true;
				try {
					// Refresh stays enabled when hierarchies exist but the tree is empty, so
					// InvokeCommand can reload it.
					if (command.Name == "Refresh" && HasHierarchies && Nodes.Count == 0) {
						status = CommandStatus.Handled;
						command.Enabled = true;
						return;
					}
					// Other commands are forwarded to the popup service only during a batch
					// update, a popup or shortcut processing; otherwise the status stays Unknown.
					bool fromPopup = updatingCommands || showingPopup || ((IPopupService)ServiceManager.CommandBars).PopupMenuVisible;
					IShortcutManager shortcutManager = ServiceManager.TryGetService<IShortcutManager>();
					if (shortcutManager != null) {
						fromPopup |= shortcutManager.InCommandShortcutProcessing;
					}
					if (fromPopup) {
						status = ((IPopupService)ServiceManager.CommandBars).UpdateCommand(command, nodes, commandTarget);
					}
				}
				finally {
					processingCommand = false;
				}
			}
		}

		private void InvokeCommand(ICommand command, ref CommandStatus status, object instance)
		{
			if (processingCommand) {
				status = CommandStatus.NotHandled;
				return;
			}
			processingCommand = true;
			try {
				if (command.Name == "HierarchyNavigationBackward") {
					NavigateBack();
					status = CommandStatus.Handled;
					return;
				}
				if (command.Name == "HierarchyNavigationForward") {
					NavigateForward();
					status = CommandStatus.Handled;
					return;
				}
				ICommandTarget commandTarget = null;
				// Refresh on an empty tree re-adds the first hierarchy, which loads its roots
				// again.
				if (command.Name == "Refresh" && HasHierarchies && Nodes.Count == 0) {
					status = CommandStatus.Handled;
					AddHierarchy((IHierarchy)hierarchies[0]);
					return;
				}
				ICollection nodes = GetPopupNodes(ref commandTarget) as ICollection;
				// Every other command goes to the popup service with the selected nodes and their
				// common provider.
				status = ((IPopupService)ServiceManager.CommandBars).InvokeCommand(command, nodes, commandTarget);
			}
			finally {
				processingCommand = false;
			}
		}

		#endregion

		public event CancelNodeEventHandler BeforeNodeSelected;

		public event EventHandler RefreshInvoked;

		public event EventHandler Lock;

		public event EventHandler<UnlockEventArgs> Unlock;

		public event EventHandler AfterPaint;

		/// <summary>
		/// Occurs when a hierarchy is added.
		/// </summary>
		public event EventHandler HierarchyAdded;

		/// <summary>
		/// Occurs when a hierarchy is removed.
		/// </summary>
		public event EventHandler HierarchyRemoved;

		public event EventHandler<NodeEventArgs> NodeDoubleClick;

		public event EventHandler CanNavigateChanged;

		/// <summary>
		/// Occurs when hierarchy is unfolding.
		/// </summary>
		public event EventHandler<HierarchyUnfoldingEventArgs> HierarchyUnfolding;

		/// <summary>
		/// Occurs when an error while retrieving child nodes.
		/// </summary>
		public event EventHandler<HierarchyAsyncErrorEventArgs> HierarchyError;

		/// <summary>
		/// Occurs when the mouse pointer is over the control and a mouse button is pressed, before the operation.
		/// </summary>
		public event MouseEventHandler BeforeMouseDown;

		/// <summary>
		/// Occurs when the mouse pointer is over the control and a mouse button is pressed, after the operation.
		/// </summary>
		public event MouseEventHandler AfterMouseDown;

		/// <summary>
		/// Compares by identity and hashes by object identity, so INodes or hierarchies that
		/// override Equals or GetHashCode still get separate map entries.
		/// </summary>
		private class ReferenceEqualComparer : IEqualityComparer
		{
			bool IEqualityComparer.Equals(object x, object y)
			{
				return ReferenceEquals(x, y);
			}
			int IEqualityComparer.GetHashCode(object obj)
			{
				return RuntimeHelpers.GetHashCode(obj);
			}
		}

		private class NodePositionComparer : IComparer<IList<int>>
		{
			/// <summary>
			/// Collects indexes from the node up to its top-level ancestor, so the list is leaf
			/// first.
			/// </summary>
			public static IList<int> GetPosition(Node node)
			{
				var position = new List<int>();
				var nextNode = node;
				do {
					position.Add(nextNode.Index);
					nextNode = nextNode.Parent;
				} while (nextNode != null);
				return position;
			}
			public int Compare(IList<int> x, IList<int> y)
			{
				// Compares from the root end. An ancestor sorts before its descendants, and
				// otherwise the first differing index decides. Example: [1, 0] sorts after [3, 0,
				// 0] because 1 > 0 at depth 2.
				int level = 1;
				while (true) {
					if (x.Count - level < 0)
						return -1;
					if (y.Count - level < 0)
						return 1;

					if (x[x.Count - level] != y[y.Count - level]) {
						return x[x.Count - level] - y[y.Count - level];
					}
					level++;
				}
			}
		}
	}
}
