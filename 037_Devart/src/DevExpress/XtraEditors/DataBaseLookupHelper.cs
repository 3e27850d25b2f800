using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;
using System.Linq;
using System.Windows.Forms;
using Devart.Shell;


namespace DevExpress.XtraEditors
{
    /// <summary>
    /// Defines an auxiliary class that deals with populating the tree list and handling the events related to tree list interactions.
    /// </summary>
    public class DataBaseLookupHelper : IDisposable
    {
        /// <summary> Wraps a data source with the included empty node and provides sorting. </summary>
        private DataBaseLookupDataSourceWrapper dataSourceWrapper = null;
        /// <summary> The caller-owned collection whose changes refresh the tree. </summary>
        private ObservableCollection<ServersInfoNodeValue> observedDataSource = null;
        /// <summary> The associated data sink lookup. </summary>
        private CustomTreeListLookUpEdit serversLookUp;
        /// <summary>
        /// An auxiliary variable that determines whether to open the lookup dropdown list when creating a new data sink.
        /// </summary>
        private bool popupOpened = false;
        /// <summary>
        /// An auxiliary variable that determines whether to keep the dropdown form of the lookup open after a tree node is clicked.
        /// </summary>
        private bool keepPopupOpen = false;

        /// <summary> Stores an empty node value. </summary>
        ServersInfoNodeValue emptyNodeValue = new ServersInfoNodeValue();

        /// <summary>
        /// Initializes a new instance of the DataBaseLookupHelper class.
        /// </summary>
        /// <param name="ctleServers">The associated data sink lookup.</param>
        /// <param name="dataSource">The associated data source.</param>
        /// <param name="displayMember">The data source field used for display.</param>
        /// <param name="valueMember">The grid row field name used as a value.</param>
        /// <param name="idMember">The data source field used as a unique identifier.</param>
        /// <param name="parentidMember">The data source field used as a parent tree node identifier.</param>
        public DataBaseLookupHelper(CustomTreeListLookUpEdit ctleServers, ObservableCollection<ServersInfoNodeValue> dataSource,
            string displayMember, string valueMember, string idMember, string parentidMember)
        {
            // Everything below reaches the tree through this field, so it has to be set first.
            this.serversLookUp = ctleServers;

            // The columns must exist before anything else: code below reads cells by index, with 0
            // for Value, 1 for NodeType and 2 for ID, so this AddRange order must not change.
            this.SetupColumns();
            this.SetupViewProperties();
            // The data source is bound after the columns exist, so that the fields map onto the
            // columns added above.
            this.SetupDataProperties(dataSource, displayMember, valueMember, idMember, parentidMember);
            this.AddEvents();

            // A first refresh builds the nodes and expands every group; collapsing is blocked, so
            // they stay expanded.
            this.RefreshTree();
        }

        /// <summary> Gets lookup owner control. </summary>
        /// <value> The lookup owner control. </value>
        public CustomTreeListLookUpEdit ServersLookUp
        {
            get
            {
                return this.serversLookUp;
            }
        }

        /// <summary> Gets servers tree list. </summary>
        /// <value> The servers tree list. </value>
        public TreeList ServersTreeList
        {
            get
            {
                return ServersLookUp.Properties.TreeList;
            }
        }

        /// <summary>
        /// Gets an empty tree list node.
        /// </summary>
        /// <value>An empty tree node.</value>
        public ServersInfoNodeValue EmptyNodeValue
        {
            get
            {
                return this.emptyNodeValue;
            }
        }

        /// <summary>
        /// Initializes TreeList columns.
        /// </summary>
        private void SetupColumns()
        {
            // caption column
            TreeListColumn captionColumn = new TreeListColumn()
            {
                Caption = "Value",
                FieldName = "Value",
                Name = "tlcolValue",
                Visible = true,
                VisibleIndex = 1
            };

            // node type column
            TreeListColumn typeColumn = new TreeListColumn()
            {
                FieldName = "NodeType",
                Visible = false
            };

            // guid column
            TreeListColumn idColumn = new TreeListColumn()
            {
                FieldName = "ID",
                Visible = false
            };

            // Custom sorting leaves the row order to the data source wrapper.
            captionColumn.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
            ServersTreeList.Columns.AddRange(new TreeListColumn[] { captionColumn, typeColumn, idColumn });
        }

        /// <summary>
        /// Initializes view properties of edit controls.
        /// </summary>
        private void SetupViewProperties()
        {
            // allow all navigation types
            ServersLookUp.Properties.TextEditStyle = TextEditStyles.Standard;

            // prevent manual collapsing
            ServersTreeList.BeforeCollapse += delegate (object s, BeforeCollapseEventArgs e)
            {
                // Groups can never be collapsed, which keeps every server reachable with the arrow
                // keys.
                e.CanCollapse = false;
            };
            // hide collapse buttons
            ServersTreeList.OptionsView.ShowButtons = false;
            // With buttons hidden, a level width of zero and no tree lines, child rows line up
            // with their groups; the indent is drawn instead in CustomDrawNodeCell.
            ServersTreeList.OptionsView.ExpandButtonCentered = false;

            // hide columns header
            ServersTreeList.OptionsView.ShowColumns = false;
            // hide indicator
            ServersTreeList.OptionsView.ShowIndicator = false;
            // hide vertical lines
            ServersTreeList.OptionsView.ShowVertLines = false;
            // hide horizontal lines
            ServersTreeList.OptionsView.ShowHorzLines = false;

            // hide tree root
            ServersTreeList.OptionsView.ShowRoot = false;
            ServersTreeList.TreeLevelWidth = 0;
            ServersTreeList.TreeLineStyle = LineStyle.None;

            // allow numeric input text
            ServersLookUp.Properties.AutoComplete = false;
            // Null input is allowed, so the edit value can be cleared.
            ServersLookUp.Properties.AllowNullInput = DefaultBoolean.True;
            ServersLookUp.Properties.AutoExpandAllNodes = true;
            ServersLookUp.Properties.AutoComplete = false;
        }

        /// <summary>
        /// Initializes data properties of edit controls.
        /// </summary>
        /// <param name="dataSource">The associated data source.</param>
        /// <param name="displayMember">The data source field used for display.</param>
        /// <param name="valueMember">The data source field used for value.</param>
        /// <param name="idMember">The data source field used as a unique identifier.</param>
        /// <param name="parentidMember">The data source field used as a parent tree node identifier.</param>
        private void SetupDataProperties(ObservableCollection<ServersInfoNodeValue> dataSource, string displayMember, string valueMember,
            string idMember, string parentidMember)
        {
            ServersLookUp.Properties.DisplayMember = displayMember;
            ServersLookUp.Properties.ValueMember = valueMember;

            // set tree keys
            ServersTreeList.KeyFieldName = idMember;
            ServersTreeList.ParentFieldName = parentidMember;

            // The placeholder node gets Guid.Empty as its id, so real entries need ids that are
            // not Guid.Empty.
            emptyNodeValue.ID = Guid.Empty;
            // The wrapper gets the source and also the placeholder node that holds typed text.
            dataSourceWrapper = new DataBaseLookupDataSourceWrapper(dataSource, emptyNodeValue, valueMember, displayMember);

            // The control is bound to the wrapper, not to the raw collection.
            ServersLookUp.Properties.DataSource = dataSourceWrapper;

            // add events
            this.observedDataSource = dataSource;
            dataSource.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(DataSource_CollectionChanged);
        }

        /// <summary>
        /// Refreshes the tree list view.
        /// </summary>
        public void RefreshTree()
        {
            // ServersTreeList reads through ServersLookUp, so the lookup is tested first.
            if (ServersLookUp != null && ServersTreeList != null)
            {
                ServersTreeList.RefreshDataSource();
                // The refresh rebuilds the nodes, so all groups are expanded again after it.
                ServersTreeList.ExpandAll();
            }
        }
        /// <summary>
        /// Determines whether the specified node range contains X and Y coordinates.
        /// </summary>
        /// <param name="node">The associated tree node.</param>
        /// <param name="X">An integer specifying an X coordinate.</param>
        /// <param name="Y">An integer specifying a Y coordinate.</param>
        /// <returns>True, if the specified range contains X and Y coordinates; false, otherwise.</returns>
        private bool IsXYinNodeBounds(TreeListNode node, int X, int Y)
        {
            // RowsInfo has an entry only for rows on screen, so a row scrolled out of view never
            // counts as hit.
            RowInfo ri = ServersTreeList.ViewInfo.RowsInfo[node];
            if (ri != null)
            {
                // Only the first cell is tested, which holds the Value column, the one visible
                // column.
                return (ri.Cells[0] as CellInfo).Bounds.Contains(X, Y);
            }
            return false;
        }

        /// <summary>
        /// Finds the tree node that holds the empty value.
        /// </summary>
        /// <returns>The associated empty tree list node.</returns>
        private TreeListNode GetEmptyValueNode()
        {
            TreeListNode result = null;
            foreach (TreeListNode node in ServersTreeList.Nodes)
            {
                // Only root nodes are searched; this assumes the NotVisible placeholder is a root
                // node.
                if ((ServerInfoNodeType)node.GetValue(1) == ServerInfoNodeType.NotVisible)
                {
                    result = node;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Removes all highlighting applied to tree nodes.
        /// </summary>
        private void ClearFocus()
        {
            // Focusing the hidden placeholder removes the visible focus; when there is no
            // placeholder, null is passed.
            ServersTreeList.SetFocusedNode(GetEmptyValueNode());
        }

        /// <summary>
        /// Returns the first visible tree node on the same level, starting from the specified node.
        /// </summary>
        /// <param name="node">The associated tree node.</param>
        /// <param name="isDown">If true, the search goes through the next nodes; otherwise, through the previous nodes.</param>
        /// <returns>The associated tree node.</returns>
        private TreeListNode GetNextVisibleNodeOnLevel(TreeListNode node, bool isDown)
        {
            // This skips hidden siblings and returns null once the end of the level is reached.
            while (node != null && !node.Visible)
            {
                node = isDown ? node.NextNode : node.PrevNode;
            }
            return node;
        }

        /// <summary>
        /// Recursively shifts the tree list cursor in the specified direction until it finds a child tree node.
        /// </summary>
        /// <param name="curentNode">The associated tree node.</param>
        /// <param name="isDown">Indicates whether to shift the tree list cursor upwards or downwards.</param>
        private void SetFocusedOnChildItem(TreeListNode curentNode, bool isDown)
        {
            while (curentNode != null)
            {
                // An Active node is focused directly and its children are not searched.
                if ((ServerInfoNodeType)curentNode.GetValue(1) == ServerInfoNodeType.Active)
                {
                    this.SetFocusedNodeAndEditValue(curentNode);
                    return;
                }
                if (curentNode.Nodes != null && curentNode.Nodes.Count > 0)
                {
                    // Going down enters the first child, going up the last one, so the move
                    // follows the visual order.
                    TreeListNode resultNode = isDown ? curentNode.Nodes.FirstNode : curentNode.Nodes.LastNode;
                    TreeListNode checkNode = GetNextVisibleNodeOnLevel(resultNode, isDown);
                    if (checkNode != null)
                    {
                        this.SetFocusedNodeAndEditValue(checkNode);
                        return;
                    }
                }
                // Header rows with no visible child are stepped over, and on reaching the end of
                // the level nothing is focused.
                curentNode = isDown ? curentNode.NextNode : curentNode.PrevNode;
            }
        }

        /// <summary>
        /// Handles the pressing of the arrow up/down key.
        /// </summary>
        /// <param name="isDown">Indicates whether to shift the tree list cursor upwards or downwards.</param>
        private void HandleKeyUpDown(bool isDown)
        {
            TreeListNode node = ServersTreeList.FocusedNode;
            if (node == null)
            {
                // With no focus, movement starts at the first or last root node, depending on the
                // direction.
                TreeListNode resultNode = isDown ? ServersTreeList.Nodes.FirstNode : ServersTreeList.Nodes.LastNode;
                this.SetFocusedOnChildItem(resultNode, isDown);
                return;
            }

            TreeListNode nextNode = null;
            // Up from a root node does nothing; down from a root node looks for the next group's
            // children.
            if (node.Level == 0)
            {
                if (isDown)
                {
                    // The search starts at the next sibling but scans backwards, since isDown is
                    // passed negated.
                    nextNode = GetNextVisibleNodeOnLevel(isDown ? node.NextNode : node.PrevNode, !isDown);
                }
                else
                {
                    return;
                }
            }
            else
            {
                // For a child node, the search finds the last visible sibling when going down, or
                // the first when going up. When that is the current node itself, the move goes on
                // to the next group.
                nextNode = GetNextVisibleNodeOnLevel(isDown ? node.ParentNode.LastNode : node.ParentNode.FirstNode, !isDown);
            }

            // The current node is at the edge of its group, so the move crosses to the neighboring
            // group.
            if (nextNode == node)
            {
                TreeListNode resultNode = null;
                if (node.ParentNode != null)
                {
                    resultNode = isDown ? node.ParentNode.NextNode : node.ParentNode.PrevNode;
                }
                else
                {
                    resultNode = isDown ? node.NextNode : node.PrevNode;
                }

                if (resultNode != null)
                {
                    if ((ServerInfoNodeType)resultNode.GetValue(1) == ServerInfoNodeType.Active)
                    {
                        // An Active header is focused without setting the edit value, because
                        // choosing it only asks for a refresh.
                        this.ServersTreeList.SetFocusedNode(resultNode);
                    }
                    else
                    {
                        this.SetFocusedOnChildItem(resultNode, isDown);
                    }
                }
            }
            else
            {
                if (node.Level == 0)
                {
                    this.SetFocusedOnChildItem(nextNode, isDown);
                }
                else
                {
                    // Inside a group the move goes to the next visible row, which CanNodeFocus may
                    // still refuse.
                    this.SetFocusedNodeAndEditValue(isDown ? node.NextVisibleNode : node.PrevVisibleNode);
                }
            }
        }

        /// <summary>
        /// Shifts the tree list cursor to the specified node and updates the associated edit value if the lookup is closed.
        /// </summary>
        /// <param name="node">The tree node to focus on.</param>
        private void SetFocusedNodeAndEditValue(TreeListNode node)
        {
            if (this.CanNodeFocus(node))
            {
                this.ServersTreeList.SetFocusedNode(node);
                // While the popup is closed, arrow keys change the value at once; while it is
                // open, only the focus moves until a value is chosen.
                if (!this.ServersLookUp.IsPopupOpen)
                {
                    // Column 2 holds the ID, so the edit value is always a node id.
                    this.serversLookUp.EditValue = node.GetValue(2);
                }
            }
        }

        /// <summary>
        /// Indicates whether the specified tree node can be shifted to.
        /// </summary>
        /// <param name="node">The tree node to check.</param>
        /// <returns>A boolean value indicating whether the specified tree node can be shifted to.</returns>
        private bool CanNodeFocus(TreeListNode node)
        {
            if (node != null)
            {
                ServerInfoNodeType val = (ServerInfoNodeType)node.GetValue(1);
                // Value, placeholder and Active rows can be focused; the NotActive and Splash
                // kinds cannot.
                return val == ServerInfoNodeType.Value
                    || val == ServerInfoNodeType.NotVisible
                    || val == ServerInfoNodeType.Active;
            }
            // A null node passes the check, so that focus can be cleared.
            return true;
        }

        /// <summary>
        /// Attaches the handlers for the associated control events.
        /// </summary>
        private void AddEvents()
        {
            this.ServersLookUp.RefreshDataSource += new EventHandler(this.ServersLookUp_RefreshDataSource);
            this.ServersLookUp.ProcessNewValue += new ProcessNewValueEventHandler(this.ServersLookUp_ProcessNewValue);
            this.ServersLookUp.QueryCloseUp += new System.ComponentModel.CancelEventHandler(this.ServersLookUp_QueryCloseUp);
            this.ServersLookUp.Properties.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.ServersLookUpProperties_QueryPopUp);
            this.ServersLookUp.ParseEditValue += new ConvertEditValueEventHandler(this.ServersLookUp_ParseEditValue);
            this.ServersLookUp.EditValueChanging += new ChangingEventHandler(this.ServersLookUp_EditValueChanging);
            // The same handler serves the editor and its tree, so the arrows work whether or not
            // the list is open.
            this.ServersLookUp.KeyDown += new KeyEventHandler(this.ServersTreeList_KeyDown);
            this.ServersTreeList.MouseClick += new MouseEventHandler(this.ServersTreeList_MouseClick);
            this.ServersTreeList.FilterNode += new FilterNodeEventHandler(this.ServersTreeList_FilterNode);
            this.ServersTreeList.BeforeFocusNode += new BeforeFocusNodeEventHandler(this.ServersTreeList_BeforeFocusNode);
            this.ServersTreeList.KeyDown += new KeyEventHandler(this.ServersTreeList_KeyDown);
            this.ServersTreeList.CustomDrawNodeCell += new CustomDrawNodeCellEventHandler(this.ServersTreeList_CustomDrawNodeCell);
            this.ServersTreeList.MouseLeave += new EventHandler(this.ServersTreeList_MouseLeave);
            this.ServersTreeList.FocusedNodeChanged += ServersTreeList_FocusedNodeChanged;
        }

        #region Control events

        /// <summary>
        /// The CustomTreeListLookUpEdit's RefreshDataSource event handler.
        /// </summary>
        /// <param name="sender">An object representing the event source.</param>
        /// <param name="e">A System.EventArgs that contains the event data.</param>
        private void ServersLookUp_RefreshDataSource(object sender, EventArgs e)
        {
            this.OnUpdateData();
        }

        private void ServersTreeList_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            if (e.Node != null)
            {
                ServerInfoNodeType nodeType = (ServerInfoNodeType)e.Node.GetValue(1);
                // Focusing an Active row sets CanClosePopup to false, which makes Enter ask for a
                // refresh and not close the list.
                ServersLookUp.CanClosePopup = nodeType != ServerInfoNodeType.Active;
            }
        }

        /// <summary>
        /// The CustomTreeListLookUpEdit's EditValueChanging event handler.
        /// </summary>
        /// <param name="sender">An object representing the event source.</param>
        /// <param name="e">A System.CancelEventArgs that contains the event data.</param>
        private void ServersLookUp_EditValueChanging(object sender, ChangingEventArgs e)
        {
            if (e.NewValue is Guid)
            {
                // A fresh Guid is used as the fallback so that, with no Active row, no new value
                // can match.
                Guid guid = Guid.NewGuid();
                foreach (var item in dataSourceWrapper.InnerList as IEnumerable<ServersInfoNodeValue>)
                {
                    if (item.NodeType == ServerInfoNodeType.Active)
                    {
                        guid = item.ID;
                        break;
                    }
                }
                // Choosing the Active row is cancelled; the value does not change, and a refresh
                // is requested.
                if ((Guid)e.NewValue == guid)
                {
                    e.Cancel = true;
                    OnUpdateData();
                }
            }
        }

        /// <summary>
        /// The CustomTreeListLookUpEdit's ParseEditValue event handler.
        /// </summary>
        /// <param name="sender">An object representing the event source.</param>
        /// <param name="e">A System.ComponentModel.ConvertEditValueEventArgs that contains the event data.</param>
        private void ServersLookUp_ParseEditValue(object sender, ConvertEditValueEventArgs e)
        {
            // Typed text is matched to a Value row by name without regard to case; the first match
            // wins, and text that matches nothing stays a string.
            if (!(e.Value is Guid))
            {
                foreach (var item in dataSourceWrapper.InnerList as IEnumerable<ServersInfoNodeValue>)
                {
                    if (item.NodeType == ServerInfoNodeType.Value
                    && string.Compare(item.Value, (string)e.Value, true) == 0)
                    {
                        e.Value = item.ID;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Indicates whether all child tree nodes of the specified tree node are filtered out.
        /// </summary>
        /// <param name="node">The tree node to check.</param>
        /// <returns>True, if all child tree nodes of the specified tree node are filtered out; false, otherwise.</returns>
        private bool IsAllChildNodesFiltered(TreeListNode node)
        {
            // The node's own ID, from column 2, is the parent key of its children.
            Guid parentGuid = (Guid)node.GetValue(2);
            IEnumerable<ServersInfoNodeValue> collection = dataSourceWrapper.InnerList as IEnumerable<ServersInfoNodeValue>;
            if (string.IsNullOrEmpty(ServersLookUp.AutoSearchText))
            {
                // With no search text, a group is counted as filtered only when it has no children
                // at all.
                if (collection.Where(el => el.ParentID == parentGuid).Count() == 0)
                {
                    return true;
                }
                return false;
            }
            foreach (var item in collection)
            {
                if (item.ParentID == parentGuid)
                {
                    // A Splash child always keeps its group visible. Any child without a value
                    // would make ToLower throw here.
                    if ((item.NodeType == ServerInfoNodeType.Value && item.Value.ToLower().Contains(ServersLookUp.AutoSearchText.ToLower())
                        || item.NodeType == ServerInfoNodeType.Splash))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The CustomTreeListLookUpEdit's ProcessNewValue event handler.
        /// </summary>
        /// <param name="sender">An object representing the event source.</param>
        /// <param name="e">A System.ComponentModel.ConvertEditValueEventArgs that contains the event data.</param>
        private void ServersLookUp_ProcessNewValue(object sender, ProcessNewValueEventArgs e)
        {
            // Typed text that matches nothing is kept as the placeholder's value, so that it can
            // be shown and returned.
            emptyNodeValue.Value = (string)e.DisplayValue;
            popupOpened = false;
            this.RefreshTree();
            // Marking the event handled tells the editor the new value was dealt with, so it does
            // not reject the text.
            e.Handled = true;
        }

        /// <summary>
        /// The CustomTreeListLookUpEdit's QueryCloseUp event handler.
        /// </summary>
        /// <param name="sender">An object representing the event source.</param>
        /// <param name="e">A System.ComponentModel.CancelEventArgs that contains the event data.</param>
        private void ServersLookUp_QueryCloseUp(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The flag lasts for one close request only; it is cleared at once, so the next
            // request is allowed.
            e.Cancel = keepPopupOpen;
            keepPopupOpen = false;
        }

        /// <summary>
        /// The CustomTreeListLookUpEdit's Properties QueryPopUp event handler.
        /// </summary>
        /// <param name="sender">An object representing the event source.</param>
        /// <param name="e">A System.ComponentModel.CancelEventArgs that contains the event data.</param>
        void ServersLookUpProperties_QueryPopUp(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The tree is refreshed each time the popup opens, so that the filter and expansion
            // match the current text.
            this.popupOpened = true;
            this.RefreshTree();
        }

        /// <summary>
        /// The ServersTreeList's MouseClick event handler.
        /// </summary>
        /// <param name="sender">An object representing the event source.</param>
        /// <param name="e">A System.Windows.Forms.MouseEventArgs that contains the event data.</param>
        void ServersTreeList_MouseClick(object sender, MouseEventArgs e)
        {
            // The row with visible index 0 is taken to be the one that asks for a refresh; if it
            // is not on screen, the hit test returns false.
            TreeListNode nullNode = ServersTreeList.GetNodeByVisibleIndex(0);
            if (IsXYinNodeBounds(nullNode, e.X, e.Y))
            {
                OnUpdateData();
            }

            // Only root rows are tested, so clicking a group header keeps the popup open and
            // clicking a child row lets it close.
            foreach (TreeListNode item in ServersTreeList.Nodes)
            {
                if (IsXYinNodeBounds(item, e.X, e.Y))
                {
                    this.keepPopupOpen = true;
                    break;
                }
            }
        }

        /// <summary>
        /// The ServersTreeList's FilterNode event handler.
        /// </summary>
        /// <param name="sender">An object representing the event source.</param>
        /// <param name="e">A System.Windows.Forms.NodeEventArgs that contains the event data.</param>
        private void ServersTreeList_FilterNode(object sender, FilterNodeEventArgs e)
        {
            object val = e.Node.GetValue(0);
            ServerInfoNodeType nodeType = (ServerInfoNodeType)e.Node.GetValue(1);
            // A null value, the placeholder, or a group left with no matching children is hidden,
            // and the focus is moved off it.
            if (val == null
                || (nodeType == ServerInfoNodeType.NotVisible)
                || (nodeType == ServerInfoNodeType.NotActive && IsAllChildNodesFiltered(e.Node)))
            {
                e.Node.Visible = false;
                this.ClearFocus();
                e.Handled = true;
                return;
            }
            // Groups, Active and Splash rows are always shown. Value rows are not handled here, so
            // the default text filter decides them.
            if (nodeType == ServerInfoNodeType.NotActive
                || nodeType == ServerInfoNodeType.Active
                || nodeType == ServerInfoNodeType.Splash)
            {
                e.Node.Visible = true;
                e.Handled = true;
            }
            return;
        }

        /// <summary> The ServersTreeList's BeforeFocusNode event handler. </summary>
        /// <param name="sender"> An object representing the event source. </param>
        /// <param name="e"> A BeforeFocusNodeEventArgs that contains the event data. </param>
        void ServersTreeList_BeforeFocusNode(object sender, BeforeFocusNodeEventArgs e)
        {
            e.CanFocus = this.CanNodeFocus(e.Node);
        }

        /// <summary>
        /// The ServersTreeList's KeyDown event handler.
        /// </summary>
        /// <param name="sender">An object representing the event source.</param>
        /// <param name="e">A System.Windows.Forms.KeyEventArgs that contains the event data.</param>
        void ServersTreeList_KeyDown(object sender, KeyEventArgs e)
        {
            // Up and Down are handled here in full, so group headers are always skipped. Every
            // other key goes on as usual.
            if (e.KeyCode == Keys.Down)
            {
                this.HandleKeyUpDown(true);
                e.Handled = true;
                return;
            }
            if (e.KeyCode == Keys.Up)
            {
                this.HandleKeyUpDown(false);
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// The ServersTreeList's CustomDrawNodeCell event handler.
        /// </summary>
        /// <param name="sender">An object representing the event source.</param>
        /// <param name="e">A System.Windows.Forms.CustomDrawNodeCellEventArgs that contains the event data.</param>
        private void ServersTreeList_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            if (e.Node != null)
            {
                ServerInfoNodeType val = (ServerInfoNodeType)e.Node.GetValue(1);
                if (val == ServerInfoNodeType.NotActive)
                {
                    // Group headers take the skin's group row text color. The Visual Studio 2013
                    // Blue skin takes its color from the shell's visual style service.
                    Skin skin = GridSkins.GetSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default);
                    Color color = skin["GroupRow"].Color.ForeColor;
                    if (skin.Name == "Visual Studio 2013 Blue")
                        color = ServiceManager.TryGetService<IVisualStyleService>().GetColor(SkinColors.FormGroupTextColor);
                    // Text is drawn 4 pixels in from the left; Splash rows use 25, so they look
                    // nested under their group.
                    e.Appearance.DrawString(e.Cache, e.EditViewInfo.EditValue.ToString(),
                        new Rectangle(e.Bounds.X + 4, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height - 4),
                        e.Cache.GetSolidBrush(color));
                    e.Handled = true;
                }

                if (val == ServerInfoNodeType.Splash)
                {
                    e.Appearance.DrawString(e.Cache, e.EditViewInfo.EditValue.ToString(),
                        new Rectangle(e.Bounds.X + 25, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height - 4),
                        e.Cache.GetSolidBrush(e.Appearance.ForeColor));
                    e.Handled = true;
                }

                if (val == ServerInfoNodeType.Active)
                {
                    e.Appearance.DrawString(e.Cache, e.EditViewInfo.EditValue.ToString(),
                        new Rectangle(e.Bounds.X + 4, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height - 4),
                        e.Cache.GetSolidBrush(e.Appearance.ForeColor));
                    e.Handled = true;
                }

            }
        }

        /// <summary>
        /// The ServersTreeList's MouseLeave event handler.
        /// </summary>
        /// <param name="sender">An object representing the event source.</param>
        /// <param name="e">A System.EventArgs that contains the event data.</param>
        private void ServersTreeList_MouseLeave(object sender, EventArgs e)
        {
            TreeListNode focus = ServersTreeList.FocusedNode;
            if (focus != null)
            {
                bool isNotFocused = false;
                object val = ServersLookUp.EditValue;
                // Focus is cleared on leave unless the focused row is the one for the current edit
                // value, so hover focus does not linger.
                if ((val == null) || ((val != null) && (focus != ServersTreeList.FindNodeByKeyID(val))))
                {
                    isNotFocused = true;
                }
                if (isNotFocused)
                {
                    this.ClearFocus();
                }
            }
        }

        #endregion Control events

        #region Data source handlers

        /// <summary>
        /// The associated data source's CollectionChanged event handler.
        /// </summary>
        /// <param name="sender">An object representing the event source.</param>
        /// <param name="e">A System.Collections.Specialized.NotifyCollectionChangedEventArgs that contains the event data.</param>
        private void DataSource_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Any change to the collection, whether add, remove or reset, rebuilds and expands the
            // whole tree.
            this.RefreshTree();
        }

        #endregion Data source event handlers

        /// <summary>
        /// Raises the UpdateData event.
        /// </summary>
        private void OnUpdateData()
        {
            if (UpdateData != null)
            {
                // The host subscribes to this event to reload the server list.
                UpdateData(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when updating of the lookup's data is requested.
        /// </summary>
        public event EventHandler UpdateData;

        #region IDisposable members

        /// <summary>
        /// Removes the handlers for the associated control events.
        /// </summary>
        public void Dispose()
        {
            // Every control and collection handler attached by this helper is detached here.
            if (this.observedDataSource != null)
            {
                this.observedDataSource.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(DataSource_CollectionChanged);
            }
            this.ServersLookUp.RefreshDataSource -= new EventHandler(this.ServersLookUp_RefreshDataSource);
            this.ServersLookUp.EditValueChanging -= new ChangingEventHandler(this.ServersLookUp_EditValueChanging);
            this.ServersLookUp.ProcessNewValue -= new ProcessNewValueEventHandler(this.ServersLookUp_ProcessNewValue);
            this.ServersLookUp.QueryCloseUp -= new System.ComponentModel.CancelEventHandler(this.ServersLookUp_QueryCloseUp);
            this.ServersLookUp.Properties.QueryPopUp -= new System.ComponentModel.CancelEventHandler(this.ServersLookUpProperties_QueryPopUp);
            this.ServersLookUp.ParseEditValue -= new ConvertEditValueEventHandler(this.ServersLookUp_ParseEditValue);
            this.ServersLookUp.KeyDown -= new KeyEventHandler(this.ServersTreeList_KeyDown);
            this.ServersTreeList.MouseClick -= new MouseEventHandler(this.ServersTreeList_MouseClick);
            this.ServersTreeList.FilterNode -= new FilterNodeEventHandler(this.ServersTreeList_FilterNode);
            this.ServersTreeList.BeforeFocusNode -= new BeforeFocusNodeEventHandler(this.ServersTreeList_BeforeFocusNode);
            this.ServersTreeList.KeyDown -= new KeyEventHandler(this.ServersTreeList_KeyDown);
            this.ServersTreeList.CustomDrawNodeCell -= new CustomDrawNodeCellEventHandler(this.ServersTreeList_CustomDrawNodeCell);
            this.ServersTreeList.MouseLeave -= new EventHandler(this.ServersTreeList_MouseLeave);
            this.ServersTreeList.FocusedNodeChanged -= ServersTreeList_FocusedNodeChanged;
        }

        #endregion IDisposable members
    }
}
