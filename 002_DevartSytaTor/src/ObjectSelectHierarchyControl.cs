/*
 * Shows a database object hierarchy as a tri-state checkable tree and keeps the user's selection
 * as a map from group type (a collection's ItemType) to selected object names. An empty name list
 * means the whole group is chosen, while a non-empty list names individual objects. Check changes
 * from the tree arrive in hcObjects_NodeStateChanged, which updates the map through
 * UpdateNodeInDictionary, DeleteNodeInGroup and AdjustGroups and then raises
 * SelectedObjectsChanged. Going the other way, CheckNodes loads a saved selection: whole groups
 * are checked at once, and named objects are checked later when their group is expanded. Lock and
 * Unlock bracket batches of check changes, and BeginUpdate/EndUpdate calls may be nested.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using Devart.SytaTor.DbObjects;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using Node=Crownwood.DotNetMagic.Controls.Node;
using TreeControl=Crownwood.DotNetMagic.Controls.TreeControl;
using NodeEventArgs=Crownwood.DotNetMagic.Controls.NodeEventArgs;
using HierarchyControl=Devart.SytaTor.UI.Tree.HierarchyControl;
using CheckState=System.Windows.Forms.CheckState;

namespace Devart.SytaTor
{
    public class ObjectSelectHierarchyControl : ScalableControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolTip toolTip;
        private Panel paneSelect;
        private HierarchyControl hcObjects;

        /// <summary>
        /// Keyed by group ItemType; an empty list stands for a fully checked group, as CheckNodes,
        /// AdjustGroups and DeleteNodeInGroup all treat it.
        /// </summary>
        private readonly Dictionary<string, System.Collections.Generic.List<string>> objects = new Dictionary<string, List<string>>();

        private IHierarchy hierarchy;

        /// <summary>
        /// Occurs after SelectObjects changed .
        /// </summary>
        public event EventHandler SelectedObjectsChanged;
        /// <summary>
        /// Raised at the start of a batch of check changes, and Unlock at its end; this class
        /// raises them in pairs.
        /// </summary>
        public event EventHandler Lock;
        public event EventHandler Unlock;
        /// <summary>
        /// Nesting depth of BeginUpdate; only the outermost Begin/End pair starts and stops the
        /// wait indicator and the tree update.
        /// </summary>
        private int beginUpdateCount;

        /// <summary>
        /// Used by GetName when GetObjectNameFunc is unset, so stored names are schema-qualified
        /// with quoting.
        /// </summary>
        private readonly GenericOptions nameOptions = new GenericOptions(
            new KeyValuePair<string, object>("QuoteObjectNames", true));

        /// <summary>
        /// ObjectSelectHierarchyControl constructor.
        /// </summary>
        public ObjectSelectHierarchyControl()
        {
            InitializeComponent();
            // Adding the tooltip to the container lets Dispose release it together with the other
            // components.
            components.Add(toolTip);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Properties

        /// <summary>
        /// Returns true if the tree has nodes.
        /// </summary>
        public bool HasNodes
        {
            get { return (hcObjects.Nodes.Count > 0); }
        }
        
        /// <summary>
        /// Selected objects grouped by type, with sorted names.
        /// </summary>
        public IDictionary<string, System.Collections.Generic.List<string>> SelectedObjects
        {
            get
            {
                // Sorts the stored lists in place on every read and returns the live dictionary
                // rather than a copy, so a caller that edits it edits the control's selection.
                foreach (string item in objects.Keys)
                    objects[item].Sort();
                return objects;
            }
        }

        /// <summary>Returns true if any objects are selected.</summary>
        public bool HasSelectedObjects
        {
            // True as soon as any group key exists, including a whole-group entry whose list is
            // empty.
            get { return objects.Count > 0; }
        }

        /// <summary>
        /// Returns true if all root groups are checked.
        /// </summary>
        public bool AllObjectsSelected
        {
            get
            {
                bool result = true;
                // Starts at the first node and follows NextNode, looking only at root nodes (no
                // Parent) that hold a collection; an empty tree, or one with no such roots, yields
                // true.
                Node curNode = hcObjects.GetFirstNode();
                if (curNode != null)
                {
                    do
                    {
                        INode node = (INode)curNode.Tag;
                        if (node != null && curNode.Parent == null && node.NodeObject is IDbObjectCollection)
                        {
                            if (curNode.CheckState != Crownwood.DotNetMagic.Controls.CheckState.Checked)
                            {
                                result = false;
                                break;
                            }
                        }
                        curNode = curNode.NextNode;
                    }
                    while (curNode != null);
                }
                return result;
            }
        }

        /// <summary>
        /// When set, supplies the names for DbObjects in place of GetNameWithSchema; GetName uses
        /// it both for storing names and for removing them.
        /// </summary>
        public Func<IDbObject, string> GetObjectNameFunc { get; set; }

        #endregion

        #region Methods

        public void CheckAllNodes()
        {
            OnLock();
            try
            {
                // Only the tree is changed here; unlike UncheckAllNodes, this method does not
                // touch the dictionary itself.
                hcObjects.SetNodeChecked(null, CheckState.Checked);
            }
            finally
            {
                OnUnlock();
            }
        }

        /// <summary>
        /// Unchecks all nodes and deletes all objects in dictionary.
        /// </summary>
        public void UncheckAllNodes()
        {
            // After unchecking, clears the dictionary explicitly and raises the change event; the
            // wait indicator stops even if a step throws.
            ServiceManager.Wait.Start();
            try
            {
                hcObjects.SetTreeNodesChecked(null, CheckState.Unchecked);
                objects.Clear();
                OnSelectedObjectsChanged(EventArgs.Empty);
            }
            finally
            {
                ServiceManager.Wait.Stop();
            }
        }

        public void BeginUpdate()
        {
            // Example: Begin, Begin, End, End starts the wait and the tree update on the first
            // Begin (count 0 to 1) and stops them only on the last End (count 1 to 0).
            if (beginUpdateCount == 0)
            {
                ServiceManager.Wait.Start();
                hcObjects.BeginUpdate();
            }
            beginUpdateCount++;
        }

        public void EndUpdate()
        {
            if (beginUpdateCount == 1)
            {
                hcObjects.EndUpdate();
                ServiceManager.Wait.Stop();
            }
            beginUpdateCount--;
        }

        /// <summary>
        /// Clears nodes and objects.
        /// </summary>
        public virtual void Clear()
        {
            // Removes the hierarchies from the tree, then clears the selection, which raises
            // SelectedObjectsChanged.
            hcObjects.ClearHierarchies();
            ClearObjects();
        }

        /// <summary>
        /// Clears objects.
        /// </summary>
        public void ClearObjects()
        {
            objects.Clear();
            OnSelectedObjectsChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Initializes tree.
        /// </summary>
        public virtual void InitializeTree(IHierarchy hierarchy)
        {
            // A null hierarchy skips Clear, so the current nodes and selection stay, yet it is
            // still stored and passed to AddHierarchy.
            if (hierarchy != null)
                Clear();
            this.hierarchy = hierarchy;
            hcObjects.AddHierarchy(hierarchy);
        }

        public void CheckNodes(IDictionary<string, System.Collections.Generic.IList<string>> selectedItems)
        {
            // The incoming map replaces the selection: non-null lists are copied into the
            // dictionary before any node is checked, and null lists are skipped for both the
            // dictionary and the tree.
            ClearObjects();
            foreach (string type in selectedItems.Keys)
                if (!objects.ContainsKey(type) && selectedItems[type] != null)
                    objects.Add(type, new List<string>(selectedItems[type]));

            ServiceManager.Wait.Start();
            OnLock();
            try
            {
                foreach (string typeName in selectedItems.Keys)
                {
                    Node n = FindTreeNodeByTypeName(typeName);
                    // An empty list checks the whole root group; a non-empty one marks it
                    // Indeterminate, and its children are checked by name later, in
                    // hcObjects_NodeExpand, when the group is expanded.
                    if (n != null && selectedItems[typeName] != null)
                        hcObjects.SetNodeChecked((Shell.INode)n.Tag, selectedItems[typeName].Count == 0 ? CheckState.Checked : CheckState.Indeterminate);
                }
            }
            finally
            {
                OnUnlock();
                ServiceManager.Wait.Stop();
            }
        }

        public void StopRefresh(bool wait)
        {
            if (hierarchy == null)
                return;

            Cursor = Cursors.WaitCursor;
            try
            {
                // With wait true, the loop pumps the message queue until the hierarchy reports it
                // is no longer refreshing; otherwise it asks a running refresh to stop and
                // returns.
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

        /// <summary>
        /// Selects first node.
        /// </summary>
        public void SelectFirstNode()
        {
            Node curNode = hcObjects.GetFirstNode();
            if (curNode != null)
            {
                // Selects the first node and scrolls it to the top; an empty tree is left alone.
                hcObjects.SelectNode(curNode, true, false);
                hcObjects.SetTopNode(curNode, false, false);
            }
        }

        #endregion

        protected override void SetBoundsCore(int x, int y, int width, int height,
           System.Windows.Forms.BoundsSpecified specified)
        {
            // If the base rejects the bounds with NotSupportedException, AdjustControls runs
            // before the same exception is rethrown to the caller.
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

        /// <summary>
        /// Updates or adds node to SelectObjects dictionary.
        /// </summary>
        protected void UpdateNodeInDictionary(Shell.INode node, bool check)
        {
            // A child node is stored under its parent collection's ItemType, and a parent that is
            // not a collection throws NotSupportedException; a root node is handled as a whole
            // group in the else branch.
            if (node.ParentNode != null)
            {
                IDbObjectCollection dbCollection = node.ParentNode.NodeObject as IDbObjectCollection;
                string groupName = null;
                if (dbCollection != null)
                    groupName = dbCollection.ItemType;
                else
                    throw new NotSupportedException();

                DbObjectExtendedCollection tableCollection = dbCollection as DbObjectExtendedCollection;
                string objectName = GetName(node.NodeObject);

                // If the parent is an extended collection with a sub-collection whose ItemType
                // equals this object's name, the object stands for that sub-group, which is set or
                // removed as a whole instead of the name being listed.
                bool hasChild = false;
                if (tableCollection != null && tableCollection.SubCollections != null)
                {
                    foreach (IDbObjectCollection subCollection in tableCollection.SubCollections)
                    {
                        if (subCollection.ItemType == objectName)
                        {
                            hasChild = true;
                            UpdateGroupInDictionary(subCollection, check);
                            break;
                        }
                    }
                }

                // On check, the group key is always ensured, but the name is added only when no
                // sub-group matched, and never twice. Unchecking a child removes nothing here; the
                // state-change handler sends child unchecks to DeleteNodeInGroup.
                if (check)
                {
                    if (!objects.ContainsKey(groupName))
                        objects.Add(groupName, new List<string>());

                    if (!hasChild)
                    {
                        List<string> dbObjects = objects[groupName];
                        if (dbObjects.IndexOf(objectName) == -1)
                            dbObjects.Add(objectName);
                    }
                }
            }
            else
            {
                // A root node is a whole collection, so its group and all of its sub-groups are
                // updated together.
                IDbObjectCollection dbCollection = node.NodeObject as IDbObjectCollection;
                UpdateGroupInDictionary(dbCollection, check);
            }
        }

        /// <summary>
        /// Checking sets the group's list to empty (whole group) and unchecking removes the key;
        /// both then recurse into sub-collections so nested groups follow their parent.
        /// </summary>
        private void UpdateGroupInDictionary(IDbObjectCollection dbCollection, bool check)
        {
            string groupName = dbCollection.ItemType;

            if (!check)
            {
                if (objects.ContainsKey(groupName))
                {
                    if (objects[groupName].Count >= 0)
                        objects.Remove(groupName);
                }
            }
            else
            {
                if (!objects.ContainsKey(groupName))
                    objects.Add(groupName, new System.Collections.Generic.List<string>());
                else
                    objects[groupName].Clear();
            }

            DbObjectExtendedCollection tableCollection = dbCollection as DbObjectExtendedCollection;
            if (tableCollection != null && tableCollection.SubCollections != null)
            {
                foreach (IDbObjectCollection subCollection in tableCollection.SubCollections)
                {
                    UpdateGroupInDictionary(subCollection, check);
                }
            }
        }

        private void AdjustGroups()
        {
            // Runs after a child is checked: the first root group that the tree reports as fully
            // checked and that has a key gets its list emptied, switching it to the whole-group
            // form. Example: group "Table" holding [a, b] whose root is now Checked becomes [].
            Node curNode = hcObjects.GetFirstNode();
            if (curNode == null)
                return;

            do
            {
                INode node = (INode)curNode.Tag;
                if (node != null && curNode.Parent == null && node.NodeObject is IDbObjectCollection)
                {
                    string typeName = ((IDbObjectCollection) node.NodeObject).ItemType;
                    if (curNode.CheckState == Crownwood.DotNetMagic.Controls.CheckState.Checked && objects.ContainsKey(typeName))
                    {
                        objects[typeName].Clear();
                        break;
                    }
                }
                curNode = curNode.NextNode;
            }
            while (curNode != null);
        }

        /// <summary>
        /// Deletes node from Dictionary (objects).
        /// </summary>
        /// <param name="changedNode">node to delete</param>
        private void DeleteNodeInGroup(System.Collections.Generic.IList<Shell.INode> allCheckedNodes, Shell.INode changedNode)
        {
            // Requires a parent node; the handler calls this only for child nodes. A parent that
            // is not a collection throws NotSupportedException.
            IDbObjectCollection dbCollection = changedNode.ParentNode.NodeObject as IDbObjectCollection;
            string groupName = null;
            if (dbCollection != null)
                groupName = dbCollection.ItemType;
            else
                throw new NotSupportedException();

            DbObjectExtendedCollection tableCollection = dbCollection as DbObjectExtendedCollection;
            string objectName = GetName(changedNode.NodeObject);

            bool hasChild = false;
            if (tableCollection != null && tableCollection.SubCollections != null)
            {
                foreach (IDbObjectCollection subCollection in tableCollection.SubCollections)
                {
                    if (subCollection.ItemType == objectName)
                    {
                        hasChild = true;
                        UpdateGroupInDictionary(subCollection, false);
                        break;
                    }
                }
            }

            // When no sub-group matched, the name is removed and every node still checked in the
            // same group is added back. Example: "Table" [a, b] with a unchecked becomes [b], and
            // b is not duplicated when re-added.
            if (!hasChild)
            {
                if (objects.ContainsKey(groupName))
                    objects[groupName].Remove(objectName);

                foreach (Shell.INode node in allCheckedNodes)
                {
                    if (node.ParentNode != null)
                    {
                        IDbObjectCollection checkedDbCollection = node.ParentNode.NodeObject as IDbObjectCollection;
                        string checkedGroupName = null;
                        if (checkedDbCollection != null)
                            checkedGroupName = checkedDbCollection.ItemType;
                        else
                            throw new NotSupportedException();

                        if (checkedGroupName == groupName)
                            UpdateNodeInDictionary(node, true);
                    }
                }
            }

            // An emptied list is dropped, because a remaining empty list would mean the whole
            // group is selected; unchecking b after a therefore removes "Table" entirely.
            if (objects.ContainsKey(groupName) && objects[groupName].Count == 0)
                objects.Remove(groupName);
        }

        /// <summary>
        /// Gets name with schema from nodeObject.
        /// </summary>
        /// <param name="nodeObject">node</param>
        /// <returns>Returns name with schema.</returns>
        private string GetName(object nodeObject)
        {
            // A collection yields its ItemType, which is what UpdateNodeInDictionary compares
            // against sub-collection types; any other object is treated as a DbObject and named
            // through GetObjectNameFunc or GetNameWithSchema.
            DbObjectCollection gr1 = nodeObject as DbObjectCollection;
            if (gr1 != null)
                return gr1.ItemType;
            
            DbObject obj = nodeObject as DbObject;
            if (GetObjectNameFunc == null)
                return obj.GetNameWithSchema(nameOptions);
            else
                return GetObjectNameFunc(obj);
        }

        protected void OnSelectedObjectsChanged(EventArgs e)
        {
            if (SelectedObjectsChanged != null)
                SelectedObjectsChanged(this, e);
        }

        private void OnLock()
        {
            if (Lock != null)
                Lock(this, EventArgs.Empty);
        }

        private void OnUnlock()
        {
            if (Unlock != null)
                Unlock(this, EventArgs.Empty);
        }

        /// <summary>
        /// Finds node for group (root).
        /// </summary>
        /// <param name="typeName">node name</param>
        /// <returns>Returns node.</returns>
        private Node FindTreeNodeByTypeName(string typeName)
        {
            Node curNode = hcObjects.GetFirstNode();
            if (curNode == null)
                return null;

            do
            {
                INode node = (INode)curNode.Tag;
                if (node != null && curNode.Parent == null && node.NodeObject is IDbObjectCollection)
                {
                    if (((IDbObjectCollection) node.NodeObject).ItemType == typeName)
                        return curNode;
                }
                curNode = curNode.NextNode;
            }
            while (curNode != null);
            return null;
        }

        /// <summary>
        /// Finds node.
        /// </summary>
        /// <param name="node">node to find</param>
        /// <param name="expand">Expand node or not</param>
        /// <returns>Returns node.</returns>
        private INode FindNode(INode node, bool expand)
        {
            // DbObjects get their path from FindPath; any other node gets a path built from its
            // text and its ancestors' texts.
            string path = string.Empty;

            if (node.NodeObject is DbObject)
            {
                path = FindPath((DbObject)node.NodeObject);
            }
            else
            {
                path = node.Text;
                for (INode parent = node.ParentNode; parent != null; parent = parent.ParentNode)
                {
                    path = !String.IsNullOrEmpty(path)
                         ? string.Format(CultureInfo.CurrentCulture, "{0}{1}{2}", parent.Text, '\u0001', path)
                         : parent.Text;
                }
            }

            return FindNode(path, expand);
        }

        /// <summary>
        /// Finds node.
        /// </summary>
        /// <param name="dbObject">node to find</param>
        /// <param name="expand">expand this node or not</param>
        /// <returns>Returns node.</returns>
        private INode FindNode(DbObject dbObject, bool expand)
        {
            return FindNode(FindPath(dbObject), expand);
        }

        /// <summary>
        /// Finds node by path.
        /// </summary>
        /// <param name="path">path</param>
        /// <param name="expand">expand node, if founded</param>
        /// <returns>Return node</returns>
        private INode FindNode(string path, bool expand)
        {
            // Pumps pending messages before expanding. A hierarchy that is not a HierarchyBase
            // yields null, and any exception is passed to ServiceManager.HandleException, after
            // which null is returned.
            Application.DoEvents();

            try
            { 
                return hierarchy is HierarchyBase 
                    ? ((HierarchyBase)hierarchy).ExpandPath(path, expand, true, true) 
                    : null; 
            }
            catch (Exception e)
            {
                ServiceManager.HandleException(this, e);
                return null;
            }
        }

        /// <summary>
        /// Creates path for node.
        /// </summary>
        /// <param name="dbObject">node</param>
        /// <returns>Returns path.</returns>
        private string FindPath(DbObject dbObject)
        {
            // A dependency is replaced by the object it references before the path is built;
            // triggers use GetAlternativePath. Without a data-connection hierarchy, the path is
            // empty.
            DbObjects.DbDependency dependency = dbObject as DbObjects.DbDependency;
            if (dependency != null)
                dbObject = dependency.ReferencedObject;
            IDataConnectionHierarchy dataConnectionHierarchy = hierarchy as IDataConnectionHierarchy;
            if (dataConnectionHierarchy != null)
            {
                SchemaType dataConnectionSchemaType = dataConnectionHierarchy.SchemaType;
                if (dbObject is DbTrigger)
                    return ((DbTrigger) dbObject).GetAlternativePath(dataConnectionSchemaType);
                else
                    return dbObject.GetPath(dataConnectionSchemaType);
            }
            return String.Empty;
        }

        /// <summary>
        /// Builds the panel and the read-only tri-state tree and subscribes the tree events that
        /// keep the selection in step.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            toolTip = new System.Windows.Forms.ToolTip();
            this.hcObjects = new Devart.SytaTor.UI.Tree.HierarchyControl();
            this.paneSelect = new System.Windows.Forms.Panel();
            this.paneSelect.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnSelect
            // 
            this.paneSelect.Controls.Add(this.hcObjects);
            this.paneSelect.Dock = System.Windows.Forms.DockStyle.Fill;
            this.paneSelect.Location = new System.Drawing.Point(0, 32);
            this.paneSelect.Name = "pnSelect";
            this.paneSelect.Size = new System.Drawing.Size(488, 344);
            // 
            // hcObjects
            //
            this.hcObjects.AllowPopupMenu = false;
            this.hcObjects.NodeCheckMode = Shell.NodeCheckMode.TriState;
            this.hcObjects.Dock = System.Windows.Forms.DockStyle.Fill;
            this.hcObjects.LabelEdit = false;
            this.hcObjects.Location = new System.Drawing.Point(0, 0);
            this.hcObjects.Name = "hcObjects";
            this.hcObjects.ReadOnly = true;
            this.hcObjects.MultipleSelect = false;
            this.hcObjects.Size = new System.Drawing.Size(222, 251);
            this.hcObjects.TabIndex = 0;
            this.hcObjects.NodeStateChanged += new EventHandler<Shell.NodeStateChangeEventArgs>(hcObjects_NodeStateChanged);
            hcObjects.AfterExpand += new NodeEventHandler(hcObjects_NodeExpand);
            this.hcObjects.Lock += new EventHandler(hcObjects_Lock);
            this.hcObjects.Unlock += new EventHandler<UnlockEventArgs>(hcObjects_Unlock);
            this.hcObjects.HierarchyError += new EventHandler<HierarchyAsyncErrorEventArgs>(hcObjects_HierarchyError);
            // 
            // ObjectSelectHierarchyControl
            // 
            this.Controls.Add(this.paneSelect);
            this.Name = "ObjectSelectHierarchyControl";
            this.Size = new System.Drawing.Size(488, 344);
            this.paneSelect.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Routes a tree check change into the dictionary: child unchecks go to DeleteNodeInGroup,
        /// a single changed node goes to UpdateNodeInDictionary, and a change with no node applies
        /// to every node in CheckedNode.
        /// </summary>
        private void hcObjects_NodeStateChanged(object sender, Shell.NodeStateChangeEventArgs e)
        {
            OnLock();
            if (e.CheckState != CheckState.Checked && e.Node != null && e.Node.ParentNode != null)  //if node unchecked
                DeleteNodeInGroup(e.CheckedNode, e.Node);
            else
                if (e.Node != null) //Only one was changed
                {
                    // An Indeterminate root is skipped because passing it with check false would
                    // remove its group and the names it still holds.
                    if (e.Node.ParentNode != null || e.CheckState != CheckState.Indeterminate)
                        UpdateNodeInDictionary(e.Node, e.CheckState == CheckState.Checked);
                }
                else
                {
                    foreach (Shell.INode n in e.CheckedNode)
                        UpdateNodeInDictionary(n, true);
                }

            // Checking a child can complete its group, so AdjustGroups may collapse the group's
            // list to the whole-group form.
            if (e.CheckState == CheckState.Checked && e.Node != null && e.Node.ParentNode != null)
                AdjustGroups();

            OnSelectedObjectsChanged(EventArgs.Empty);
            OnUnlock();
        }

        private void hcObjects_NodeExpand(TreeControl tc, NodeEventArgs e)
        {
            Shell.INode node = e.Node.Tag as Shell.INode;
            if (node == null || !(node.NodeObject is IDbObjectCollection))
                return;

            // Only a collection's children are restored, and only for groups present in the
            // selection.
            string typeName = ((IDbObjectCollection)node.NodeObject).ItemType;
            if (!objects.ContainsKey(typeName))
                return;

            // On a data-connection hierarchy, the provider's name converter is fetched so names
            // can also be matched without regard to case.
            IDataConnectionHierarchy connHierarchy = hierarchy as IDataConnectionHierarchy;
            ISchemaObjectNameConverter schemaObjectNameConverter = null;
            if (connHierarchy != null)
                schemaObjectNameConverter = ServiceManager.GetContainer(connHierarchy.ConnectionSupport.Provider).Resolve<ISchemaObjectNameConverter>();

            // Iterates over a copy, so changes made to objects[typeName] while children are being
            // checked cannot break the enumeration.
            List<string> selectedObjectList = new List<string>(objects[typeName]);
            foreach (string selectedObjectName in selectedObjectList)
            {
                foreach (Node n in e.Node.Nodes)
                {
                    // A child matches by exact text or, on a data-connection hierarchy, by
                    // case-insensitive comparison through the converter; only the first matching
                    // child for each name is checked.
                    if (n.Text == selectedObjectName ||
                        (connHierarchy != null && schemaObjectNameConverter.Compare(n.Text, selectedObjectName, ValidateOptions.IgnoreCase) == 0))
                    {
                        n.CheckState = Crownwood.DotNetMagic.Controls.CheckState.Checked;
                        break;
                    }
                }
            }
        }

        private void hcObjects_Lock(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
        }

        private void hcObjects_Unlock(object sender, UnlockEventArgs e)
        {
            // When a locked operation ends with nothing selected and the tree has nodes, the first
            // node is selected; the cursor is restored either way.
            if (hcObjects.SelectedNodes.Count == 0 && hcObjects.GetFirstNode() != null)
            {
                hcObjects.SelectNode((Shell.INode)hcObjects.GetFirstNode().Tag, true);
            }
            Cursor = Cursors.Arrow;
        }

        private void hcObjects_HierarchyError(object sender, HierarchyAsyncErrorEventArgs e)
        {
            int dr = ServiceManager.Messages.ShowCustomMessage(this,
                string.Format(CultureInfo.CurrentCulture, ProviderSR.HierarchyAsyncError, e.Exception.Message),
                    ServiceManager.Messages.DefaultCaption,
                new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton, GlossaryRes.IgnoreAllErrors },
                0, 1, MessageBoxIcon.Exclamation);
            // Result 0 (Yes) stops loading and 2 (ignore all errors) ignores further errors; No or
            // any other result continues.
            switch (dr)
            {
                case 0:
                    e.ErrorAction = HierarchyErrorAction.Stop;
                    break;
                case 2:
                    e.ErrorAction = HierarchyErrorAction.Ignore;
                    break;
                default:
                    e.ErrorAction = HierarchyErrorAction.Continue;
                    break;
            }
        }
    }
}
