/*
 * Keeps a tree of member-list completion items together with a flat list of the rows now shown,
 * each parent followed by its shown descendants. REe builds the root nodes from the view model,
 * and Filter rebuilds the rows by recursing through ProcessNode, the two children processors and
 * ApplyFilter. lE7 refilters when the text changes. REM and vEY expand and collapse rows by
 * inserting or removing runs of visibleNodes. Items whose data is incomplete are registered with a
 * loader created in REe, whose callback OnLoadedUp either drops the root hint row or rebuilds a
 * node's rows. REe must run first: until then itemsProvider is null and lE7 does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Controls;
using Devart.SytaTor.ZalbeLia.Controls.TreeTableControl;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.Shell;
using TreePath = Devart.SytaTor.ZalbeLia.TreePath;

namespace gp
{
	internal class JE3
	{
		/// <summary>
		/// Supplies tables, expandability and default expansion for items; null until REe runs and
		/// again after XEi.
		/// </summary>
		private HWR itemsProvider;

		/// <summary>
		/// Created by k8r in InitLoader; nodes with incomplete data are registered with it, and it
		/// reports back through OnLoadedUp.
		/// </summary>
		private nEO loader;

		private MemberListViewModel viewModel;

		private readonly IDeclarationMembersProvider membersProvider;

		/// <summary>
		/// Holds the current filter text; lE7 asks it whether a new text can refine the shown rows
		/// instead of restarting from the roots.
		/// </summary>
		private readonly TreeTableFilter filter = new TreeTableFilter();

		/// <summary>
		/// Top-level nodes built by REe, numbered in the order the items were returned.
		/// </summary>
		private List<ModelItem> rootNodes = new List<ModelItem>();

		/// <summary>
		/// Rows in display order; every row index passed in by callers refers to this list.
		/// </summary>
		private List<ModelItem> visibleNodes = new List<ModelItem>();

		/// <summary>
		/// Rows kept only because a descendant matched, counted by ApplyFilter during a pass; WTE
		/// subtracts them.
		/// </summary>
		private int hiddenCount;

		private EventHandler<BEJ> deletedNodesHandler;

		private EventHandler<vW2> oneIsLeftHandler;

		private EventHandler<Devart.Shell.EventArgs<System.Collections.Generic.IEnumerable<IMemberListItem>>> filterAppliedHandler;

		private EventHandler<wEA> loadedHandler;

		/// <summary>
		/// Carries one node's outcome back up the recursion, with -1 for no row to select.
		/// </summary>
		private class ProcessResult
		{
			/// <summary>
			/// Rows ApplyFilter inserted for the node, counting the node itself and its children's
			/// rows.
			/// </summary>
			public int AddedChildrenCount { get; set; }

			public int ChildIndexToSelect { get; set; }

			/// <summary>
			/// Running total of rows contributed by matched children; reset when a child clears the
			/// list.
			/// </summary>
			public int ChildrenCount { get; set; }

			public FilterAction FilterAction { get; set; }
		}

		/// <summary>
		/// Rows that matched in their own right: 10 visible rows with 3 parents kept only for their
		/// children gives 7.
		/// </summary>
		public int WTE()
		{
			return visibleNodes.Count - hiddenCount;
		}

		public int QTW()
		{
			return visibleNodes.Count;
		}

		/// <summary>
		/// True only when every link down to the code context is present and its Id is not zero;
		/// ApplyFilter passes this to the filter.
		/// </summary>
		public bool qTn()
		{
			CodeContexts? id = viewModel?.ContextInfo?.Context?.CodeContext?.Id;
			if (!id.HasValue)
			{
				return false;
			}
			return id.GetValueOrDefault() != 0;
		}

		/// <summary>
		/// Add and remove use a compare-and-swap loop, so concurrent subscriptions never lose a
		/// handler: if the field changed between the read and the swap, the loop retries with the
		/// newer value. REM and ReloadNode raise it with a row count and the first affected row
		/// index.
		/// </summary>
		public event EventHandler<BEJ> DeletedNodes
		{
			add
			{
				EventHandler<BEJ> eventHandler = this.deletedNodesHandler;
				EventHandler<BEJ> eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler<BEJ> value2 = (EventHandler<BEJ>)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref this.deletedNodesHandler, value2, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler<BEJ> eventHandler = this.deletedNodesHandler;
				EventHandler<BEJ> eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler<BEJ> value2 = (EventHandler<BEJ>)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref this.deletedNodesHandler, value2, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
		}

		/// <summary>
		/// Same retrying add and remove as DeletedNodes; raised by RaiseOneIsLeft after a filter
		/// pass.
		/// </summary>
		public event EventHandler<vW2> OneIsleft
		{
			add
			{
				EventHandler<vW2> eventHandler = this.oneIsLeftHandler;
				EventHandler<vW2> eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler<vW2> value2 = (EventHandler<vW2>)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref this.oneIsLeftHandler, value2, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler<vW2> eventHandler = this.oneIsLeftHandler;
				EventHandler<vW2> eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler<vW2> value2 = (EventHandler<vW2>)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref this.oneIsLeftHandler, value2, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
		}

		/// <summary>
		/// Raised only by REe, after the first filter pass, with all root nodes rather than the
		/// shown rows.
		/// </summary>
		public event EventHandler<Devart.Shell.EventArgs<System.Collections.Generic.IEnumerable<IMemberListItem>>> FilterApplied
		{
			add
			{
				EventHandler<Devart.Shell.EventArgs<System.Collections.Generic.IEnumerable<IMemberListItem>>> eventHandler = this.filterAppliedHandler;
				EventHandler<Devart.Shell.EventArgs<System.Collections.Generic.IEnumerable<IMemberListItem>>> eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler<Devart.Shell.EventArgs<System.Collections.Generic.IEnumerable<IMemberListItem>>> value2 = (EventHandler<Devart.Shell.EventArgs<System.Collections.Generic.IEnumerable<IMemberListItem>>>)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref this.filterAppliedHandler, value2, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler<Devart.Shell.EventArgs<System.Collections.Generic.IEnumerable<IMemberListItem>>> eventHandler = this.filterAppliedHandler;
				EventHandler<Devart.Shell.EventArgs<System.Collections.Generic.IEnumerable<IMemberListItem>>> eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler<Devart.Shell.EventArgs<System.Collections.Generic.IEnumerable<IMemberListItem>>> value2 = (EventHandler<Devart.Shell.EventArgs<System.Collections.Generic.IEnumerable<IMemberListItem>>>)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref this.filterAppliedHandler, value2, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
		}

		/// <summary>
		/// Raised by OnRootLoaded when a load finishes for a node without loaded children.
		/// </summary>
		public event EventHandler<wEA> Loaded
		{
			add
			{
				EventHandler<wEA> eventHandler = this.loadedHandler;
				EventHandler<wEA> eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler<wEA> value2 = (EventHandler<wEA>)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref this.loadedHandler, value2, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler<wEA> eventHandler = this.loadedHandler;
				EventHandler<wEA> eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler<wEA> value2 = (EventHandler<wEA>)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref this.loadedHandler, value2, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
		}

		/// <summary>
		/// Only the members provider is resolved here; the items provider, view model and loader
		/// arrive through REe.
		/// </summary>
		public JE3(IIocContainer container)
		{
			membersProvider = IocContainerExtentions.Resolve<IDeclarationMembersProvider>(container);
		}

		/// <summary>
		/// The filter text is left as it was.
		/// </summary>
		public void XEi()
		{
			itemsProvider = null;
			ReleaseLoader();
			rootNodes.Clear();
			visibleNodes.Clear();
		}

		public void vEY(ModelItem node, int index)
		{
			// Collapsing removes every row after the node that lies deeper than the node,
			// including nested rows under expanded children.
			int level = GetLevel(node);
			// With a level 0 node at row 2 followed by rows at levels 1, 2, 1, 0, the count is 3
			// and rows 3 to 5 go. The node's expanded flag is not touched here.
			int count = 0;
			while (index + 1 + count < visibleNodes.Count && GetLevel(visibleNodes[index + 1 + count]) > level)
			{
				count++;
			}
			visibleNodes.RemoveRange(index + 1, count);
		}

		/// <summary>
		/// Expands the node at row index. A children list from xwZ is inserted as it stands;
		/// without one, the node is run through BuildVisibleNodes and its own leading row skipped.
		/// </summary>
		public bool REM(ModelItem node, int index)
		{
			IEnumerable<ModelItem> enumerable = node.xwZ();
			// An already expanded node inserts nothing, but its enabled state is still recomputed
			// below.
			if (!node.Sv5())
			{
				node.Mvl(true);
				if (enumerable == null)
				{
					// BuildVisibleNodes returns the node followed by its descendant rows, so
					// Skip(1) leaves only the rows to insert.
					enumerable = BuildVisibleNodes(new List<ModelItem> { node }, out var _)?.Skip(1);
				}
				// Pre-increment puts the rows right below the node, and that same index is
				// reported to listeners.
				int count = InsertNodes(enumerable, ++index);
				BEJ args = new BEJ();
				args.AEw(count);
				args.nE6(index);
				deletedNodesHandler?.Invoke(this, args);
			}
			// The node stays enabled unless its first child is an IncompleteDataHint; a node with
			// no children stays enabled.
			bool enabled = !(enumerable?.FirstOrDefault()?.Item is IncompleteDataHint);
			node.Svh(enabled);
			return enabled;
		}

		/// <summary>
		/// The loader must exist before CreateNode runs, since root hint nodes are handed to it.
		/// Each root gets the next index from the captured counter. With no items nothing is
		/// filtered and no events fire.
		/// </summary>
		public void REe(MemberListViewModel model, CompletionMode mode, HWR provider)
		{
			viewModel = model;
			itemsProvider = provider;
			InitLoader();
			IEnumerable<ICompletionItem> enumerable = r8C(mode);
			int index = 0;
			rootNodes = enumerable.Select((ICompletionItem item) => CreateNode(null, item, index++)).ToList();
			if (rootNodes.Count != 0)
			{
				// The text is set before filtering so the first pass already applies the view
				// model's filter.
				filter.Text = model.Filter;
				int indexToSelect = Filter(rootNodes);
				RaiseOneIsLeft(model.Filter, indexToSelect);
				EventHandler<Devart.Shell.EventArgs<System.Collections.Generic.IEnumerable<IMemberListItem>>> eventHandler = filterAppliedHandler;
				if (eventHandler != null)
				{
					eventHandler(this, new Devart.Shell.EventArgs<System.Collections.Generic.IEnumerable<IMemberListItem>>(rootNodes));
				}
			}
		}

		public void lE7(string text)
		{
			if (itemsProvider != null && !(text == filter.Text))
			{
				// A refinable text reprocesses only the rows now shown; otherwise the pass
				// restarts from every root.
				List<ModelItem> list = (filter.CanContinueFiltering(text) ? visibleNodes : rootNodes);
				filter.Text = text;
				// With an empty source list the rows stay unchanged but the new text is still
				// stored. Filter runs before RaiseOneIsLeft builds its arguments, so the event
				// sees the new rows.
				if (list.Count > 0)
				{
					RaiseOneIsLeft(text, Filter(list));
				}
			}
		}

		public ModelItem PEz(int index)
		{
			// Out-of-range indexes give null instead of an exception.
			if (index < 0 || index >= visibleNodes.Count)
			{
				return null;
			}
			return visibleNodes[index];
		}

		/// <summary>
		/// Rows are scanned once in order: a row at the current level holding the current path item
		/// advances to the next item, and the final match gives the index. Path [A, B] with A at
		/// row 3 (level 0) and B at row 5 (level 1) returns 5. A matched node that is collapsed
		/// ends the search with -1.
		/// </summary>
		public int dTf(TreePath path)
		{
			int num = -1;
			if (path == null || path.IsEmpty)
			{
				return -1;
			}
			int level = 0;
			object obj = path.Items[level];
			for (int i = 0; i < visibleNodes.Count; i++)
			{
				ModelItem rvQ = visibleNodes[i];
				// Items are compared by reference, since both sides are typed as object.
				if (GetLevel(rvQ) == level && rvQ.Item == obj)
				{
					if (++level >= path.Items.Length)
					{
						num = i;
						break;
					}
					if (!rvQ.Sv5())
					{
						break;
					}
					obj = path.Items[level];
				}
			}
			return num;
		}

		/// <summary>
		/// Loader factory; a derived class can supply another nEO.
		/// </summary>
		protected virtual nEO k8r()
		{
			return new rTi();
		}

		protected virtual IEnumerable<ICompletionItem> r8C(CompletionMode mode)
		{
			// Without an active scope there are no items, so REe builds an empty list.
			if (!string.IsNullOrEmpty(viewModel.ActiveScope))
			{
				return GetCompletionItems(viewModel, mode);
			}
			return Enumerable.Empty<ICompletionItem>();
		}

		private IEnumerable<ICompletionItem> GetCompletionItems(MemberListViewModel model, CompletionMode mode)
		{
			// A repository snapshot for the active scope is created before the items are
			// requested; its return value is not used.
			ServiceManager.GetService<IDeclarationRepository>().CreateSnapshot(model.ActiveScope);
			IEnumerable<ICompletionItem> enumerable = Ts2.hsS(model, mode);
			if (model.IncompleteInfo.IsIncomplete)
			{
				// An incomplete result puts one IncompleteDataHint first, which CreateNode hands
				// to the loader as a root node.
				enumerable = enumerable.Prepend(new IncompleteDataHint(model.IncompleteInfo));
			}
			return enumerable;
		}

		private ProcessResult ProcessNode(List<ModelItem> nodes, ModelItem node, bool filtering)
		{
			// Children are processed first and append their rows to nodes; ApplyFilter then
			// inserts the node in front of that block. They are inserted only when filtering and
			// the node is expanded, so collapsed children are still judged but add no rows. Loaded
			// children (PwX set) are refiltered; otherwise they are loaded first.
			bool expanded = filtering && node.Sv5();
			(int childrenCount, int childIndex, FilterAction filterAction) = ((node.PwX() != null) ? ProcessExistingChildren(nodes, node, expanded) : ProcessNewChildren(nodes, node, expanded));
			int indexToSelect = -1;
			FilterAction action = filterAction;
			int added = ApplyFilter(nodes, node, childrenCount, childIndex, filtering, expanded, ref indexToSelect, ref action);
			return new ProcessResult
			{
				FilterAction = action,
				ChildIndexToSelect = indexToSelect,
				AddedChildrenCount = added,
				ChildrenCount = childrenCount
			};
		}

		private int ApplyFilter(List<ModelItem> nodes, ModelItem node, int childrenCount, int childIndex, bool insert, bool expanded, ref int indexToSelect, ref FilterAction action)
		{
			FilterAction filterAction = filter.GetFilterAction(node.Item, qTn(), out var hidden);
			// Children's rows sit at the tail, so with 4 earlier rows and 2 child rows Count is 6
			// and the node lands at 4.
			int position = nodes.Count - childrenCount;
			if (filterAction == FilterAction.AddItem)
			{
				// An action already set by the children is kept.
				if (action == 0)
				{
					action = filterAction;
				}
			}
			else if (filterAction == FilterAction.ClearAndAdd)
			{
				// Every row collected so far, this node's child rows included, is dropped and the
				// node starts the list; its stored children list is emptied too when its children
				// are filtered.
				position = (childrenCount = 0);
				action = filterAction;
				nodes.Clear();
				if (node.Kvi())
				{
					node.xwZ()?.Clear();
				}
			}
			else if (action != 0)
			{
				// The node failed but a child survived, so it stays as their parent and counts as
				// hidden; the children's action passes up, so ancestors treat it as kept.
				if (insert)
				{
					hiddenCount++;
				}
			}
			else
			{
				// Neither the node nor any child survived: nothing is inserted and no row is
				// chosen.
				return 0;
			}
			int added = (insert ? (InsertNode(nodes, node, position) + childrenCount) : 0);
			if (hidden)
			{
				indexToSelect = position;
			}
			else if (childIndex != -1)
			{
				// The child's index was taken before the node went in front of it, so it shifts
				// down by one; collapsed children are not in the list, so the node's row is
				// chosen.
				indexToSelect = (expanded ? (childIndex + 1) : position);
			}
			return added;
		}

		private void InitLoader()
		{
			// The old loader is released and unsubscribed so it no longer calls OnLoadedUp for
			// this list.
			ReleaseLoader();
			loader = k8r();
			loader.m8f(OnLoadedUp);
		}

		private (Oau, IEnumerable<ICompletionItem>) AttachTable(ModelItem node, IEnumerable<ICompletionItem> items)
		{
			// Without a table the node is treated as childless; with one, the table is attached
			// and given a level one deeper than the node's.
			Oau table = itemsProvider.GetTableForItem(node.Item);
			if (table != null)
			{
				node.kwg(table);
				table.xaI(GetLevel(node) + 1);
			}
			return (table, items);
		}

		private (Oau, IEnumerable<ICompletionItem>) LoadChildren(ModelItem node)
		{
			DeclarationModelListResult listResult = GetMembers(node.Item);
			IEnumerable<ICompletionItem> enumerable = ToCompletionItems(listResult);
			// Any() runs the lazy sequence once to test it; it runs again when the children are
			// built. A node with no members is treated like one that cannot expand.
			if (enumerable == null || enumerable.Any())
			{
				return AttachTable(node, enumerable);
			}
			return (null, null);
		}

		private DeclarationModelListResult GetMembers(ICompletionItem item)
		{
			// Only declaration items the provider can expand are queried, for their table-source
			// members under the view model's search parameters; anything else gives null.
			DeclarationCompletionItem declarationCompletionItem = item as DeclarationCompletionItem;
			if (declarationCompletionItem == null || !itemsProvider.CanExpand(item))
			{
				return null;
			}
			return membersProvider.GetMembers(declarationCompletionItem.msV(), DeclarationType.TableSourceMembers, viewModel.GetSearchParameters());
		}

		private ModelItem CreateNode(ModelItem parent, ICompletionItem item, int index)
		{
			ModelItem rvQ = new ModelItem(item, parent);
			// Flags come from the provider: whether its children go through the filter, its
			// position among siblings, and whether it starts expanded.
			rvQ.IvY(itemsProvider.NeedFilterChildren(item));
			rvQ.Gv7(index);
			rvQ.Mvl(itemsProvider.IsExpandedByDefault(item));
			ModelItem rvQ2 = rvQ;
			// Root hint nodes are registered so OnRootLoaded can later remove that hint row.
			if (parent == null && item is IncompleteDataHint)
			{
				loader.Add(rvQ2);
			}
			return rvQ2;
		}

		private (int, int, FilterAction) ProcessNewChildren(List<ModelItem> nodes, ModelItem node, bool filtering)
		{
			// Only nodes whose children are filtered (Kvi) load here; others report SkipItem, and
			// InsertNode adds their descendants unfiltered.
			var (table, enumerable) = (node.Kvi() ? LoadChildren(node) : (((Oau)null, (IEnumerable<ICompletionItem>)null)));
			if (table == null)
			{
				return (0, -1, FilterAction.SkipItem);
			}
			List<ModelItem> list = new List<ModelItem>();
			List<ModelItem> list2 = new List<ModelItem>();
			int num = 0;
			int num2 = -1;
			FilterAction action = FilterAction.SkipItem;
			foreach (ICompletionItem item in enumerable)
			{
				// A hint child registers the parent, so the finished load rebuilds that node
				// through ReloadNode.
				if (item is IncompleteDataHint)
				{
					loader.Add(node);
				}
				ModelItem rvQ = CreateNode(node, item, list.Count);
				ProcessResult processResult = ProcessChild(nodes, rvQ, filtering, list2, num, action);
				num = processResult.ChildrenCount;
				action = processResult.FilterAction;
				int childIndexToSelect = processResult.ChildIndexToSelect;
				// When several children ask for selection, the last one wins.
				if (childIndexToSelect != -1)
				{
					num2 = childIndexToSelect;
				}
				list.Add(rvQ);
			}
			// The full list and the matched subset are stored apart; ProcessExistingChildren later
			// refilters from the full list.
			node.Wwr(list);
			node.Swc(list2);
			return (num, num2, action);
		}

		private List<ModelItem> CreateChildNodes(ModelItem node, IEnumerable<ICompletionItem> items)
		{
			List<ModelItem> list = new List<ModelItem>();
			List<ModelItem> list2 = new List<ModelItem>();
			foreach (ICompletionItem item in items)
			{
				if (item is IncompleteDataHint)
				{
					loader.Add(node);
				}
				ModelItem rvQ = CreateNode(node, item, list2.Count);
				list.Add(rvQ);
				list2.Add(rvQ);
				if (rvQ.Sv5())
				{
					List<ModelItem> list3 = GetDescendants(rvQ);
					if (list3 != null)
					{
						list.AddRange(list3);
					}
				}
			}
			node.Swc(list2);
			node.Wwr(list2);
			return list;
		}

		private int Filter(IList<ModelItem> nodes)
		{
			// The hidden counter is reset on every pass, since each pass recounts the hidden rows.
			hiddenCount = 0;
			visibleNodes = BuildVisibleNodes(nodes, out var indexToSelect);
			return indexToSelect;
		}

		/// <summary>
		/// Children never loaded are loaded and built unfiltered; loaded ones come from the stored
		/// children list; if that list is null, or a node has no members, the result is null.
		/// </summary>
		private List<ModelItem> GetDescendants(ModelItem node)
		{
			List<ModelItem> result = null;
			if (node.PwX() == null)
			{
				var (table, enumerable) = LoadChildren(node);
				result = ((table == null) ? null : CreateChildNodes(node, enumerable));
			}
			else if (node.xwZ() != null)
			{
				result = GetExistingDescendants(node);
			}
			return result;
		}

		/// <summary>
		/// Lazy: a null result yields nothing, an incomplete one yields a single hint and no
		/// members, otherwise each declaration becomes a column item.
		/// </summary>
		private IEnumerable<ICompletionItem> ToCompletionItems(DeclarationModelListResult listResult)
		{
			if (listResult == null)
			{
				yield break;
			}
			if (listResult.IncompleteInfo.IsIncomplete)
			{
				yield return new IncompleteDataHint(listResult.IncompleteInfo);
			}
			else
			{
				foreach (DeclarationModel model in listResult.Result)
				{
					yield return new DeclarationCompletionItem(model, Ksk.Column);
				}
			}
		}

		/// <summary>
		/// Each stored child is followed by its expanded descendants' rows, so the result is in
		/// display order.
		/// </summary>
		private List<ModelItem> GetExistingDescendants(ModelItem node)
		{
			List<ModelItem> list = new List<ModelItem>(node.xwZ().Count);
			foreach (ModelItem item in node.xwZ())
			{
				list.Add(item);
				if (item.Sv5())
				{
					List<ModelItem> list2 = GetDescendants(item);
					if (list2 != null && list2.Count > 0)
					{
						list.AddRange(list2);
					}
				}
			}
			return list;
		}

		private List<ModelItem> BuildVisibleNodes(IList<ModelItem> nodes, out int indexToSelect)
		{
			// Only nodes whose nvB() is null, level 0 for GetLevel, start a recursion; deeper ones
			// are reached through their parents. The loader's r8X runs once, after every node of
			// the pass could register with it.
			indexToSelect = -1;
			List<ModelItem> list = new List<ModelItem>(nodes.Count);
			foreach (ModelItem node in nodes)
			{
				if (node.nvB() == null)
				{
					ProcessResult processResult = ProcessNode(list, node, true);
					if (processResult.ChildIndexToSelect != -1)
					{
						indexToSelect = processResult.ChildIndexToSelect;
					}
				}
			}
			loader.r8X(itemsProvider);
			return list;
		}

		private int GetLevel(ModelItem node)
		{
			// Levels drive collapsing and path lookup; a null nvB() means level 0.
			return node.nvB()?.dwf().Sa8() ?? 0;
		}

		/// <summary>
		/// The count is measured from the list size because the sequence may be lazy: inserting
		/// into 10 rows and ending with 13 gives 3.
		/// </summary>
		private int InsertNodes(IEnumerable<ModelItem> nodes, int index)
		{
			int num = visibleNodes.Count;
			visibleNodes.InsertRange(index, nodes);
			return visibleNodes.Count - num;
		}

		private int InsertNode(List<ModelItem> nodes, ModelItem node, int index)
		{
			// Returns 1 for the node plus its descendants when it is expanded and its children
			// skip the filter; filtered children come from ProcessNode's recursion instead.
			int num = 1;
			nodes.Insert(index, node);
			if (node.Sv5() && !node.Kvi())
			{
				List<ModelItem> list = GetDescendants(node);
				if (list != null)
				{
					nodes.InsertRange(index + 1, list);
					num += list.Count;
				}
			}
			return num;
		}

		private void RaiseOneIsLeft(string text, int indexToSelect)
		{
			// The current visibleNodes list is passed itself, so each caller runs Filter first.
			vW2 val = new vW2(text, visibleNodes);
			val.BW0(filter.AfterFiltration());
			val.dWG(indexToSelect);
			oneIsLeftHandler?.Invoke(this, val);
		}

		/// <summary>
		/// AddItem appends the child to the matched list and adds its rows; ClearAndAdd, which has
		/// already emptied nodes, makes the child the only match and resets the count; any other
		/// action leaves both unchanged.
		/// </summary>
		private ProcessResult ProcessChild(List<ModelItem> nodes, ModelItem child, bool filtering, List<ModelItem> matched, int childrenCount, FilterAction action)
		{
			ProcessResult processResult = ProcessNode(nodes, child, filtering);
			int childIndexToSelect = processResult.ChildIndexToSelect;
			int addedChildrenCount = processResult.AddedChildrenCount;
			FilterAction filterAction = processResult.FilterAction;
			if (filterAction == FilterAction.AddItem)
			{
				matched.Add(child);
				childrenCount += addedChildrenCount;
				if (action == 0)
				{
					action = FilterAction.AddItem;
				}
			}
			else if (filterAction == FilterAction.ClearAndAdd)
			{
				matched.Clear();
				matched.Add(child);
				childrenCount = addedChildrenCount;
				action = filterAction;
			}
			return new ProcessResult
			{
				ChildrenCount = childrenCount,
				FilterAction = action,
				AddedChildrenCount = addedChildrenCount,
				ChildIndexToSelect = childIndexToSelect
			};
		}

		private (int, int, FilterAction) ProcessExistingChildren(List<ModelItem> nodes, ModelItem node, bool filtering)
		{
			// Refilters the full PwX list and replaces only the matched list; nodes whose children
			// skip the filter report SkipItem.
			if (!node.Kvi())
			{
				return (0, -1, FilterAction.SkipItem);
			}
			int num = 0;
			int num2 = -1;
			FilterAction action = FilterAction.SkipItem;
			List<ModelItem> list = new List<ModelItem>();
			foreach (ModelItem child in node.PwX())
			{
				ProcessResult processResult = ProcessChild(nodes, child, filtering, list, num, action);
				num = processResult.ChildrenCount;
				action = processResult.FilterAction;
				int childIndexToSelect = processResult.ChildIndexToSelect;
				if (childIndexToSelect != -1)
				{
					num2 = childIndexToSelect;
				}
			}
			node.Swc(list);
			return (num, num2, action);
		}

		private void ReleaseLoader()
		{
			if (loader != null)
			{
				// O8s runs before unsubscribing; the field keeps its reference until InitLoader
				// replaces it.
				loader.O8s();
				loader.d8g(OnLoadedUp);
			}
		}

		private void OnRootLoaded(Devart.SytaTor.DeclarationRepository.LoadUpResult result)
		{
			wEA args = new wEA(result);
			// An empty load with a hint on the first row removes that row and records index 0 in
			// the args; Loaded fires either way.
			if (result.IsEmpty && visibleNodes.Count > 0 && visibleNodes[0].Item is IncompleteDataHint)
			{
				args.eEP(0);
				visibleNodes.RemoveAt(0);
			}
			loadedHandler?.Invoke(this, args);
		}

		/// <summary>
		/// Discards the node's children so they rebuild from the new data, and re-enables it. If
		/// the node is shown and expanded, its row and the next one are replaced by the rebuilt
		/// block. The count reported is the net change: 6 rebuilt rows replacing 2 gives 4,
		/// starting below the node.
		/// </summary>
		private void ReloadNode(ModelItem node)
		{
			node.Svh(true);
			node.PwX().Clear();
			node.Wwr(null);
			node.xwZ().Clear();
			node.Swc(null);
			// -1 when the node is not shown; then only its data is reset.
			int num = visibleNodes.IndexOf(node);
			if (num >= 0 && node.Sv5())
			{
				visibleNodes.RemoveAt(num);
				visibleNodes.RemoveAt(num);
				List<ModelItem> list = BuildVisibleNodes(new List<ModelItem> { node }, out var _);
				int count = InsertNodes(list, num);
				BEJ args = new BEJ();
				args.AEw(count - 2);
				args.nE6(++num);
				this.deletedNodesHandler?.Invoke(this, args);
			}
		}

		private void OnLoadedUp(object sender, UER e)
		{
			// A node without loaded children stands for the root list; otherwise the load belongs
			// to that node and its rows are rebuilt.
			if (e.HEW().PwX() == null || e.HEW().PwX().Count == 0)
			{
				OnRootLoaded(e.SEE());
			}
			else
			{
				ReloadNode(e.HEW());
			}
		}
	}
}
