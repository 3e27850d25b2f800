/*
 * Provides a two-pane picker: a hierarchy tree on the left with recursive check boxes, and on the
 * right a sorted list box of the checked leaf nodes. Every check change, whether from the buttons,
 * the list box or the public methods, goes through the tree and comes back in NodeStateChanged.
 * Its handler brings the list box and the objects table (object type mapped to a SortedList of key
 * to node) in line with the checked nodes. Long operations are wrapped in OnLock/OnUnlock, which
 * disable the controls and raise the public Lock and Unlock events. StoreTree and RestoreTree keep
 * the checked nodes and the selected path so they can be reapplied after the tree is reloaded.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

using Crownwood.DotNetMagic.Controls;

using Wintellect.PowerCollections;

using Devart.Shell;
using Devart.Shell.Controls;

using Devart.SytaTor.DbObjects;
using CheckState = System.Windows.Forms.CheckState;
using ImageListBoxItem = DevExpress.XtraEditors.Controls.ImageListBoxItem;


namespace Devart.SytaTor
{
    public class ObjectSelectControl : ScalableControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Panel paneHeader;
        private System.Windows.Forms.Panel paneSelect;
        private DevExpress.XtraEditors.LabelControl lbLeftText;
        private DevExpress.XtraEditors.LabelControl lbRightText;
        private System.Windows.Forms.ImageList imageList;
        protected Devart.SytaTor.UI.Tree.HierarchyControl hcObjects;
        protected Devart.Shell.Controls.ImageListBox lbxDbObjects;
        protected DevExpress.XtraEditors.SimpleButton btRemove;
        protected DevExpress.XtraEditors.SimpleButton btAdd;
        protected DevExpress.XtraEditors.SimpleButton btRemoveAll;
        protected DevExpress.XtraEditors.SimpleButton btAddAll;
        private System.Windows.Forms.ImageList overlayList;

        /// <summary>
        /// Selected node path saved by StoreTree and consumed by RestoreTree, which resets it to
        /// null; null means nothing is pending.
        /// </summary>
        private string path;
        private IHierarchy hierarchy;
        private bool showHeader;
        /// <summary>
        /// True only inside SelectRootObjects, so check changes made there leave Modified false.
        /// </summary>
        private bool loading;
        private bool modified;
        /// <summary>
        /// Set while CheckNodes re-checks stored nodes; UpdateButtons disables every button while
        /// it is set.
        /// </summary>
        private bool busy;
        /// <summary>
        /// Nesting depth of BeginUpdate/EndUpdate; only the outermost pair suspends painting and
        /// shows the wait indicator.
        /// </summary>
        private int beginUpdateCount;
        /// <summary>
        /// Nodes captured by StoreTree for RestoreTree to check again; they may come from an
        /// earlier load of the tree, so CheckNodes finds them again by path.
        /// </summary>
        private System.Collections.IList checkedNodes = new ArrayList();
        //ключ - тип объекта, значение - sortedlist, содержащий имена добавленных объектов с их объектами
        private Hashtable objects = new Hashtable();
        private bool useFullName = true;
        /// <summary>
        /// Each button image is cloned before MakeTransparent so that the change applies to a copy
        /// and not to the image returned by GetImage. The cast to Bitmap assumes these images are
        /// bitmaps.
        /// </summary>
        public ObjectSelectControl()
        {
            InitializeComponent();
            btAdd.Image = (Image)ServiceManager.Images.GetImage(53).Clone();
            ((Bitmap)btAdd.Image).MakeTransparent(Color.Fuchsia);
            btRemove.Image = (Image)ServiceManager.Images.GetImage(52).Clone();
            ((Bitmap)btRemove.Image).MakeTransparent(Color.Fuchsia);
            btAddAll.Image = (Image)ServiceManager.Images.GetImage(57).Clone();
            ((Bitmap)btAddAll.Image).MakeTransparent(Color.Fuchsia);
            btRemoveAll.Image = (Image)ServiceManager.Images.GetImage(56).Clone();
            ((Bitmap)btRemoveAll.Image).MakeTransparent(Color.Fuchsia);
            //
            toolTip.SetToolTip(btAdd, ProviderSR.ObjectSelectControl_AddButtonToolTip);
            toolTip.SetToolTip(btRemove, ProviderSR.ObjectSelectControl_RemoveButtonToolTip);
            toolTip.SetToolTip(btAddAll, ProviderSR.ObjectSelectControl_AddAllButtonToolTip);
            toolTip.SetToolTip(btRemoveAll, ProviderSR.ObjectSelectControl_RemoveAllButtonToolTip);

            // The tool tip is created without a container in InitializeComponent, so it is added
            // here to be disposed together with components.
            components.Add(toolTip);
            // The list box uses the shared service image list, so the indices that AddItemToList
            // gets from GetImageIndex resolve against it.
            lbxDbObjects.ImageList = ServiceManager.Images.ImageList;
        }
        /// <summary>
        /// Unsubscribes the tree handlers wired in InitializeComponent before the components are
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                hcObjects.SelectionChanged -= new EventHandler(hcObjects_SelectionChanged);
                hcObjects.Lock -= new EventHandler(hcObjects_Lock);
                hcObjects.Unlock -= new EventHandler<UnlockEventArgs>(hcObjects_Unlock);
                hcObjects.HierarchyError -= new EventHandler<HierarchyAsyncErrorEventArgs>(hcObjects_HierarchyError);
                hcObjects.NodeStateChanged -= new EventHandler<NodeStateChangeEventArgs>(hcObjects_NodeStateChanged);

                if (components != null)
                    components.Dispose();

            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Every button starts disabled except Add All; UpdateButtons recalculates them later.
        /// Setting ShowHeader to false at the end collapses the header pane.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip = new System.Windows.Forms.ToolTip();
            this.hcObjects = new Devart.SytaTor.UI.Tree.HierarchyControl();
            this.lbLeftText = new DevExpress.XtraEditors.LabelControl();
            this.lbRightText = new DevExpress.XtraEditors.LabelControl();
            this.paneHeader = new System.Windows.Forms.Panel();
            this.paneSelect = new System.Windows.Forms.Panel();
            this.lbxDbObjects = new Devart.Shell.Controls.ImageListBox();
            this.btRemove = new DevExpress.XtraEditors.SimpleButton();
            this.btAdd = new DevExpress.XtraEditors.SimpleButton();
            this.btRemoveAll = new DevExpress.XtraEditors.SimpleButton();
            this.btAddAll = new DevExpress.XtraEditors.SimpleButton();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.overlayList = new System.Windows.Forms.ImageList(this.components);
            this.paneHeader.SuspendLayout();
            this.paneSelect.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbLeftText
            // 
            this.lbLeftText.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lbLeftText.Location = new System.Drawing.Point(0, 8);
            this.lbLeftText.Name = "lbLeftText";
            // 
            // lbRightText
            // 
            this.lbRightText.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lbRightText.Location = new System.Drawing.Point(263, 8);
            this.lbRightText.Name = "lbRightText";
            // 
            // paneHeader
            // 
            this.paneHeader.Controls.Add(this.lbLeftText);
            this.paneHeader.Controls.Add(this.lbRightText);
            this.paneHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.paneHeader.Location = new System.Drawing.Point(0, 0);
            this.paneHeader.Name = "pnHeader";
            this.paneHeader.Size = new System.Drawing.Size(488, 32);
            // 
            // paneSelect
            // 
            this.paneSelect.Controls.Add(this.lbxDbObjects);
            this.paneSelect.Controls.Add(this.btRemove);
            this.paneSelect.Controls.Add(this.btAdd);
            this.paneSelect.Controls.Add(this.btRemoveAll);
            this.paneSelect.Controls.Add(this.btAddAll);
            this.paneSelect.Controls.Add(this.hcObjects);
            this.paneSelect.Dock = System.Windows.Forms.DockStyle.Fill;
            this.paneSelect.Location = new System.Drawing.Point(0, 32);
            this.paneSelect.Name = "pnSelect";
            this.paneSelect.Size = new System.Drawing.Size(488, 344);
            // 
            // hcObjects
            // 
            this.hcObjects.NodeCheckMode = Devart.Shell.NodeCheckMode.Recursive;
            this.hcObjects.AllowPopupMenu = false;
            this.hcObjects.Dock = System.Windows.Forms.DockStyle.Left;
            this.hcObjects.LabelEdit = false;
            this.hcObjects.Location = new System.Drawing.Point(0, 0);
            this.hcObjects.MultipleSelect = false;
            this.hcObjects.Name = "hcObjects";
            this.hcObjects.Size = new System.Drawing.Size(222, 251);
            this.hcObjects.ReadOnly = true;
            this.hcObjects.TabIndex = 0;
            this.hcObjects.NodeStateChanged += new System.EventHandler<Devart.Shell.NodeStateChangeEventArgs>(this.hcObjects_NodeStateChanged);
            this.hcObjects.SelectionChanged += new System.EventHandler(this.hcObjects_SelectionChanged);
            this.hcObjects.Lock += new System.EventHandler(this.hcObjects_Lock);
            this.hcObjects.Unlock += new System.EventHandler<Devart.Shell.Controls.UnlockEventArgs>(this.hcObjects_Unlock);
            this.hcObjects.HierarchyError += new System.EventHandler<HierarchyAsyncErrorEventArgs>(this.hcObjects_HierarchyError);
            // 
            // lbxDbObjects
            // 
            this.lbxDbObjects.Dock = System.Windows.Forms.DockStyle.Right;
            this.lbxDbObjects.Location = new System.Drawing.Point(263, 0);
            this.lbxDbObjects.Name = "lbxDbObjects";
            this.lbxDbObjects.Size = new System.Drawing.Size(222, 252);
            this.lbxDbObjects.TabIndex = 5;
            this.lbxDbObjects.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lbxDbObjects_KeyDown);
            this.lbxDbObjects.DoubleClick += new System.EventHandler(this.lbxDbObjects_DoubleClick);
            this.lbxDbObjects.SelectedIndexChanged += new System.EventHandler(this.lbxDbObjects_SelectedIndexChanged);
            this.lbxDbObjects.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lbxDbObjects_MouseMove);
            // 
            // btRemove
            // 
            this.btRemove.Enabled = false;
            this.btRemove.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.btRemove.Location = new System.Drawing.Point(236, 153);
            this.btRemove.Name = "btRemove";
            this.btRemove.Size = new System.Drawing.Size(24, 24);
            this.btRemove.TabIndex = 3;
            this.btRemove.Click += new System.EventHandler(this.btRemove_Click);
            // 
            // btAdd
            // 
            this.btAdd.Enabled = false;
            this.btAdd.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.btAdd.Location = new System.Drawing.Point(236, 115);
            this.btAdd.Name = "btAdd";
            this.btAdd.Size = new System.Drawing.Size(24, 24);
            this.btAdd.TabIndex = 2;
            this.btAdd.Click += new System.EventHandler(this.btAdd_Click);
            // 
            // btRemoveAll
            // 
            this.btRemoveAll.Enabled = false;
            this.btRemoveAll.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.btRemoveAll.Location = new System.Drawing.Point(236, 191);
            this.btRemoveAll.Name = "btRemoveAll";
            this.btRemoveAll.Size = new System.Drawing.Size(24, 24);
            this.btRemoveAll.TabIndex = 4;
            this.btRemoveAll.Click += new System.EventHandler(this.btRemoveAll_Click);
            // 
            // btAddAll
            // 
            this.btAddAll.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.btAddAll.Location = new System.Drawing.Point(236, 77);
            this.btAddAll.Name = "btAddAll";
            this.btAddAll.Size = new System.Drawing.Size(24, 24);
            this.btAddAll.TabIndex = 1;
            this.btAddAll.Click += new System.EventHandler(this.btAddAll_Click);
            // 
            // imageList
            // 
            this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // overlayList
            // 
            this.overlayList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.overlayList.ImageSize = new System.Drawing.Size(16, 16);
            this.overlayList.TransparentColor = System.Drawing.Color.Magenta;
            // 
            // ObjectSelectControl
            // 
            this.Controls.Add(this.paneSelect);
            this.Controls.Add(this.paneHeader);
            this.Name = "ObjectSelectControl";
            this.Size = new System.Drawing.Size(488, 344);
            this.ShowHeader = false;
            this.paneHeader.ResumeLayout(false);
            this.paneSelect.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        public bool HasNodes
        {
            get { return hcObjects.Nodes.Count > 0; }
        }
        /// <summary>
        /// Returns the live table, not a copy, so changes made through it do not reach the list
        /// box.
        /// </summary>
        public Hashtable SelectedObjects
        {
            get { return objects; }
        }
        //default - false
        public bool ShowHeader
        {
            get { return showHeader; }
            set
            {
                showHeader = value;
                // The header's shown height is 24, not the designer's 32; hiding it sets the
                // height to 0.
                paneHeader.Height = showHeader ? 24 : 0;
            }
        }
        public string LeftText
        {
            get { return lbLeftText.Text; }
            set { lbLeftText.Text = value; }
        }
        public string RightText
        {
            get { return lbRightText.Text; }
            set { lbRightText.Text = value; }
        }
        /// <summary>
        /// Adds up the sizes of every per-type SortedList. For example, 3 entries under one type
        /// and 2 under another give 5.
        /// </summary>
        public int SelectedObjectsCount
        {
            get
            {
                int count = 0;
                foreach (DictionaryEntry entry in objects)
                {
                    count += ((SortedList)(entry.Value)).Count;
                }
                return count;
            }
        }
        public bool UseFullName
        {
            get { return useFullName; }
            set { useFullName = value; }
        }

        /// <summary>
        /// Holds the result of the last SelectNodeToList call: true if it ran outside
        /// SelectRootObjects, false if it ran inside.
        /// </summary>
        public bool Modified
        {
            get { return modified; }
        }
        /// <summary>
        /// Raised after the list box and the objects table have been brought up to date, and after
        /// they are cleared.
        /// </summary>
        public event EventHandler SelectedObjectsChanged;
        public event EventHandler Lock;
        public event EventHandler Unlock;

        /// <summary>
        /// Calls nest. Begin, Begin, End, End moves the counter 0→1→2→1→0, and only the first Begin
        /// and the last End touch the tree, the list and the wait indicator.
        /// </summary>
        public void BeginUpdate()
        {
            if (beginUpdateCount == 0)
            {
                ServiceManager.Wait.Start();
                hcObjects.BeginUpdate();
                lbxDbObjects.BeginUpdate();
            }
            beginUpdateCount++;
        }
        public void EndUpdate()
        {
            // The counter is decremented before UpdateButtons because UpdateButtons returns at
            // once while the counter is above zero.
            if (beginUpdateCount == 1)
            {
                hcObjects.EndUpdate();
                lbxDbObjects.EndUpdate();
                ServiceManager.Wait.Stop();

                beginUpdateCount--;
                UpdateButtons();
            }
            else
            {
                beginUpdateCount--;
            }
        }
        /// <summary>
        /// Removes every hierarchy from the tree as well as the selected objects.
        /// </summary>
        public virtual void Clear()
        {
            hcObjects.ClearHierarchies();
            ClearObjects();
        }
        /// <summary>
        /// Empties the list box and the objects table without unchecking tree nodes, then raises
        /// SelectedObjectsChanged.
        /// </summary>
        public void ClearObjects()
        {
            lbxDbObjects.Items.Clear();
            objects.Clear();
            OnSelectedObjectsChanged(EventArgs.Empty);
        }
        /// <summary>
        /// Previous state is cleared only when a non-null hierarchy is passed; the argument is
        /// stored and added in either case.
        /// </summary>
        public virtual void InitializeTree(IHierarchy hierarchy)
        {
            if (hierarchy != null)
                Clear();
            this.hierarchy = hierarchy;
            hcObjects.AddHierarchy(hierarchy);
        }

        /// <summary>
        /// Replaces the current selection with the given paths. Each path is expanded and its node
        /// checked, and paths that resolve to no node are skipped. The loading flag keeps Modified
        /// false for these checks.
        /// </summary>
        public void SelectRootObjects(System.Collections.Generic.ICollection<string> objectNames)
        {
            loading = true;
            try
            {
                UncheckAll();

                foreach (string objectName in objectNames)
                {
                    INode node = hierarchy.ExpandPath(objectName, false, true, true);
                    if (node != null)
                        hcObjects.SetNodeChecked(node, CheckState.Checked);
                }
            }
            finally
            {
                loading = false;
            }
        }
        //Сохранение состояния дерева (Checked nodes, expanded state)
        public string StoreTree()
        {
            // Only the first selected node counts. Its path is kept only if it is a
            // database-object node; otherwise the path is the empty string, which RestoreTree
            // reads as "collapse and select the first node".
            System.Collections.Generic.IList<INode> nodes = hcObjects.SelectedNodes;
            INode node = nodes.Count > 0 ? nodes[0] : null;
            path = node is IDbObjectNode ?
                ((DbObject)(node.NodeObject)).GetPath() :
                string.Empty;

            // Copies the nodes out of every per-type list so they can be checked again after the
            // tree is rebuilt.
            checkedNodes.Clear();

            foreach (DictionaryEntry de in SelectedObjects)
            {
                foreach (DictionaryEntry de1 in (SortedList)de.Value)
                {
                    checkedNodes.Add(de1.Value);
                }
            }
            return path;
        }
        public void RestoreTree(string expandPath)
        {
            RestoreTree(expandPath, true);
        }
        internal void RestoreTree(string expandPath, bool collapseAll)
        {
            // A non-empty argument overrides the path saved by StoreTree; an empty or null
            // argument keeps the saved one.
            if (!string.IsNullOrEmpty(expandPath))
            {
                path = expandPath;
            }
            try
            {
                //restore checked state
                CheckNodes(checkedNodes);
                // A null path means StoreTree has not run since the last restore, so only the
                // checked nodes are reapplied.
                if (path != null)
                {
                    INode nodeToSelect = null;
                    // With an empty path, the tree is optionally collapsed and its first root
                    // node, taken from the tree node's Tag, is selected.
                    if (string.IsNullOrEmpty(path))
                    {
                        if (collapseAll) { hcObjects.CollapseAll(); }
                        if (hcObjects.GetFirstNode() != null)
                        {
                            nodeToSelect = (INode)(hcObjects.GetFirstNode().Tag);
                        }
                    }
                    else
                    {
                        // The target is resolved by expanding its path before any collapse, and
                        // the node found is then passed to SelectNode.
                        nodeToSelect = hierarchy.ExpandPath(path, false, true, true);
                        if (collapseAll) { hcObjects.CollapseAll(); }
                    }
                    if (nodeToSelect != null)
                    {
                        hcObjects.SelectNode(nodeToSelect, true);
                    }
                }
            }
            finally
            {
                // The stored state is dropped even if restoring fails, so each StoreTree is used
                // by at most one RestoreTree.
                checkedNodes.Clear();
                path = null;
            }
        }
        /// <summary>
        /// Accepts a single item or an IList of items. Only the first list element is selected and
        /// scrolled into view; the rest are only checked. Returns true if any item was found. A
        /// DbObjectCollection is tested first so it is handled as one item even if it also
        /// implements IList.
        /// </summary>
        public bool CheckNode(object selectedItem)
        {
            ServiceManager.Wait.Start();
            OnLock();
            try
            {
                if (selectedItem is DbObjectCollection)
                {
                    return CheckNodeInternal(selectedItem, true);
                }
                IList lst = selectedItem as IList;
                if (lst != null)
                {
                    bool checkedNode = false;
                    for (int i = 0; i < lst.Count; i++)
                    {
                        checkedNode |= CheckNodeInternal(lst[i], i == 0);
                    }
                    return checkedNode;
                }
                return CheckNodeInternal(selectedItem, true);
            }
            finally
            {
                OnUnlock();
                ServiceManager.Wait.Stop();
            }
        }
        /// <summary>
        /// A connection checks the whole tree, but only when select is true; a connection that is
        /// not first in a list matches nothing and returns false. Other items are turned into tree
        /// paths and looked up without expanding.
        /// </summary>
        private bool CheckNodeInternal(object selectedItem, bool select)
        {

            if (selectedItem is IDataConnection && select)
            {
                CheckAllNodes();
                return true;
            }
            INode node = null;
            DbObject dbObj = selectedItem as DbObject;
            if (dbObj != null)
            {
                node = FindNode(dbObj, false);
            }
            else
            {
                INode node2 = selectedItem as INode;
                if (node2 != null)
                {
                    node = FindNode(node2, false);
                }
                else
                {
                    IDbObjectCollection objList = selectedItem as IDbObjectCollection;
                    if (objList != null)
                    {
                        string path = null;
                        if (objList.OwnerObject == null)
                        {
                            path = ((IContainerObject)objList).Name;
                        }
                        else
                        {
                            // A collection with an owner gets the path owner name, separator
                            // character, collection name; without an owner the path is just the
                            // collection name.
                            path = string.Format(CultureInfo.CurrentCulture, "{0}{1}{2}",
                                objList.OwnerObject.Name, '\u0001',
                                ((IContainerObject)objList).Name);
                        }
                        node = FindNode(path, false);
                    }
                }
            }
            if (node != null)
                CheckAndSelectNode(node, select);

            return node != null;
        }
        /// <summary>
        /// Any exception from ExpandPath is swallowed and leaves the tree as it was. A node that is
        /// found is selected and scrolled to the top.
        /// </summary>
        public void ExpandNodeByPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return;

            INode node = null;
            try
            {
                node = hierarchy.ExpandPath(path, true, true, true);
            }
            catch
            {
                return;
            }

            if (node != null)
            {
                hcObjects.SelectNode(node, false);
                hcObjects.SetTopNode(node);
            }
        }
        /// <summary>
        /// With wait set, messages are pumped until the hierarchy finishes refreshing. Without it,
        /// a running refresh is asked to stop. The cursor goes back to the arrow either way.
        /// </summary>
        public void StopRefresh(bool wait)
        {
            if (hierarchy == null) return;
            Cursor = Cursors.WaitCursor;
            try
            {
                if (wait)
                {
                    while (hierarchy.IsRefreshing)
                        Application.DoEvents();
                }
                else
                {
                    if (hierarchy.IsRefreshing)
                        hierarchy.StopRefresh();
                }
            }
            finally
            {
                Cursor = Cursors.Arrow;
            }

        }
        public void SelectFirstNode()
        {
            Node node = hcObjects.GetFirstNode();
            if (node != null)
            {
                hcObjects.SelectNode(node, true, false);
                hcObjects.SetTopNode(node, false, false);
            }
        }
        /// <summary>
        /// When the base class rejects the new bounds with NotSupportedException, the child
        /// controls are laid out again before the exception is rethrown.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            try
            {
                base.SetBoundsCore(x, y, width, height, specified);
            }
            catch (NotSupportedException)
            {
                AdjustControls();
                throw;
            }
        }

        #region Private members

        /// <summary>
        /// Each stored node is found again by path in the current tree and checked. The busy flag,
        /// the update counter and the lock keep the buttons disabled and defer repainting until
        /// every node is done. An empty list returns before any locking.
        /// </summary>
        private void CheckNodes(IList nodes)
        {
            if (nodes.Count == 0)
                return;

            OnLock();
            busy = true;
            BeginUpdate();
            try
            {
                foreach (INode node in nodes)
                {
                    INode foundNode = FindNode(node, false);
                    if (foundNode != null)
                        hcObjects.SetNodeChecked(foundNode, CheckState.Checked);
                }
            }
            finally
            {
                busy = false;
                EndUpdate();
                OnUnlock();
            }
        }
        /// <summary>
        /// The objects table and the list box are emptied directly, not left to NodeStateChanged.
        /// The finally block refreshes the buttons even if unchecking throws.
        /// </summary>
        private void UncheckAll()
        {
            ServiceManager.Wait.Start();
            try
            {
                hcObjects.SetTreeNodesChecked(null, CheckState.Unchecked);
                objects.Clear();
                lbxDbObjects.Items.Clear();
                OnSelectedObjectsChanged(EventArgs.Empty);
            }
            finally
            {
                UpdateButtons();
                ServiceManager.Wait.Stop();
            }
        }
        /// <summary>
        /// Inserts in front of the first existing item whose node Text compares greater, ignoring
        /// case, which keeps the list sorted. For example, "beta" goes into [alpha, Gamma] at index
        /// 1. Equal texts go after the existing ones. Existing items are compared by their node
        /// Text, not by the text shown for them.
        /// </summary>
        private void AddItemToList(INode item, string itemText)
        {
            int i = 0;
            for (; i < lbxDbObjects.Items.Count; i++)
            {
                string s = ((INode)(((ImageListBoxItem)lbxDbObjects.Items[i]).Value)).Text;
                if (string.Compare(itemText, s, StringComparison.InvariantCultureIgnoreCase) < 0) break;
            }

            lbxDbObjects.Items.Insert(i, new ImageListBoxItem(itemText, ServiceManager.Images.GetImageIndex(item.IconIndex), item));
        }
        /// <summary>
        /// Compares the node by reference with each item's Value; returns -1 for null or when the
        /// node is absent.
        /// </summary>
        private int IndexOfNodeInListBox(INode node)
        {
            if (node == null)
                return -1;

            int i = 0;
            foreach (ImageListBoxItem item in lbxDbObjects.Items)
            {
                if (item.Value == node)
                    return i;
                i++;
            }
            return -1;
        }
        /// <summary>
        /// Adds a checked node to, or removes an unchecked node from, the list box and the objects
        /// table. Only nodes that are always leaves and have no nested hierarchy take part. The
        /// type key is the parent collection's ItemType, or else "Code" for string node objects and
        /// "Table" otherwise.
        /// </summary>
        protected void SelectNodeToList(INode node, bool check)
        {
            modified = !loading;

            bool isCode = (node.NodeObject is string);
            if (node.IsAlwaysLeaf && !node.HasNestedHierarchy)
            {
                string objectType = isCode ? "Code" : "Table";
                object key = null;

                string nameToShow = string.Empty;
                if (node.ParentNode != null && node.ParentNode.NodeObject != null)
                {
                    IDbObjectCollection dboCollection
                        = node.ParentNode.NodeObject as IDbObjectCollection;
                    if (dboCollection != null)
                    {
                        objectType = dboCollection.ItemType;
                        SchemaType schemaType = default(SchemaType);
                        IDataConnectionHierarchy dbHierarchy = hierarchy as IDataConnectionHierarchy;
                        if (dbHierarchy != null)
                            schemaType = dbHierarchy.SchemaType;

                        // The key pairs the node's index among its siblings with its owner. For
                        // example, the third child owned by "dbo" gives (2, "dbo"), so objects
                        // with the same name but different owners stay separate.
                        key = new Pair<int, string>(hierarchy.GetChildren(node.ParentNode).IndexOf(node),
                            ((IDbObject)node.NodeObject).Owner);
                        // A display name from the provider's name converter is built only when the
                        // hierarchy reports a schema type other than the default; otherwise the
                        // node text is shown.
                        if (schemaType != default(SchemaType))
                            nameToShow = ServiceManager.GetContainer(dbHierarchy.ConnectionSupport.Provider)
                                .Resolve<ISchemaObjectNameConverter>().Build(
                                    ((IDbObject)node.NodeObject).Owner,
                                    node.Text);
                    }
                }

                // Code nodes, and nodes without a collection parent, are keyed by their text.
                if (isCode || key == null)
                    key = node.Text;

                if (check)
                {
                    if (!objects.ContainsKey(objectType))
                        objects.Add(objectType, new SortedList());

                    SortedList list = (SortedList)objects[objectType];
                    // A key that is already present is ignored, so checking a node twice adds one
                    // list item.
                    if (!list.ContainsKey(key))
                    {
                        list[key] = node;

                        AddItemToList(node, !string.IsNullOrEmpty(nameToShow) ? nameToShow : node.Text);
                    }
                }
                else if (objects.ContainsKey(objectType))
                {
                    SortedList list = (SortedList)objects[objectType];
                    if (list.ContainsKey(key))
                    {
                        int indexOfObjectToSelect = -1;

                        INode nd = (INode)(list[key]);
                        int index = IndexOfNodeInListBox(nd);

                        // If the removed item lies above the current selection, the selection
                        // moves up one so the same item stays selected. For example, with item 4
                        // selected, removing item 1 selects 3.
                        if (index < lbxDbObjects.SelectedIndex)
                        {
                            indexOfObjectToSelect = lbxDbObjects.SelectedIndex - 1;
                            if (indexOfObjectToSelect < 0)
                                indexOfObjectToSelect = 0;
                        }

                        list.Remove(key);
                        lbxDbObjects.Items.RemoveAt(index);

                        if (lbxDbObjects.Items.Count > 0 && indexOfObjectToSelect != -1)
                            lbxDbObjects.SelectedIndex = indexOfObjectToSelect;
                    }
                }
            }
        }
        /// <summary>
        /// Adds every checked node that is not yet listed, then removes every listed node that is
        /// no longer checked. Afterwards the list holds exactly the checked leaves.
        /// </summary>
        private void SelectNodeToListRecursive(System.Collections.Generic.IList<INode> checkedNodes)
        {
            try
            {
                foreach (INode node in checkedNodes)
                {
                    if (IndexOfNodeInListBox(node) == -1)
                    {
                        SelectNodeToList(node, true);
                    }
                }
                for (int i = 0; i < lbxDbObjects.Items.Count; i++)
                {
                    INode node = (INode)(((ImageListBoxItem)lbxDbObjects.Items[i]).Value);
                    if (!checkedNodes.Contains(node))
                    {
                        SelectNodeToList(node, false);
                        // A removal shifts the following items down, so the index is stepped back.
                        // For example, removing b from [a, b, c] at index 1 makes the next pass
                        // look at c, which is now at index 1.
                        i--;
                    }
                }
            }
            finally
            {
                UpdateButtons();
            }
        }
        /// <summary>
        /// Checks nodes under a lock; the list box fills through NodeStateChanged.
        /// </summary>
        private void CheckAllNodes()
        {
            OnLock();
            try
            {
                hcObjects.SetNodeChecked(null, CheckState.Checked);
            }
            finally
            {
                OnUnlock();
            }
        }
        private void CheckAndSelectNode(INode node, bool select)
        {
            hcObjects.SetNodeChecked(node, CheckState.Checked);
            if (select)
            {
                hcObjects.SelectNode(node, false);
                hcObjects.SetTopNode(node);
            }
        }
        protected void OnSelectedObjectsChanged(EventArgs e)
        {
            if (SelectedObjectsChanged != null)
                SelectedObjectsChanged(this, e);
        }
        /// <summary>
        /// Enforces a minimum size of 250 wide and 150 for the select pane. Each column gets (Width
        /// − button width) / 2 − 6; for example, (488 − 24) / 2 − 6 = 226. The buttons sit 6 pixels
        /// to the right of the tree.
        /// </summary>
        protected override void AdjustControls()
        {
            if (Width < 250)
                Width = 250;
            if (paneSelect.Height < 150)
                Height = 150 + paneHeader.Height;

            int indent = 6;
            int objectListBoxWidth = (Width - btAdd.Width) / 2 - indent;

            hcObjects.Width = lbxDbObjects.Width = objectListBoxWidth;

            lbRightText.Left = lbxDbObjects.Left;

            btRemove.Left = btRemoveAll.Left =
                btAdd.Left = btAddAll.Left = hcObjects.Right + indent;

            indent = paneSelect.Height / 2;

            //two positions possible
            ReorderButtons(indent, 14);
            // If a 14-pixel gap pushes Remove All below the list box, the buttons are packed again
            // with a 7-pixel gap.
            if (btRemoveAll.Bottom > lbxDbObjects.Bottom)
                ReorderButtons(indent, 7);
        }
        /// <summary>
        /// Stacks Add All and Add above the midpoint and Remove and Remove All below it. For
        /// example, midpoint 172, gap 14 and height 24 give tops of 96, 134, 186 and 224.
        /// </summary>
        private void ReorderButtons(int spaceButton, byte indent)
        {
            btAdd.Top = spaceButton - btAdd.Height - indent;
            btAddAll.Top = btAdd.Top - (btAdd.Height + indent);

            btRemove.Top = spaceButton + indent;
            btRemoveAll.Top = btRemove.Top + btAdd.Height + indent;
        }
        /// <summary>
        /// Does nothing while an update is open. Reads hierarchy.IsRefreshing, so InitializeTree
        /// must have supplied a hierarchy first. Add needs a selected unchecked node, Add All needs
        /// an unchecked root node, and both are off while refreshing.
        /// </summary>
        protected virtual void UpdateButtons()
        {
            if (beginUpdateCount > 0) return;
            btAdd.Enabled = !hierarchy.IsRefreshing && hcObjects.GetSelectedNode() != null
                && !hcObjects.IsNodeChecked(hcObjects.GetSelectedNode()) && !busy;

            bool hasNodes = false;
            // Only top-level nodes are looked at when deciding whether anything is left to add.
            foreach (Node node in hcObjects.Nodes)
            {
                if (!node.Checked)
                {
                    hasNodes = true;
                    break;
                }
            }

            btAddAll.Enabled = !hierarchy.IsRefreshing && hcObjects.Nodes.Count > 0 && !busy
                && hasNodes;
            btRemove.Enabled = lbxDbObjects.SelectedIndex > -1 && !busy;
            btRemoveAll.Enabled = lbxDbObjects.Items.Count > 0 && !busy;
        }
        /// <summary>
        /// Builds the path from the DbObject when the node has one; otherwise it joins the texts
        /// from the root down with the separator character, for example Sales, separator, Tables,
        /// separator, Orders. A match whose DbObject has a different owner from the original is
        /// rejected.
        /// </summary>
        private INode FindNode(INode node, bool expand)
        {
            string path = string.Empty;
            DbObject dbo = node.NodeObject as DbObject;
            if (dbo != null)
            {
                path = FindPath(dbo);
            }
            else
            {
                path = node.Text;
                INode parent = node.ParentNode;
                while (parent != null)
                {
                    // If the path so far is empty, the parent text is used alone, so there is no
                    // leading separator.
                    path = !string.IsNullOrEmpty(path) ?
                        string.Format(CultureInfo.CurrentCulture, "{0}{1}{2}",
                            parent.Text, '\u0001', path) :
                        parent.Text;
                    parent = parent.ParentNode;
                }
            }
            node = FindNode(path, expand);
            if (node != null && dbo != null)
            {
                DbObject dbo1 = node.NodeObject as DbObject;
                if (dbo1 != null && dbo1.Owner != dbo.Owner)
                {
                    node = null;
                }
            }
            return node;
        }
        private INode FindNode(DbObject dbObject, bool expand)
        {
            return FindNode(FindPath(dbObject), expand);
        }
        /// <summary>
        /// Messages are pumped before expanding. Returns null when the hierarchy is not a
        /// HierarchyBase, and sends exceptions to HandleException rather than letting them
        /// propagate.
        /// </summary>
        private INode FindNode(string path, bool expand)
        {
            Application.DoEvents();
            try
            {
                return hierarchy is HierarchyBase ?
                    ((HierarchyBase)hierarchy).ExpandPath(path, expand, true, true) :
                    null;
            }
            catch (Exception ex)
            {
                ServiceManager.HandleException(this, ex);
                return null;
            }
        }
        /// <summary>
        /// A dependency is resolved to the object it references. Triggers use their alternative
        /// path. The result is the empty string when the hierarchy has no connection schema type.
        /// </summary>
        private string FindPath(DbObject dbObject)
        {
            DbDependency dep = dbObject as DbDependency;
            if (dep != null)
            {
                dbObject = dep.ReferencedObject;
            }
            IDataConnectionHierarchy cHierarchy = hierarchy as IDataConnectionHierarchy;
            if (cHierarchy != null)
            {
                SchemaType schemaType = cHierarchy.SchemaType;
                DbTrigger dbTrigger = dbObject as DbTrigger;
                if (dbTrigger != null)
                    return dbTrigger.GetAlternativePath(schemaType);
                else
                    return dbObject.GetPath(schemaType);
            }
            return string.Empty;
        }

        /// <summary>
        /// OnLock and OnUnlock come in pairs, each call placed in a try/finally, so the tree lock
        /// and the Lock/Unlock events stay balanced.
        /// </summary>
        private void OnLock()
        {
            hcObjects.BeginLock();
            if (Lock != null)
                Lock(this, EventArgs.Empty);
        }
        private void OnUnlock()
        {
            hcObjects.EndLock();
            if (Unlock != null)
                Unlock(this, EventArgs.Empty);
        }
        /// <summary>
        /// Only unchecks the node in the tree; the list item goes away when NodeStateChanged brings
        /// the list up to date.
        /// </summary>
        private void RemoveSelectedItem()
        {
            if (lbxDbObjects.SelectedIndex != -1)
            {
                INode node = (INode)(((ImageListBoxItem)(lbxDbObjects.Items[lbxDbObjects.SelectedIndex])).Value);
                hcObjects.SetNodeChecked(node, CheckState.Unchecked);
            }
        }
        #endregion

        #region Event handlers

        private void btRemove_Click(object sender, EventArgs e)
        {
            RemoveSelectedItem();
        }
        private void btAdd_Click(object sender, EventArgs e)
        {
            INode node = hcObjects.GetSelectedNode();
            if (node != null)
                hcObjects.SetNodeChecked(node, CheckState.Checked);
        }
        private void btRemoveAll_Click(object sender, EventArgs e)
        {
            UncheckAll();
        }
        private void btAddAll_Click(object sender, EventArgs e)
        {
            CheckAllNodes();
        }
        /// <summary>
        /// Shows the item's full text as a tool tip only when its measured width plus 31 reaches
        /// the list's client width. The tool tip is reassigned only when its text changes. The
        /// measurement uses the node Text, which can differ from the text shown.
        /// </summary>
        private void lbxDbObjects_MouseMove(object sender, MouseEventArgs e)
        {
            int index = lbxDbObjects.Items.Count != 0 ?
                lbxDbObjects.IndexFromPoint(new Point(e.X, e.Y)) :
                -1;
            if (index == -1)
            {
                toolTip.SetToolTip(lbxDbObjects, string.Empty);
                return;
            }

            string text = ((INode)(((ImageListBoxItem)lbxDbObjects.Items[index]).Value)).Text;
            bool textTooWide;
            using (Graphics graphics = Graphics.FromHwnd(lbxDbObjects.Handle))
            {
                textTooWide = graphics.MeasureString(text, lbxDbObjects.Font).Width + 31f >= lbxDbObjects.ClientSize.Width;
            }

            string toolTipText = textTooWide ? text : string.Empty;
            if (toolTip.GetToolTip(lbxDbObjects) != toolTipText)
                toolTip.SetToolTip(lbxDbObjects, toolTipText);
        }
        private void lbxDbObjects_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }
        private void lbxDbObjects_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                RemoveSelectedItem();
                e.Handled = true;
            }
        }
        private void lbxDbObjects_DoubleClick(object sender, EventArgs e)
        {
            RemoveSelectedItem();
        }
        private void hcObjects_SelectionChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }
        /// <summary>
        /// Single point where the list box and the objects table follow the tree's check state. The
        /// wait indicator is shown only for nodes that can have children. The previous list
        /// selection is restored, clamped to the new length; for example, with 5 selected and 3
        /// items left, 2 is selected.
        /// </summary>
        private void hcObjects_NodeStateChanged(object sender, NodeStateChangeEventArgs e)
        {
            bool showWait = e.Node != null && !e.Node.IsAlwaysLeaf;
            if (showWait)
                ServiceManager.Wait.Start();

            OnLock();
            int selectedIndex = lbxDbObjects.SelectedIndex;
            lbxDbObjects.BeginUpdate();
            try
            {
                SelectNodeToListRecursive(e.CheckedNode);
                OnSelectedObjectsChanged(EventArgs.Empty);
            }
            finally
            {
                if (lbxDbObjects.Items.Count > 0)
                {
                    lbxDbObjects.SelectedIndex = selectedIndex < lbxDbObjects.Items.Count ?
                        selectedIndex :
                        lbxDbObjects.Items.Count - 1;
                }
                lbxDbObjects.EndUpdate();
                OnUnlock();
                if (showWait)
                    ServiceManager.Wait.Stop();
            }
        }
        /// <summary>
        /// Disables the list box and every button while the tree is locked; Unlock turns them back
        /// on.
        /// </summary>
        private void hcObjects_Lock(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            lbxDbObjects.Enabled = btAdd.Enabled = btAddAll.Enabled =
                btRemove.Enabled = btRemoveAll.Enabled = false;
        }
        private void hcObjects_Unlock(object sender, UnlockEventArgs e)
        {
            // After a lock, the first root node is selected if nothing is selected, so Add has a
            // target.
            if (hcObjects.SelectedNodes.Count == 0 && hcObjects.GetFirstNode() != null)
                hcObjects.SelectNode((INode)(hcObjects.GetFirstNode().Tag), true);

            Cursor = Cursors.Arrow;
            lbxDbObjects.Enabled = true;
            UpdateButtons();
        }
        /// <summary>
        /// Cancellation ends the operation silently. Other errors show a Yes / No / Ignore all
        /// dialog: Yes continues, Ignore all sets IgnoreAll, and anything else, including No,
        /// cancels.
        /// </summary>
        private void hcObjects_HierarchyError(object sender, HierarchyAsyncErrorEventArgs e)
        {
            if (e.Exception is OperationCanceledException)
            {
                e.ErrorAction = HierarchyErrorAction.Cancel;
                return;
            }

            int result = ServiceManager.Messages.ShowCustomMessage(this,
                string.Format(CultureInfo.CurrentCulture, ProviderSR.HierarchyAsyncError, e.Exception.Message),
                ServiceManager.Messages.DefaultCaption,
                new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton, GlossaryRes.IgnoreAllErrors },
                0, 1, MessageBoxIcon.Exclamation);
            switch (result)
            {
                case 0:
                    e.ErrorAction = HierarchyErrorAction.Continue;
                    break;
                case 2:
                    e.ErrorAction = HierarchyErrorAction.IgnoreAll;
                    break;
                default:
                    e.ErrorAction = HierarchyErrorAction.Cancel;
                    break;
            }
        }

        #endregion
    }
}
