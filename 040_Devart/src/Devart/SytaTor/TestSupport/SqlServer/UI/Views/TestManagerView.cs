/*
 * Shows a tree of database and test-class nodes beside a grid of tests, with a connection picker
 * on the toolbar, all fed from a TestManagerModel assigned through DataSource. The view does no
 * test work itself: toolbar buttons, context menus, keys, checkboxes, renames and tree expansion
 * are turned into the public events, each carrying the model of the focused node, the focused row
 * or the selected rows. Model property changes flow back in through DataSource_PropertyChanged,
 * which rebuilds the tree and grid and disables the whole control while IsRefreshing is true.
 * Several handlers test Enabled first, so tree and grid events raised during that rebuild are not
 * passed on. ReloadTree subscribes to the Databases collection, so later adds and removes are
 * mirrored onto the tree's root nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Data;
using System.Drawing;

using TestExplorer;
using System.Windows.Forms;
using Devart.Shell.Controls;
using Devart.SytaTor.TestSupport.SqlServer.UI.Models;
using DevExpress.XtraTreeList.Nodes;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using Devart.Shell;
using Devart.SytaTor.Utils;
using Devart.SytaTor.SqlServer;
using DevExpress.XtraBars;
using DevExpress.XtraTreeList;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using System.Collections.Specialized;
using NodeEventArgs = DevExpress.XtraTreeList.NodeEventArgs;

namespace Devart.SytaTor.TestSupport.SqlServer.UI.Views
{
    [ComVisible(true)]
	public partial class TestManagerView : ToolWindowControl, ITestView<TestManagerModel>
	{
        public TestManagerView()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because it replaces the designer's literal captions
            // and hints on controls that only exist after that call.
            InitializeView();
            HelpKeyword = DbHelpKeywords.TestListManagerWindow;

            // One image list serves both the bar manager and the tree; each button's ImageIndex is
            // a position in that list, looked up through the repository.
            IImageRepository imageRepository = ServiceManager.Images;
            barManager.Images = imageRepository.ImageList;
            tlClasses.ColumnsImageList = imageRepository.ImageList;
            tlClasses.SelectImageList = imageRepository.ImageList;
            btRunCheckedTests.ImageIndex = imageRepository.GetImageIndex(4411);
            btRefresh.ImageIndex = imageRepository.GetImageIndex(53);
			btAddTest.ImageIndex = imageRepository.GetImageIndex(4402);
            btDeleteTest.ImageIndex = imageRepository.GetImageIndex(4405);
			btDeleteTestClass.ImageIndex = imageRepository.GetImageIndex(4406);
			btRunClass.ImageIndex = imageRepository.GetImageIndex(4404);
			btRunDatabase.ImageIndex = imageRepository.GetImageIndex(4404);
			btRunSelected.ImageIndex = imageRepository.GetImageIndex(4403);
			btUninstallFramework.ImageIndex = imageRepository.GetImageIndex(4405);
			btOpenTest.ImageIndex = imageRepository.GetImageIndex(4413);

            // The SQL provider id is assigned before the connection list is filled, so the fill
            // sees it rather than the value the designer set.
            riConnectionList.Provider = Constants.SqlProviderId;
            riConnectionList.InitializeConnections();

            // Done last, once every control, image and handler is in place, with a fresh model
            // instance.
            new ViewBinder().Start(this, new TestManagerModel());
        }

        /// <summary>
        /// These events are the view's only outlet for user actions; each raiser checks for
        /// subscribers, so with none attached a click does nothing.
        /// </summary>
        public event EventHandler RunChecked;

        public event EventHandler RunSelected;

        public event EventHandler RefreshClicked;

        public event EventHandler<RenameEventArgs> RenameClass;

        public event EventHandler<TestCheckedEventArgs> TestCheckedChanged;

        public event EventHandler<TestNodeCheckedEventArgs> DatabaseCheckedChanged;

        public event EventHandler<TestNodeCheckedEventArgs> ClassCheckedChanged;

        public event EventHandler<EventArgs<TestViewModel>> OpenTest;

        public event EventHandler<EventArgs<TreeNodeModel>> DatabaseExpanded;

        public event EventHandler<EventArgs<TreeNodeModel>> DatabaseCollapsed;

        public event EventHandler<EventArgs<TreeNodeModel>> CurrentNodeChanged;

        public event EventHandler<EventArgs<TreeNodeModel>> AddTest;

        public event EventHandler<EventArgs<TreeNodeModel>> RunClass;

        public event EventHandler<EventArgs<TreeNodeModel>> RunDatabase;

        public event EventHandler<EventArgs<TreeNodeModel>> DeleteClass;

        public event EventHandler<EventArgs<TreeNodeModel>> UninstallFramework;

        public event EventHandler<EventArgs<IDataConnectionSupport>> ConnectionChanged;

        /// <summary>
        /// Both this event and SelectionChanged carry arrays built with ToArray when raised, so
        /// later grid changes do not alter what a subscriber received.
        /// </summary>
        public event EventHandler<EventArgs<IEnumerable<TestViewModel>>> DeleteTests;

        public event EventHandler<EventArgs<IEnumerable<TestViewModel>>> SelectionChanged;

        private TestManagerModel dataSource;
        /// <summary>
        /// The setter moves the PropertyChanged subscription from the old model to the new one, so
        /// only the current model drives reloads; assigning the same instance again does nothing,
        /// and null leaves the view unsubscribed.
        /// </summary>
        public TestManagerModel DataSource
        {
            get
            {
                return dataSource;
            }
            set
            {
                if (dataSource != value)
                {
                    if (dataSource != null)
                    {
                        dataSource.PropertyChanged -= DataSource_PropertyChanged;
                    }
                    dataSource = value;
                    if (dataSource != null)
                    {
                        dataSource.PropertyChanged += DataSource_PropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// The cast holds because tlClasses_CreateCustomNode builds every tree node as a
        /// TestTreeNode; the value is null when no node is focused.
        /// </summary>
        private TestTreeNode SelectedNode
        {
            get
            {
                return (TestTreeNode)tlClasses.FocusedNode;
            }
        }

        private TestViewModel SelectedModel
        {
            get
            {
                return (TestViewModel)gvMainView.GetRow(gvMainView.FocusedRowHandle);
            }
        }

        /// <summary>
        /// Each activation resyncs the connection picker with the object selected in the host
        /// window.
        /// </summary>
        public override void OnToolWindowActivated()
        {
            base.OnToolWindowActivated();

            FocusItemConnectionList();
        }

        /// <summary>
        /// Unrecognised property names still reach the RefreshBarState call after the switch, so
        /// every change notification updates the buttons.
        /// </summary>
        private void DataSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "GridModel":
                    ReloadGrid();
                    break;
                case "Databases":
                    // While disabled the tree is left alone, because the IsRefreshing branch
                    // rebuilds it when the refresh ends.
                    if (!Enabled)
                        break;
                    ReloadTree();
                    break;
                case "HasChecked":
                    RefreshBarState();
                    break;
                case "IsRefreshing":
                    // Example: IsRefreshing turns true, so Enabled becomes false and the tree
                    // stays as it was; when it turns false, Enabled becomes true and ReloadTree
                    // runs.
                    Enabled = !DataSource.IsRefreshing;
                    if (Enabled)
                        ReloadTree();
                    break;
            }
            RefreshBarState();
        }

        /// <summary>
        /// The model is passed as the node tag, which tlClasses_CreateCustomNode receives as e.Tag;
        /// the node's name is the display data, and the new root node is expanded with all its
        /// children.
        /// </summary>
        private void TreeModel_Add(TreeNodeModel node)
        {
            ((TestTreeNode)tlClasses.AppendNode(new object[] { node.Name }, null, node)).ExpandAll();
        }

		private void ReloadTree()
		{
            // This handler is attached on every reload; it is detached first so that it is
            // subscribed only once, and each Add or Remove is applied to the tree once.
            DataSource.Databases.CollectionChanged -= Databases_CollectionChanged;
            DataSource.Databases.CollectionChanged += Databases_CollectionChanged;
            // Root nodes are cleared first and then rebuilt in one update batch; the grid is
            // rebound inside the batch so both panes reflect the same model.
            tlClasses.Nodes.Clear();
			tlClasses.BeginUpdate();
            try
            {
                foreach (TreeNodeModel node in DataSource.Databases)
                {
                    TreeModel_Add(node);
                }
                ReloadGrid();
            }
            finally
            {
                tlClasses.EndUpdate();
                // After the rebuild, focus is handed back to whichever child control was active.
                if (ActiveControl != null)
                    ActiveControl.Focus();
            }
        }

        /// <summary>
        /// Rebinds the grid, then copies each item's IsSelected flag into the grid's selection; a
        /// null GridModel leaves an empty grid and skips the loop.
        /// </summary>
        private void ReloadGrid()
        {
            gridControl.DataSource = DataSource.GridModel;
            if (DataSource.GridModel == null)
                return;
            for (int i = 0; i < DataSource.GridModel.Count; i++)
            {
                // List index i is mapped to a row handle with GetRowHandle before selecting; for
                // example, items [a selected, b not] select a's row and unselect b's.
                if (DataSource.GridModel[i].IsSelected)
                    gvMainView.SelectRow(gvMainView.GetRowHandle(i));
                else
                    gvMainView.UnselectRow(gvMainView.GetRowHandle(i));
            }
        }

        /// <summary>
        /// A selected database object gives its ConnectionSupport; otherwise the selected object is
        /// used if it is itself an IDataConnectionSupport. Setting EditValue to a different
        /// connection raises EditValueChanged, which in turn raises ConnectionChanged.
        /// </summary>
        private void FocusItemConnectionList()
        {
            if (Window is ISelectedObjectsContainer container && container.SelectedObject != null)
            {
                IDbObject dbObject = container.SelectedObject as IDbObject;
                IDataConnectionSupport dcs = dbObject != null ? dbObject.ConnectionSupport :  container.SelectedObject as IDataConnectionSupport;
                if (dcs != null)
                {
                    cbConnectionList.EditValue = dcs.DataConnection;
                }
            }
        }

		#region Private Methods Update Control States

        /// <summary>
        /// Reads DataSource.HasChecked, so a model must already be assigned.
        /// </summary>
        private void RefreshBarState()
		{
            // Grid controls
            btDeleteTest.Enabled = gridControl.Focused && gvMainView.SelectedRowsCount > 0;
            //Toolbar.
            btRunCheckedTests.Enabled = DataSource.HasChecked;
            // Deleting a class is offered only for a focused node that is not a database node.
            btDeleteTestClass.Enabled = SelectedNode != null && !SelectedNode.IsDatabaseNode;
        }

        /// <summary>
        /// Database nodes get the menu with run-all, add-test and uninstall; class nodes get the
        /// menu with add, run, delete and rename.
        /// </summary>
        private void ShowTestClassPopupMenu(bool isDatabasePopupMenu, Point point)
        {
            if (isDatabasePopupMenu)
                testDatabaseMenu.ShowPopup(barManager, point);
            else
                testClassMenu.ShowPopup(barManager, point);
        }

        #endregion

        #region Private Methods Update List

        /// <summary>
        /// Keeps the tree's root nodes in step with the Databases collection. Add appends the item
        /// at NewItems[0] as the last root; Remove drops the root at OldStartingIndex, which relies
        /// on root order matching collection order; Reset clears all roots; other actions leave the
        /// tree unchanged.
        /// </summary>
        private void Databases_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    TreeModel_Add((TreeNodeModel)e.NewItems[0]);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    tlClasses.Nodes.RemoveAt(e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    tlClasses.Nodes.Clear();
                    break;

            }
        }


        #endregion

        #region UI Events

        /// <summary>
        /// Wired to both GotFocus and LostFocus of the grid, so the delete-test button follows
        /// gridControl.Focused whenever focus enters or leaves the grid.
        /// </summary>
        private void TestManagerView_GotFocus(object sender, EventArgs e)
        {
            RefreshBarState();
        }

        private void btRunChecked_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (RunChecked != null)
            {
                RunChecked(this, EventArgs.Empty);
            }
        }

        private void btRunSelected_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (RunSelected != null)
                RunSelected(this, EventArgs.Empty);
        }

        /// <summary>
        /// The collection handler is detached before the refresh is requested, so collection
        /// changes during the refresh do not touch the tree; ReloadTree attaches it again
        /// afterwards.
        /// </summary>
        private void btRefresh_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (RefreshClicked != null)
            {
                DataSource.Databases.CollectionChanged -= Databases_CollectionChanged;
                RefreshClicked(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// With no focused node the event carries a null model.
        /// </summary>
        private void btAddTest_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (AddTest != null)
                AddTest(this, new EventArgs<TreeNodeModel>(SelectedNode?.GetNodeModel()));
        }

        /// <summary>
        /// Asks for confirmation only when there is a subscriber, and shows the class name in the
        /// question; it reads SelectedNode, so a node must be focused.
        /// </summary>
        private void btDeleteTestClass_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (DeleteClass != null && ServiceManager.Messages.AskQuestion(this,
                String.Format(TestSupportSR.ConfirmDropTestClass, SelectedNode.GetNodeModel().Name)))
            {
                DeleteClass(this, new EventArgs<TreeNodeModel>(SelectedNode.GetNodeModel()));
            }
        }

        private void btDeleteTests_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The confirmation shows the number of selected rows; each selected row handle is then
            // turned into its row model.
            if (DeleteTests != null && ServiceManager.Messages.AskQuestion(this,
                String.Format(TestSupportSR.ConfirmDropTests, gvMainView.SelectedRowsCount)))
            {
                DeleteTests(this, new EventArgs<IEnumerable<TestViewModel>>(
                    gvMainView.GetSelectedRows().Select(i => (TestViewModel)gvMainView.GetRow(i)).ToArray()));
            }
        }

        /// <summary>
        /// Shared by the tree and the grid; Delete is routed by sender, to test deletion for the
        /// grid and class deletion for a non-database tree node. Comparing KeyData means Delete, F2
        /// and F5 match only without modifiers, so Shift+Delete does nothing here, while Ctrl+R
        /// checks KeyCode and Control, so Ctrl+Shift+R also runs checked tests.
        /// </summary>
        private void TestManagerView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Delete)
            {
                if (sender == gridControl)
                    btDeleteTests_ItemClick(sender, null);
                else if (sender == tlClasses && (SelectedNode != null && !SelectedNode.IsDatabaseNode))
                    btDeleteTestClass_ItemClick(sender, null);
            }
            else if (e.KeyData == Keys.F2)
            {
                // F2 starts the in-place rename only while the tree has focus.
                if (tlClasses.Focused)
                    btRenameClass_ItemClick(sender, null);
            }
            else if (e.KeyData == Keys.F5)
            {
                if (RefreshClicked != null)
                    RefreshClicked(this, EventArgs.Empty);
            }
            else if (e.KeyCode == Keys.R && e.Control)
            {
                // Null event arguments are passed because the click handlers do not read them.
                btRunChecked_ItemClick(sender, null);
            }
            else if (e.KeyCode == Keys.Apps)
            {

                // The Apps key opens the context menu only when exactly one tree node is selected.
                CustomTreeList control = sender as CustomTreeList;
                if (control != null && control.Selection != null && control.Selection.Count == 1)
                {
                    TestTreeNode node = control.Selection[0] as TestTreeNode;
                    if (node != null)
                    {
                        // The menu is placed at the bottom-left of the focused cell, converted to
                        // screen coordinates, so it opens just under the node text.
                        Rectangle cell = ((DevExpress.XtraTreeList.ViewInfo.CellInfo)control.ViewInfo.RowsInfo[control.FocusedNode].Cells[control.FocusedColumn.AbsoluteIndex]).Bounds;
                        Point point = new Point(cell.Left, cell.Bottom);

                        ShowTestClassPopupMenu(node.IsDatabaseNode, control.PointToScreen(point));
                    }
                }
            }
        }

        private void btSelectAll_ItemClick(object sender, ItemClickEventArgs e)
        {
            gvMainView.SelectAll();
        }

        private void btSelectTest_ItemClick(object sender, ItemClickEventArgs e)
        {
            // A negative focused row handle means no data row is focused, so nothing is opened.
            if (OpenTest != null && gvMainView.FocusedRowHandle >= 0)
                OpenTest(this, new EventArgs<TestViewModel>(
                    (TestViewModel)gvMainView.GetRow(gvMainView.FocusedRowHandle)));
        }

        private void btRunClass_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (RunClass != null)
                RunClass(this, new EventArgs<TreeNodeModel>((SelectedNode as TestTreeNode).GetNodeModel()));
        }

        private void btRunDatabase_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (RunDatabase != null)
                RunDatabase(this, new EventArgs<TreeNodeModel>(SelectedNode.GetNodeModel()));
        }

        /// <summary>
        /// Opens the tree's in-place editor; tlClasses_ShowingEditor refuses it on database nodes,
        /// and the typed name is handled in riConnectionText_ValidateEditValue.
        /// </summary>
        private void btRenameClass_ItemClick(object sender, ItemClickEventArgs e)
        {
            tlClasses.ShowEditor();
        }

        /// <summary>
        /// Wired to the tree's ValidatingEditor and raises RenameClass with the focused node's
        /// model and the typed text. If a subscriber sets Cancel, the editor value reverts to the
        /// model's name; for example, renaming A to B and cancelling shows A again.
        /// </summary>
        private void riConnectionText_ValidateEditValue(object sender, DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventArgs e)
        {
            RenameEventArgs args = new RenameEventArgs() { Model = SelectedNode.GetNodeModel(), NewName = e.Value.ToString() };
            RenameClass?.Invoke(this, args);
            if (args.Cancel)
                e.Value = args.Model.Name;
        }

        private void btUninstallFramework_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (UninstallFramework != null)
                UninstallFramework(this, new EventArgs<TreeNodeModel>(SelectedNode.GetNodeModel()));
        }

        /// <summary>
        /// A right press on a node, other than on its expand button, focuses that node first, so
        /// the menu commands that read SelectedNode act on the clicked node; MouseClick then opens
        /// the menu.
        /// </summary>
        private void tlClasses_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                TreeListHitInfo hi = tlClasses.CalcHitInfo(e.Location);
                if (hi.Node != null && hi.HitInfoType != DevExpress.XtraTreeList.HitInfoType.Button)
                {
                    tlClasses.FocusedNode = hi.Node;
                }
            }
        }

        private void tlClasses_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                TreeListHitInfo hi = tlClasses.CalcHitInfo(e.Location);
                // The hit test repeats the MouseDown check, so the expand button opens no menu.
                TestTreeNode node = hi.Node as TestTreeNode;
                if (node != null && hi.HitInfoType != DevExpress.XtraTreeList.HitInfoType.Button)
                {
                    Point point = tlClasses.PointToScreen(e.Location);

                    ShowTestClassPopupMenu(node.IsDatabaseNode, point);
                }
            }
        }

        /// <summary>
        /// Skipped while disabled, so the selection changes made by ReloadGrid during a refresh are
        /// not reported.
        /// </summary>
        private void gvMainView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            if (Enabled)
            {
                RefreshBarState();
                if (SelectionChanged != null)
                    SelectionChanged(this, new EventArgs<IEnumerable<TestViewModel>>((IEnumerable<TestViewModel>)gvMainView.GetSelectedRows().Select(i => (TestViewModel)gvMainView.GetRow(i)).ToArray()));
            }
        }

        /// <summary>
        /// Only the check column is forwarded, and the new state is read from the row model;
        /// riCheckEdit_CheckedChanged posts the editor at once, so this fires on the click rather
        /// than when the cell is left.
        /// </summary>
        private void gvMainView_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            if (!Enabled)
                return;

            if (e.Column == gridColumnCheck)
            {
                TestViewModel model = (TestViewModel)gvMainView.GetRow(e.RowHandle);
                if (TestCheckedChanged != null)
                {
                    TestCheckedChanged(this, new TestCheckedEventArgs() {
                        Model = model,
                        NewCheckState = model.IsChecked
                    });
                }
            }
        }

        private void gvMainView_DoubleClick(object sender, EventArgs e)
        {
            if (OpenTest != null)
            {
                // The hit test uses the current mouse position, because the DoubleClick event
                // carries no coordinates.
                Point pt = gridControl.PointToClient(Control.MousePosition);
                GridHitInfo info = gvMainView.CalcHitInfo(pt);
                // Double-clicks on the check column are ignored, so toggling a checkbox quickly
                // does not open the test.
                if (info.Column != gridColumnCheck)
                {
                    if (info.InRow || info.InRowCell)
                    {
                        OpenTest(this, new EventArgs<TestViewModel>(gvMainView.GetRow(info.RowHandle) as TestViewModel));
                    }
                }
            }
        }

        private void gridMenu_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Menu items are enabled from the grid's state just before the menu shows.
            btOpenTest.Enabled = gvMainView.FocusedRowHandle >= 0;
            btRunSelected.Enabled = gvMainView.SelectedRowsCount > 0;
            // The menu is cancelled when the grid has no data or an empty list; the cast assumes
            // the data source is an IList.
            e.Cancel = gridControl.DataSource == null || ((System.Collections.IList)gridControl.DataSource).Count == 0;
        }

        private void riConnectionText_EditValueChanged(object sender, EventArgs e)
        {
            // When the picker's value is not an IDataConnection, the event carries null.
            IDataConnection connection = cbConnectionList.EditValue as IDataConnection;
            if (ConnectionChanged != null)
                ConnectionChanged(this, new EventArgs<IDataConnectionSupport>(connection?.ConnectionSupport));
        }
        
		private void riCheckEdit_CheckedChanged(object sender, EventArgs e)
		{
            gvMainView.PostEditor();
		}

		private void riConnectionList_ShowingEditor(object sender, ItemCancelEventArgs e)
		{
			// The connection list is refilled each time the editor is about to open, so it
			// reflects connections added since the last fill.
			riConnectionList.InitializeConnections();
		}

        private void tlClasses_AfterCheckNode(object sender, NodeEventArgs e)
        {
            // Skipped while disabled, so check states restored by a rebuild are not reported back.
            if (!Enabled)
                return;
            
			TestTreeNode node = (TestTreeNode)e.Node;
			// NewCheckState is true only for Checked; an Indeterminate node counts as unchecked.
			TestNodeCheckedEventArgs args = new TestNodeCheckedEventArgs() { Model = node.GetNodeModel(), NewCheckState = e.Node.CheckState == CheckState.Checked };
            if (node.IsDatabaseNode && DatabaseCheckedChanged != null)
            {
                DatabaseCheckedChanged(this, args);
            }
            else if (ClassCheckedChanged != null)
            {
                ClassCheckedChanged(this, args);
            }
        }

        private void tlClasses_CreateCustomNode(object sender, CreateCustomNodeEventArgs e)
        {
			// Every node the tree creates is a TestTreeNode wrapping the model passed as its tag,
			// which is what the casts elsewhere depend on.
			e.Node = new TestTreeNode(e.NodeID, e.Owner, (TreeNodeModel)e.Tag);
        }

        private void tlClasses_BeforeExpand(object sender, BeforeExpandEventArgs e)
        {
            if (!Enabled)
                return;

            // Raised before the node opens, and only while the view is enabled; the collapse event
            // below is not gated.
            DatabaseExpanded?.Invoke(this, new EventArgs<TreeNodeModel>(((TestTreeNode)e.Node).GetNodeModel()));
        }

        private void tlClasses_AfterCollapse(object sender, NodeEventArgs e)
        {
            DatabaseCollapsed?.Invoke(this, new EventArgs<TreeNodeModel>(((TestTreeNode)e.Node).GetNodeModel()));
        }

        private void tlClasses_AfterFocusNode(object sender, NodeEventArgs e)
        {
            TestTreeNode node = (TestTreeNode)e.Node;
            // The focused node can be null once focus is cleared, and the event then carries a
            // null model.
            CurrentNodeChanged?.Invoke(this, new EventArgs<TreeNodeModel>(node?.GetNodeModel()));
            RefreshBarState();
        }

        private void tlClasses_ShowingEditor(object sender, CancelEventArgs e)
        {
            // Only class names can be renamed; database nodes refuse the editor. This reads
            // SelectedNode, so a node must be focused.
            e.Cancel = SelectedNode.IsDatabaseNode;
        }

        private void tlClasses_GetNodeDisplayValue(object sender, GetNodeDisplayValueEventArgs e)
        {
            TestTreeNode node = (TestTreeNode)e.Node;
            // Appends a checked/total count; for example, a class with 2 of 5 tests checked shows
            // " (2/5)" after its name, and a node with no tests gets no suffix.
            e.Value += node.TestsCount > 0 ? String.Format(" ({0}/{1})", node.CheckedCount, node.TestsCount) : String.Empty;
        }

        private void ToolTipController_GetActiveObjectInfo(object sender, DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            if (e.SelectedControl == tlClasses)
            {
                TreeListHitInfo hitInfo = tlClasses.CalcHitInfo(e.ControlMousePosition);
                // Only nodes whose model is not version-compatible get a tooltip; for any other
                // node e.Info is left as it was.
                if (hitInfo.Node is TestTreeNode && !((TestTreeNode)hitInfo.Node).GetNodeModel().IsVersionCompatible)
                {
                    e.Info = new DevExpress.Utils.ToolTipControlInfo(null, TestSupportSR.NotSupportedVersionToolTip);
                }
            }
        }
        #endregion
    }

}
