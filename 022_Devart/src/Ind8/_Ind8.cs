/*
 * Keeps the flat, ordered row list behind a completion tree table, built from completion items and
 * the child declarations a provider loads for them. Set turns proposals into root nodes and
 * BuildNodes walks them: each node's children are filtered first and added to the output, then the
 * node's own filter action decides whether it is inserted in front of them or dropped. Update
 * filters again, either the current rows or the source nodes, and reports through FilterApplied.
 * ExpandNode, CollapseNode and ReloadNode splice rows in place and raise CountChanged. Nodes
 * holding incomplete (CnIA) items are registered with a load-up manager, whose callback either
 * raises NodesLoadedUp or rebuilds that node's rows. Set must run before Update, which does
 * nothing while no declaration provider is held.
 */
using TreePath = Devart.SytaTor.ZalbeLia.TreePath;
namespace Ind8
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia;
    using Devart.SytaTor.ZalbeLia.Controls.TreeTableControl;
    using Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces;
    using ICompletionItem = Devart.SytaTor.ICompletionItem;

    internal class CompletionTreeNodesSource
    {
        /// <summary>
        /// Remembers the last applied text, which Update compares against and uses to decide
        /// whether narrowing the current rows is enough.
        /// </summary>
        private readonly TreeTableFilter filter = new TreeTableFilter();
        /// <summary>
        /// Root nodes from the last Set; filtering starts over from these when the new text cannot
        /// continue from the old one.
        /// </summary>
        private List<On3d> _sourceNodes = new List<On3d>();
        /// <summary>
        /// The visible rows in display order; every position argument and returned index in this
        /// class is an index into this list.
        /// </summary>
        private List<On3d> _treeNodes = new List<On3d>();
        private Tns2 _declarationProvider;
        private Mnl7 _loadUpManager;

        private CodeContexts currentCodeContext;

        /// <summary>
        /// Counts parent rows kept only because a child matched while the parent itself did not;
        /// AddFilteredNode increments it and ApplyFilter resets it.
        /// </summary>
        private int _rootPosition;

        public event EventHandler<OnlS> CountChanged;

        public event EventHandler<mn9f> FilterApplied;

        public event EventHandler<pnle> NodesLoadedUp;

        /// <summary>
        /// Rows minus the context-only parents counted in _rootPosition.
        /// </summary>
        public int TreeNodesCount => this._treeNodes.Count - this._rootPosition;

        public int TreeTableNodesCount => this._treeNodes.Count;

        /// <summary>
        /// True for any code context other than the default value; passed to the filter for every
        /// node.
        /// </summary>
        public bool IsExportPackage => this.currentCodeContext != default(CodeContexts);

        public void Clear()
        {
            // With the provider gone, Update returns early until the next Set.
            this._declarationProvider = null;
            this.DetachLoadUpManager();
            this._sourceNodes.Clear();
            this._treeNodes.Clear();
        }

        public void CollapseNode(On3d node, int position)
        {
            // Removes every row after the node that lies deeper than the node, nested rows under
            // expanded children included.
            int level = this.GetLevel(node);
            int count = 0;
            // Example: node at position 3 on level 0, rows 4 and 5 on levels 1 and 2, row 6 on
            // level 0: count stops at 2 and rows 4..5 are removed.
            while (position + 1 + count < this._treeNodes.Count && this.GetLevel(this._treeNodes[position + 1 + count]) > level)
            {
                count++;
            }

            this._treeNodes.RemoveRange(position + 1, count);
        }

        public bool ExpandNode(On3d node, int position)
        {
            IEnumerable<On3d> children = node.Un3l();
            // Rows are inserted only when Jn3e() is false; otherwise only the completeness check
            // below runs.
            if (!node.Jn3e())
            {
                node.nn3Y(true);
                // With no inserted children yet, the node is built as a lone root and Skip(1)
                // drops the first row BuildNodes returned.
                if (children == null)
                {
                    List<On3d> nodes = this.BuildNodes(new List<On3d> { node }, out _);
                    children = nodes?.Skip(1);
                }

                // Children go directly after the node; CountChanged carries the number added and
                // the first inserted position.
                position++;
                int addedCount = this.InsertNodes(children, position);
                OnlS eventArgs = new OnlS();
                eventArgs.jnlR(addedCount);
                eventArgs.Knln(position);
                this.CountChanged?.Invoke(this, eventArgs);
            }

            // ToCompletionItems yields the CnIA marker before any real item, so checking only the
            // first child is enough to tell an incomplete list.
            bool isComplete = !(children?.FirstOrDefault()?.Cn3X() is CnIA);
            node.Wn31(isComplete);
            return isComplete;
        }

        public void Set(IEnumerable<ICompletionItem> proposals, Tns2 declarationProvider, string filterText, CodeContexts codeContext)
        {
            // The provider must be stored before nodes are created, because CreateNode queries it
            // for every item.
            this._declarationProvider = declarationProvider;
            // A fresh manager must exist before CreateNode runs, since root CnIA nodes are added
            // to it.
            this.ResetLoadUpManager();
            this._sourceNodes = proposals.Select((item, index) => this.CreateNode(null, item, index)).ToList();
            this.currentCodeContext = codeContext;
            // With no proposals, the method returns before filtering: the filter text and the
            // existing rows are left as they were, and no event is raised.
            if (this._sourceNodes.Count == 0)
            {
                return;
            }

            this.filter.Text = filterText;
            int firstItemIndex = this.ApplyFilter(this._sourceNodes);
            this.NotifyCountChanged(filterText, firstItemIndex);
        }

        public void Update(string filterText)
        {
            // Returns early for identical text and before any Set has supplied a provider.
            if (this._declarationProvider == null || filterText == this.filter.Text)
            {
                return;
            }

            // When the filter can continue from its previous text, only the current rows are
            // narrowed; otherwise filtering restarts from the source nodes.
            var nodesForFiltering = this.filter.CanContinueFiltering(filterText)
                ? this._treeNodes
                : this._sourceNodes;

            this.filter.Text = filterText;
            // The new text is stored even when nothing is left to filter, but then no
            // FilterApplied is raised.
            if (nodesForFiltering.Count > 0)
            {
                this.NotifyCountChanged(filterText, this.ApplyFilter(nodesForFiltering));
            }
        }

        public On3d GetTableNodeFromSourceNodes(int index)
        {
            // The index is into the visible rows; anything outside them yields null rather than an
            // exception.
            if (index < 0 || index >= this._treeNodes.Count)
            {
                return null;
            }

            return this._treeNodes[index];
        }

        /// <summary>
        /// Matches the path items one by one in a single forward pass: item k must sit on level k
        /// and be the same object as the row's Cn3X(). Example: path [A, B] with A at row 2 (level
        /// 0) and B at row 5 (level 1) returns 5. Returns -1 for a null or empty path, when an item
        /// is not found, or when a matched intermediate row has Jn3e() false.
        /// </summary>
        public int FindParent(TreePath path)
        {
            const int result = -1;

            if (path == null || path.IsEmpty)
            {
                return -1;
            }

            int itemIndex = 0;
            object item = path.Items[itemIndex];

            for (int i = 0; i < this._treeNodes.Count; i++)
            {
                var node = this._treeNodes[i];

                if (this.GetLevel(node) != itemIndex ||
                    !ReferenceEquals(node.Cn3X(), item))
                {
                    continue;
                }

                if (++itemIndex >= path.Items.Length)
                {
                    return i;
                }

                if (!node.Jn3e())
                {
                    break;
                }

                item = path.Items[itemIndex];
            }

            return result;
        }

        /// <summary>
        /// Called on every Set through ResetLoadUpManager; a subclass can return a different
        /// manager.
        /// </summary>
        protected virtual Mnl7 CreateLoadUpManager()
        {
            return new in9F();
        }

        #region Private methods

        private NodeAddResult AddNode(List<On3d> nodesToAdd, On3d node, bool addChildren)
        {
            // Children count as visible only when the caller adds children and the node's Jn3e()
            // is true.
            bool isBlockNode = addChildren && node.Jn3e();

            (int firstLevelIndex, int firstUsefulChild, FilterAction action) result = node.rn3I() != null
                ? this.FilterLoadedChildren(nodesToAdd, node, isBlockNode)
                : this.LoadAndFilterChildren(nodesToAdd, node, isBlockNode);

            // Stays -1 unless AddFilteredNode finds a row to report.
            int firstItemIndex = -1;
            FilterAction actionToPerform = result.action;

            int addedCount = this.AddFilteredNode(
                nodesToAdd,
                node,
                result.firstLevelIndex,
                result.firstUsefulChild,
                addChildren,
                isBlockNode,
                ref firstItemIndex,
                ref actionToPerform);

            return new NodeAddResult
            {
                Action = actionToPerform,
                FirstItemIndex = firstItemIndex,
                AddedCount = addedCount,
                FirstLevelIndex = result.firstLevelIndex
            };
        }

        /// <summary>
        /// Works out where the node goes and whether it stays. Its children have already been
        /// appended to nodesToAdd, and firstLevelIndex counts those rows. The node is inserted at
        /// currentCount, which puts it in front of that block. Example: 4 earlier rows plus 3 child
        /// rows give count 7 and currentCount 4.
        /// </summary>
        private int AddFilteredNode(List<On3d> nodesToAdd, On3d node, int firstLevelIndex, int firstUsefulChild, bool addChildren, bool isBlockNode, ref int firstItemIndex, ref FilterAction actionToPerform)
        {
            var filterAction = this.filter.GetFilterAction(node.Cn3X(), this.IsExportPackage, out bool filterRestricted);
            int currentCount = nodesToAdd.Count - firstLevelIndex;
            if (filterAction == FilterAction.AddItem)
            {
                // A direct match upgrades SkipItem to AddItem but does not override a ClearAndAdd
                // reported by the children.
                if (actionToPerform == FilterAction.SkipItem)
                {
                    actionToPerform = filterAction;
                }
            }
            else if (filterAction == FilterAction.ClearAndAdd)
            {
                // ClearAndAdd discards every row collected so far, including this node's own
                // children, so the node is placed at index 0.
                currentCount = firstLevelIndex = 0;
                actionToPerform = filterAction;
                nodesToAdd.Clear();
                if (node.bn3F())
                {
                    node.Un3l()?.Clear();
                }
            }
            else if (actionToPerform != FilterAction.SkipItem)
            {
                // The node did not match but a child did: it is kept as a context row and counted
                // in _rootPosition.
                if (addChildren)
                {
                    this._rootPosition++;
                }
            }
            else
            {
                // Neither the node nor any child matched, so the node adds nothing.
                return 0;
            }

            // Rows from InsertNode (the node plus any unfiltered expanded children) plus the
            // filtered child rows already present; zero when addChildren is false, in which case
            // the node is not inserted.
            int sumChildCount = addChildren ? this.InsertNode(nodesToAdd, node, currentCount) + firstLevelIndex : 0;

            if (filterRestricted)
            {
                // A restricted match points at the node's own row, ahead of any child match.
                firstItemIndex = currentCount;
                return sumChildCount;
            }

            if (firstUsefulChild != -1)
            {
                // Inserting the node in front of its children shifts the reported child row down
                // by one, hence +1; without visible children the node's own row is used.
                firstItemIndex = isBlockNode ? firstUsefulChild + 1 : currentCount;
            }

            return sumChildCount;
        }

        private void ResetLoadUpManager()
        {
            // Detaches any previous manager before creating a new one and hooking OnLoadedUp to it
            // through qox2.
            this.DetachLoadUpManager();
            this._loadUpManager = this.CreateLoadUpManager();
            this._loadUpManager.qox2(new EventHandler<onlA>(this.OnLoadedUp));
        }

        private (OnEj table, IEnumerable<ICompletionItem> items) AttachTable(On3d node, IEnumerable<ICompletionItem> items)
        {
            // With no table, the node is left untouched and callers treat it as having no
            // children.
            OnEj table = this._declarationProvider.GetTableForItem(node.Cn3X());
            if (table != null)
            {
                node.Vn3B(table);
                // The table is given a level one deeper than the node.
                table.KnEh(this.GetLevel(node) + 1);
            }

            return (table, items);
        }

        private (OnEj table, IEnumerable<ICompletionItem> items) LoadChildren(On3d node)
        {
            // ToCompletionItems is a lazy iterator: Any() only reads the first item, and each
            // later enumeration runs again from the start, creating new item objects.
            DeclarationModelListResult listResult = this._declarationProvider.GetChildren(node.Cn3X());
            IEnumerable<ICompletionItem> items = this.ToCompletionItems(listResult);
            if (items == null || items.Any())
            {
                return this.AttachTable(node, items);
            }

            // An empty, complete result is treated the same as having no table.
            return (null, null);
        }

        /// <summary>
        /// Needs both the provider and the load-up manager in place. The position is the node's
        /// index among its siblings.
        /// </summary>
        private On3d CreateNode(On3d parent, ICompletionItem completionItem, int position)
        {
            var newNode = new On3d(completionItem, parent);
            newNode.Hn3P(this._declarationProvider.NeedFilterChildren(completionItem));
            newNode.Jn3a(position);
            newNode.nn3Y(this._declarationProvider.IsExpandedByDefault(completionItem));

            // Only parentless CnIA items are registered here. For child CnIA items, the callers
            // register the parent instead.
            if (parent == null && completionItem is CnIA)
            {
                this._loadUpManager.Add(newNode);
            }

            return newNode;
        }

        private (int firstLevelIndex, int firstUsefulChild, FilterAction action) LoadAndFilterChildren(List<On3d> nodesToAdd, On3d node, bool addChildren)
        {
            (OnEj table, IEnumerable<ICompletionItem> items) children = node.bn3F()
                ? this.LoadChildren(node)
                : (null, null);
            if (children.table == null)
            {
                return (0, -1, FilterAction.SkipItem);
            }

            var childNodes = new List<On3d>();
            var insertedForPositions = new List<On3d>();

            int firstLevelIndex = 0;
            int firstUsefullChild = -1;
            FilterAction actionToPerform = FilterAction.SkipItem;
            // Each child is created and filtered in a single pass. Child rows reach nodesToAdd
            // only when addChildren is true. Even when they do not, their actions still decide
            // whether this node is kept.
            foreach (ICompletionItem item in children.items)
            {
                if (item is CnIA)
                {
                    this._loadUpManager.Add(node);
                }

                On3d childNode = this.CreateNode(node, item, childNodes.Count);
                NodeAddResult result = this.AddChildNode(nodesToAdd, childNode, addChildren, insertedForPositions, firstLevelIndex, actionToPerform);
                firstLevelIndex = result.FirstLevelIndex;
                actionToPerform = result.Action;
                int newPosition = result.FirstItemIndex;
                if (newPosition != -1)
                {
                    firstUsefullChild = newPosition;
                }

                childNodes.Add(childNode);
            }

            // Every built child is stored through Nn3Q, and only the matching ones through Pn39.
            node.Nn3Q(childNodes);
            node.Pn39(insertedForPositions);
            return (firstLevelIndex, firstUsefullChild, actionToPerform);
        }

        /// <summary>
        /// Builds children without filtering. The returned list is flattened in display order: each
        /// child is followed by the rows of its expanded descendants.
        /// </summary>
        private List<On3d> CreateChildNodes(On3d node, IEnumerable<ICompletionItem> list)
        {
            var allNodes = new List<On3d>();
            var childNodes = new List<On3d>();
            foreach (var item in list)
            {
                if (item is CnIA)
                {
                    this._loadUpManager.Add(node);
                }

                On3d childNode = this.CreateNode(node, item, childNodes.Count);
                allNodes.Add(childNode);
                childNodes.Add(childNode);
                if (childNode.Jn3e())
                {
                    List<On3d> expandedChildren = this.GetChildNodes(childNode);
                    if (expandedChildren != null)
                    {
                        allNodes.AddRange(expandedChildren);
                    }
                }
            }

            // Both calls receive the same unfiltered child list.
            node.Pn39(childNodes);
            node.Nn3Q(childNodes);
            return allNodes;
        }

        private int ApplyFilter(IList<On3d> nodesForFiltering)
        {
            // Every rebuild counts its context rows again, so the count starts from zero.
            this._rootPosition = 0;

            this._treeNodes = this.BuildNodes(nodesForFiltering, out int firstItemIndex);
            return firstItemIndex;
        }

        /// <summary>
        /// Loads and builds the children if none are loaded yet, or reuses the children already
        /// inserted; it returns null when neither applies.
        /// </summary>
        private List<On3d> GetChildNodes(On3d node)
        {
            List<On3d> nodes = null;

            if (node.rn3I() == null)
            {
                (OnEj table, IEnumerable<ICompletionItem> items) children = this.LoadChildren(node);
                nodes = children.table != null
                    ? this.CreateChildNodes(node, children.items)
                    : null;
            }
            else if (node.Un3l() != null)
            {
                nodes = this.GetInsertedChildNodes(node);
            }

            return nodes;
        }

        private IEnumerable<ICompletionItem> ToCompletionItems(DeclarationModelListResult listResult)
        {
            // The incomplete marker comes first, before any model item.
            if (listResult.IncompleteInfo.IsIncomplete)
            {
                yield return new CnIA(listResult.IncompleteInfo);
            }

            foreach (var model in listResult.Result)
            {
                yield return new Enn2(model);
            }
        }

        /// <summary>
        /// Depth-first flatten of the inserted children. An expanded child's rows follow it
        /// directly, using GetChildNodes recursively.
        /// </summary>
        private List<On3d> GetInsertedChildNodes(On3d node)
        {
            var newNodes = new List<On3d>(node.Un3l().Count);

            foreach (On3d child in node.Un3l())
            {
                newNodes.Add(child);
                if (child.Jn3e())
                {
                    List<On3d> expandedChildren = this.GetChildNodes(child);
                    if (expandedChildren != null && expandedChildren.Count > 0)
                    {
                        newNodes.AddRange(expandedChildren);
                    }
                }
            }

            return newNodes;
        }

        private List<On3d> BuildNodes(IList<On3d> nodes, out int firstItemIndex)
        {
            firstItemIndex = -1;
            var newNodes = new List<On3d>(nodes.Count);
            // The set makes the parent test below a constant-time lookup.
            var nodeSet = new HashSet<On3d>(nodes);

            foreach (var node in nodes)
            {
                // Nodes whose parent is also in the list are skipped; they are emitted through
                // their parent.
                if (node.in38() != null && nodeSet.Contains(node.in38()))
                {
                    continue;
                }

                // When several roots report a first item, the last one wins.
                NodeAddResult result = this.AddNode(newNodes, node, true);
                if (result.FirstItemIndex != -1)
                {
                    firstItemIndex = result.FirstItemIndex;
                }
            }

            // Called once all nodes of this pass have been created and registered with the
            // manager.
            this._loadUpManager.yoxy(this._declarationProvider);
            return newNodes;
        }

        private int GetLevel(On3d node)
        {
            // Parentless nodes are on level 0.
            return node.in38()?.Qn3W().AnEd() ?? 0;
        }

        private int InsertNodes(IEnumerable<On3d> nodesToAdd, int position)
        {
            int collectionInitialCount = this._treeNodes.Count;
            this._treeNodes.InsertRange(position, nodesToAdd);
            // Returns the number of rows inserted, measured as the growth of the row list.
            return this._treeNodes.Count - collectionInitialCount;
        }

        private int InsertNode(List<On3d> nodesToAdd, On3d node, int nodeIndex)
        {
            int childCount = 1;
            nodesToAdd.Insert(nodeIndex, node);
            // Unfiltered expanded children are added here only when bn3F() is false; when it is
            // true, they come from the filtering pass instead.
            if (node.Jn3e() && !node.bn3F())
            {
                List<On3d> expandedChildren = this.GetChildNodes(node);
                if (expandedChildren != null)
                {
                    nodesToAdd.InsertRange(nodeIndex + 1, expandedChildren);
                    childCount += expandedChildren.Count;
                }
            }

            return childCount;
        }

        private void NotifyCountChanged(string filterText, int firstItemIndex)
        {
            // Raises FilterApplied, not CountChanged. The event carries the text, the rebuilt
            // rows, the filter's AfterFiltration() result and the first item index.
            var eventArgs = new mn9f(filterText, this._treeNodes);
            eventArgs.Fn9u(this.filter.AfterFiltration());
            eventArgs.Qn94(firstItemIndex);
            this.FilterApplied?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Folds one child's result into the parent's running state. Example: children A (AddItem,
        /// 1 row), B (ClearAndAdd, 3 rows) and C (AddItem, 1 row) leave the inserted list as [B,
        /// C], firstLevelIndex at 4 and the action at ClearAndAdd.
        /// </summary>
        private NodeAddResult AddChildNode(List<On3d> nodesToAdd, On3d node, bool addChildren, List<On3d> insertedForPositions, int firstLevelIndex, FilterAction actionToPerform)
        {
            NodeAddResult result = this.AddNode(nodesToAdd, node, addChildren);
            int firstItemIndex = result.FirstItemIndex;
            int addedCount = result.AddedCount;
            FilterAction action = result.Action;
            switch (action)
            {
                case FilterAction.AddItem:
                    insertedForPositions.Add(node);
                    firstLevelIndex += addedCount;
                    if (actionToPerform == FilterAction.SkipItem)
                    {
                        actionToPerform = FilterAction.AddItem;
                    }

                    break;
                case FilterAction.ClearAndAdd:
                    // Matches the cleared nodesToAdd: only this child's rows remain counted.
                    insertedForPositions.Clear();
                    insertedForPositions.Add(node);
                    firstLevelIndex = addedCount;
                    actionToPerform = action;
                    break;
            }

            return new NodeAddResult
            {
                FirstLevelIndex = firstLevelIndex,
                Action = actionToPerform,
                AddedCount = addedCount,
                FirstItemIndex = firstItemIndex
            };
        }

        /// <summary>
        /// Reuses children that are already loaded, so no provider call is made and only the
        /// inserted (matching) list is replaced through Pn39.
        /// </summary>
        private (int firstLevelIndex, int firstUsefulChild, FilterAction action) FilterLoadedChildren(List<On3d> nodesToAdd, On3d node, bool addChildren)
        {
            if (!node.bn3F())
            {
                return (0, -1, FilterAction.SkipItem);
            }

            int firstTableNodesCount = 0;
            int firstUsefullChild = -1;
            FilterAction actionToPerform = FilterAction.SkipItem;
            var insertedForPositions = new List<On3d>();
            foreach (var childNode in node.rn3I())
            {
                NodeAddResult result = this.AddChildNode(nodesToAdd, childNode, addChildren, insertedForPositions, firstTableNodesCount, actionToPerform);
                firstTableNodesCount = result.FirstLevelIndex;
                actionToPerform = result.Action;
                int newPosition = result.FirstItemIndex;
                if (newPosition != -1)
                {
                    firstUsefullChild = newPosition;
                }
            }

            node.Pn39(insertedForPositions);
            return (firstTableNodesCount, firstUsefullChild, actionToPerform);
        }

        private void DetachLoadUpManager()
        {
            // Nothing to detach before the first Set.
            if (this._loadUpManager == null)
            {
                return;
            }

            this._loadUpManager.Moxv();
            this._loadUpManager.zoxV(new EventHandler<onlA>(this.OnLoadedUp));
        }

        private void NotifyLoadedUp(LoadUpResult loadResult)
        {
            var eventArgs = new pnle(loadResult);
            // When the load produced nothing, the first row is removed, so later rows move up by
            // one, and 0 is passed to snl5 before the event is raised.
            if (loadResult.IsEmpty)
            {
                eventArgs.snl5(0);
                this._treeNodes.RemoveAt(0);
            }

            this.NodesLoadedUp?.Invoke(this, eventArgs);
        }

        private void ReloadNode(On3d node)
        {
            // The node's loaded and inserted children are reset even when it is not visible or
            // Jn3e() is false. In that case, no rows change.
            node.Wn31(true);
            node.rn3I().Clear();
            node.Nn3Q(null);

            node.Un3l().Clear();
            node.Pn39(null);

            int index = this._treeNodes.IndexOf(node);
            if (index < 0 || !node.Jn3e())
            {
                return;
            }

            int level = this.GetLevel(node);
            int removedCount = 1;
            // Example: node at index 5 with 3 deeper rows after it gives removedCount 4. If the
            // rebuild returns 6 rows, CountChanged reports +2 starting at index 6.
            while (index + removedCount < this._treeNodes.Count && this.GetLevel(this._treeNodes[index + removedCount]) > level)
            {
                removedCount++;
            }

            // The node and all its visible descendant rows are removed; the node is re-added by
            // BuildNodes together with its rebuilt children, so the reported change is the added
            // count minus the removed rows.
            this._treeNodes.RemoveRange(index, removedCount);

            List<On3d> nodesToAdd = this.BuildNodes(new List<On3d> { node }, out _);
            int addedCount = this.InsertNodes(nodesToAdd, index);
            OnlS eventArgs = new OnlS();
            // Net change in row count: rows inserted by the rebuild minus the rows removed
            // just above.
            eventArgs.jnlR(addedCount - removedCount);
            // The first row after the node itself.
            eventArgs.Knln(index + 1);
            this.CountChanged?.Invoke(this, eventArgs);
        }

        private void OnLoadedUp(object sender, onlA e)
        {
            // A node with no loaded children has no rows to rebuild, so only NodesLoadedUp is
            // raised.
            if (e.knlO().rn3I() == null || e.knlO().rn3I().Count == 0)
            {
                this.NotifyLoadedUp(e.enlb());
                return;
            }

            this.ReloadNode(e.knlO());
        }

        #endregion

        /// <summary>
        /// FirstItemIndex is -1 when there is no row to report. FirstLevelIndex is the number of
        /// child rows collected ahead of the node's insertion point.
        /// </summary>
        private class NodeAddResult
        {
            public int AddedCount { get; set; }

            public int FirstItemIndex { get; set; }

            public int FirstLevelIndex { get; set; }

            public FilterAction Action { get; set; }
        }
    }
}
