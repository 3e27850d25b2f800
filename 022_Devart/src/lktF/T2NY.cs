/*
 * Keeps a flat list of visible rows for a tree of completion items. q2Nw builds root nodes from
 * repository items, and a filter pass walks each node and its children. It inserts rows for nodes
 * the TreeTableFilter keeps and for the ancestors of kept nodes. v2Nu re-runs that pass when the
 * text changes, N2Nn and x2Nd insert or remove the rows under one node, and K2Nv maps a tree path
 * back to a row. Children are fetched lazily from the K2W6 provider, nodes holding N2CR items are
 * handed to a populator, and its callback later rebuilds a node's rows or drops a leading N2CR
 * row. Each change is reported through one of four events whose indexes are positions in
 * visibleItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;

namespace lktF
{
  internal class T2NY
  {
    #region Construction

    public T2NY()
    {

    }
    #endregion

    public int N2sl()
    {
      // skippedCount is raised in ApplyFilterAction for each inserted node that the filter did not
      // add itself but that stays because a child was kept. For example, 10 rows with 3 such nodes
      // gives 7.
      return visibleItems.Count - skippedCount;
    }

    public int v2sj()
    {
      return visibleItems.Count;
    }

    public bool i2sL()
    {
      // Tests whether codeContexts is nonzero; ApplyFilterAction passes this result to the filter
      // for every item.
      return codeContexts != 0;
    }

    #region Events

    public event EventHandler<v2Ng> DataLoadedMore
    {
      // The handler is added without a lock. The combined delegate is stored only if the field
      // still holds the value it was built from; otherwise the loop rebuilds it from the newer
      // value, so concurrent subscribers are not lost. The remove accessor and the other three
      // events use the same pattern.
      add
      {
        var current = dataLoadedMore;
        EventHandler<v2Ng> comparand;
        do
        {
          comparand = current;
          EventHandler<v2Ng> combined = (EventHandler<v2Ng>)Delegate.Combine(comparand, value);
          current = System.Threading.Interlocked.CompareExchange(ref dataLoadedMore, combined, comparand);
        }
        while ((object)current != comparand);
      }
      remove
      {
        var current = dataLoadedMore;
        EventHandler<v2Ng> comparand;
        do
        {
          comparand = current;
          EventHandler<v2Ng> combined = (EventHandler<v2Ng>)Delegate.Remove(comparand, value);
          current = System.Threading.Interlocked.CompareExchange(ref dataLoadedMore, combined, comparand);
        }
        while ((object)current != comparand);
      }
    }

    /// <summary>
    /// Raised by N2Nn and ReloadNode with a row count and a start index when rows appear under one
    /// node.
    /// </summary>
    private EventHandler<v2Ng> dataLoadedMore;

    public event EventHandler<c2sI> FilterApplied
    {
      add
      {
        var current = filterApplied;
        EventHandler<c2sI> comparand;
        do
        {
          comparand = current;
          EventHandler<c2sI> combined = (EventHandler<c2sI>)Delegate.Combine(comparand, value);
          current = System.Threading.Interlocked.CompareExchange(ref filterApplied, combined, comparand);
        }
        while ((object)current != comparand);
      }
      remove
      {
        var current = filterApplied;
        EventHandler<c2sI> comparand;
        do
        {
          comparand = current;
          EventHandler<c2sI> combined = (EventHandler<c2sI>)Delegate.Remove(comparand, value);
          current = System.Threading.Interlocked.CompareExchange(ref filterApplied, combined, comparand);
        }
        while ((object)current != comparand);
      }
    }
    /// <summary>
    /// Raised by RaiseFilterApplied after each rebuild of visibleItems.
    /// </summary>
    private EventHandler<c2sI> filterApplied;



    public event EventHandler<EventArgs<IEnumerable<IMemberListItem>>> DataLoaded
    {
      add
      {
        var current = dataLoaded;
        EventHandler<EventArgs<IEnumerable<IMemberListItem>>> comparand;
        do
        {
          comparand = current;
          EventHandler<EventArgs<IEnumerable<IMemberListItem>>> combined = (EventHandler<EventArgs<IEnumerable<IMemberListItem>>>)Delegate.Combine(comparand, value);
          current = System.Threading.Interlocked.CompareExchange(ref dataLoaded, combined, comparand);
        }
        while ((object)current != comparand);
      }
      remove
      {
        var current = dataLoaded;
        EventHandler<EventArgs<IEnumerable<IMemberListItem>>> comparand;
        do
        {
          comparand = current;
          EventHandler<EventArgs<IEnumerable<IMemberListItem>>> combined = (EventHandler<EventArgs<IEnumerable<IMemberListItem>>>)Delegate.Remove(comparand, value);
          current = System.Threading.Interlocked.CompareExchange(ref dataLoaded, combined, comparand);
        }
        while ((object)current != comparand);
      }
    }

    /// <summary>
    /// Raised once per q2Nw call with all root nodes, after the first filter pass.
    /// </summary>
    private EventHandler<EventArgs<IEnumerable<IMemberListItem>>> dataLoaded;
    public event EventHandler<d2Nh> DeclarationsLoaded
    {
      add
      {
        var current = declarationsLoaded;
        EventHandler<d2Nh> comparand;
        do
        {
          comparand = current;
          EventHandler<d2Nh> combined = (EventHandler<d2Nh>)Delegate.Combine(comparand, value);
          current = System.Threading.Interlocked.CompareExchange(ref declarationsLoaded, combined, comparand);
        }
        while ((object)current != comparand);
      }
      remove
      {
        var current = declarationsLoaded;
        EventHandler<d2Nh> comparand;
        do
        {
          comparand = current;
          EventHandler<d2Nh> combined = (EventHandler<d2Nh>)Delegate.Remove(comparand, value);
          current = System.Threading.Interlocked.CompareExchange(ref declarationsLoaded, combined, comparand);
        }
        while ((object)current != comparand);
      }
    }

    /// <summary>
    /// Raised from OnDeclarationsLoaded when the populator reports on a node without children.
    /// </summary>
    private EventHandler<d2Nh> declarationsLoaded;
    #endregion

    /// <summary>
    /// With dataProvider null, v2Nu ignores text changes until q2Nw runs again. The populator is
    /// detached from its callback but kept, and ResetPopulator replaces it on the next load.
    /// </summary>
    public void O2Nc()
    {
      dataProvider = null;
      DetachPopulator();
      rootItems.Clear();
      visibleItems.Clear();
    }

    public void x2Nd(A2SM node, int index)
    {
      // Every row after the node that lies deeper than the node is removed, nested rows under
      // expanded children included.
      int level = GetLevel(node);
      int count = 0;
      // Example: a node at index 2 on level 0, rows 3 and 4 on levels 1 and 2, and row 5 on level
      // 0. The loop stops at row 5 with count 2, so rows 3 and 4 are removed. No method of node
      // itself is called.
      while (index + 1 + count < visibleItems.Count && GetLevel(visibleItems[index + 1 + count]) > level)
      {
        count++;
      }
      visibleItems.RemoveRange(index + 1, count);
    }

    /// <summary>
    /// Inserts the rows under node right after its row at index, but only when B2Sp() is false.
    /// Either way, the return value and w2Ss report whether the first child is not an N2CR item,
    /// the kind built from IncompleteInfo.
    /// </summary>
    public bool N2Nn(A2SM node, int index)
    {
      IEnumerable<A2SM> children = node.x2SP();
      if (!node.B2Sp())
      {
        node.Q2SQ(true);
        if (children == null)
        {
          // With no child list yet, the node is filtered alone into a fresh list. FilterItem
          // places the node's row at position 0, ahead of its children, so Skip(1) keeps only the
          // rows beneath it.
          IEnumerable<A2SM> items = FilterItems(new List<A2SM> { node }, out _)?.Skip(1);
          children = items;
        }
        // ++index moves the insert point past the node's own row, and the same shifted index goes
        // into the event.
        int changedCount = InsertVisibleItems(children, ++index);
        var args = new v2Ng();
        args.l2N1(changedCount);
        args.R2Ni(index);
        dataLoadedMore?.Invoke(this, args);
      }

      // A null or empty child list also counts as complete.
      bool complete = !(children?.FirstOrDefault()?.Item is N2CR);
      node.w2Ss(complete);
      return complete;
    }

    /// <summary>
    /// The provider and populator are replaced before CreateNode runs, because CreateNode queries
    /// the provider for each item and may add N2CR roots to the populator. Root nodes get
    /// sequential indexes 0, 1, 2 in item order. With no items the method returns before the filter
    /// text is set, so neither FilterApplied nor DataLoaded is raised.
    /// </summary>
    public void q2Nw(MemberListViewModel model, CompletionMode mode, K2W6 provider, string filterText, CodeContexts contexts)
    {
      dataProvider = provider;
      ResetPopulator();
      var completionItems = R2vB(model, mode);
      int index = 0;
      rootItems = completionItems.Select((item) => CreateNode(null, item, index++)).ToList();
      codeContexts = contexts;
      if (rootItems.Count == 0)
      {
        return;
      }
      filter.Text = filterText;
      int matchIndex = RebuildVisibleItems(rootItems);
      RaiseFilterApplied(filterText, matchIndex);
      var handler = dataLoaded;
      handler?.Invoke(this, new EventArgs<IEnumerable<IMemberListItem>>(rootItems));
    }

    public void v2Nu(string currentFilter)
    {
      // Nothing happens before q2Nw has set a provider, or when the text is unchanged.
      if (dataProvider == null)
      {
        return;
      }

      if (currentFilter == filter.Text)
      {
        return;
      }

      // When CanContinueFiltering allows it, the already narrowed visible list is filtered again
      // instead of the full root list.
      var itemsForFiltering = filter.CanContinueFiltering(currentFilter) ? visibleItems : rootItems;
      // The text is stored even when there are no items to filter, so the next call compares
      // against it although no rows were rebuilt.
      filter.Text = currentFilter;
      if (itemsForFiltering.Count > 0)
      {
        int matchIndex = RebuildVisibleItems(itemsForFiltering);
        RaiseFilterApplied(currentFilter, matchIndex);
      }
    }

    public A2SM b2Na(int index)
    {
      // Returns null rather than throwing for an index outside the visible rows.
      if (index < 0 || index >= visibleItems.Count)
      {
        return null;
      }
      return visibleItems[index];
    }

    /// <summary>
    /// Scans the visible rows once. It looks for a level-0 row whose Item is the same object as
    /// path item 0, then further on for a level-1 row holding item 1, and so on. For path [A, B]
    /// with A at row 2 and B at row 4, it returns 4. It returns -1 for a null or empty path, when
    /// an item is not found, or when a node on the path has B2Sp() false.
    /// </summary>
    public int K2Nv(Devart.SytaTor.ZalbeLia.Controls.TreeTableControl.TreePath treePath)
    {
      int result = -1;
      if (treePath == null || treePath.IsEmpty)
      {
        return -1;
      }
      int treePathIndex = 0;
      object item = treePath.Items[treePathIndex];
      for (int treeIndex = 0; treeIndex < visibleItems.Count; treeIndex++)
      {
        var node = visibleItems[treeIndex];
        if (GetLevel(node) == treePathIndex && (object)node.Item == item)
        {
          if (++treePathIndex < treePath.Items.Length)
          {
            if (!node.B2Sp())
            {
              break;
            }
            item = treePath.Items[treePathIndex];
            continue;
          }
          result = treeIndex;
          break;
        }
      }
      return result;
    }

    /// <summary>
    /// Factory for the populator; ResetPopulator calls it on every load, and subclasses may return
    /// another y2NJ.
    /// </summary>
    protected virtual y2NJ q2v0()
    {
      return new C2sS();
    }

    protected virtual IEnumerable<ICompletionItem> R2vB(MemberListViewModel model, CompletionMode mode)
    {
      // A null or empty ActiveScope yields no items, which makes q2Nw return early.
      if (!string.IsNullOrEmpty(model.ActiveScope))
      {
        return GetCompletionItems(model, mode);
      }
      return Enumerable.Empty<ICompletionItem>();
    }

    private IEnumerable<ICompletionItem> GetCompletionItems(MemberListViewModel model, CompletionMode mode)
    {
      // A repository snapshot for the active scope is created before lkz0.AkzB is asked for the
      // items.
      var repository = ServiceManager.GetService<Devart.SytaTor.DeclarationRepository.IDeclarationRepository>();
      ((Devart.SytaTor.DeclarationRepository.IDeclarationRepositorySnapshot)repository).CreateSnapshot(model.ActiveScope);
      var enumerable = lkz0.AkzB(model, mode);
      if (model.IncompleteInfo.IsIncomplete)
      {
        // Prepend puts the N2CR item first, which is the spot OnDeclarationsLoaded checks in
        // visibleItems.
        enumerable = enumerable.Prepend(new N2CR(model.IncompleteInfo));
      }
      return enumerable;
    }

    /// <summary>
    /// Children are filtered first, so their rows are already in items when ApplyFilterAction
    /// decides on the node and inserts it ahead of them. With insert false no rows are added.
    /// Children are inserted only when the node is also B2Sp() true.
    /// </summary>
    private FilterResult FilterItem(List<A2SM> items, A2SM node, bool insert)
    {
      bool expanded = insert && node.B2Sp();
      int totalCount;
      int matchIndex;
      FilterAction action;
      // A null r2S0() leads to fetching children from the provider; otherwise the existing child
      // nodes are filtered again.
      if (node.r2S0() == null)
      {
        ValueTuple<int, int, FilterAction> valueTuple = FilterLoadedChildren(items, node, expanded);
        totalCount = valueTuple.Item1;
        matchIndex = valueTuple.Item2;
        action = valueTuple.Item3;
      }
      else
      {
        ValueTuple<int, int, FilterAction> valueTuple2 = FilterExistingChildren(items, node, expanded);
        totalCount = valueTuple2.Item1;
        matchIndex = valueTuple2.Item2;
        action = valueTuple2.Item3;
      }
      int addedItem = -1;
      FilterAction resultAction = action;
      int insertedCount = ApplyFilterAction(items, node, totalCount, matchIndex, insert, expanded, ref addedItem, ref resultAction);
      var result = new FilterResult();
      result.SetAction(resultAction);
      result.SetMatchIndex(addedItem);
      result.SetInsertedCount(insertedCount);
      result.SetTotalCount(totalCount);
      return result;
    }

    /// <summary>
    /// Decides the node's fate from the filter and from the combined action of its children, then
    /// inserts its row. The node stays if the filter adds it or any child was kept. It is dropped
    /// with 0 rows only when the filter's action is neither AddItem nor ClearAndAdd and the
    /// children's action is SkipItem.
    /// </summary>
    private int ApplyFilterAction(List<A2SM> items, A2SM node, int childCount, int childMatchIndex, bool insert, bool expanded, ref int matchIndex, ref FilterAction action)
    {
      var filterAction = filter.GetFilterAction(node.Item, i2sL(), out var isMatch);
      // The node's row goes right before the childCount rows its children just appended. For
      // example, if items holds 5 rows and the last 2 are its children, position is 3.
      int position = items.Count - childCount;
      if (filterAction == FilterAction.AddItem)
      {
        if (action == FilterAction.SkipItem)
        {
          action = filterAction;
        }
      }
      else
      {
        if (filterAction != FilterAction.ClearAndAdd)
        {
          if (action != FilterAction.SkipItem)
          {
            if (insert)
            {
              // A node kept only because children were kept is counted here, and N2sl subtracts
              // that count.
              skippedCount++;
            }
          }
          else
          {
            return 0;
          }
        }
        else
        {
          // ClearAndAdd discards every row gathered so far in items, siblings and children
          // included, so the node becomes row 0 and no child rows are counted.
          position = (childCount = 0);
          action = filterAction;
          items.Clear();
          if (node.G2SY())
          {
            node.x2SP()?.Clear();
          }
        }
      }

      // The count includes the child rows already added, so callers get the size of the whole
      // subtree.
      int insertedCount = insert ? InsertNode(items, node, position) + childCount : 0;
      if (isMatch)
      {
        matchIndex = position;
      }
      else if (childMatchIndex != -1)
      {
        // A matching child's row is now one further down, because the node was inserted before it.
        // For a collapsed node, the node's own row stands for the match. Example: node at 3 and a
        // child match reported at 4 gives 5 when expanded, else 3.
        matchIndex = (expanded ? (childMatchIndex + 1) : position);
      }
      return insertedCount;
    }

    private void ResetPopulator()
    {
      DetachPopulator();
      populator = q2v0();
      populator.l2vu(OnPopulatorLoaded);
    }

    /// <summary>
    /// When the provider has a table for the item, it is given to the node via e2Sv and set to the
    /// node's level plus one, for example 1 under a level-0 node. A null table is passed back, and
    /// callers treat it as no children.
    /// </summary>
    private ValueTuple<t2D5, IEnumerable<ICompletionItem>> AttachTable(A2SM node, IEnumerable<ICompletionItem> children)
    {
      var table = dataProvider.GetTableForItem(node.Item);
      if (table != null)
      {
        node.e2Sv(table);
        table.y2Dk(GetLevel(node) + 1);
      }
      return new ValueTuple<t2D5, IEnumerable<ICompletionItem>>(table, children);
    }

    private ValueTuple<t2D5, IEnumerable<ICompletionItem>> LoadChildren(A2SM node)
    {
      var declarationModelListResult = dataProvider.GetChildren(node.Item);
      var enumerable = GetChildItems(declarationModelListResult);
      // An empty child sequence returns a tuple with a null table, so no table is attached.
      if (enumerable != null && !enumerable.Any())
      {
        return new ValueTuple<t2D5, IEnumerable<ICompletionItem>>();
      }
      return AttachTable(node, enumerable);
    }

    /// <summary>
    /// index is the node's position among its siblings. Only parentless N2CR nodes are added to the
    /// populator here; for nested ones, the callers that build children add the parent instead.
    /// </summary>
    private A2SM CreateNode(A2SM parent, ICompletionItem item, int index)
    {
      A2SM node = new A2SM(item, parent);
      node.I2Sc(dataProvider.NeedFilterChildren(item));
      node.e2Sw(index);
      node.Q2SQ(dataProvider.IsExpandedByDefault(item));
      A2SM result = node;
      if (parent == null && item is N2CR)
      {
        populator.Add(result);
      }
      return result;
    }

    /// <summary>
    /// Runs only for nodes with G2SY() true. Each child is wrapped in a node and filtered straight
    /// into items, with the running total and action carried through FilterChild. All children are
    /// stored with P2SB and the kept ones with a2S8. Without a table nothing is stored, and the
    /// result is (0, -1, SkipItem).
    /// </summary>
    private ValueTuple<int, int, FilterAction> FilterLoadedChildren(List<A2SM> items, A2SM node, bool expanded)
    {
      var valueTuple = node.G2SY() ? LoadChildren(node) : new ValueTuple<t2D5, IEnumerable<ICompletionItem>>();
      var table = valueTuple.Item1;
      if (table == null)
      {
        return new ValueTuple<int, int, FilterAction>(0, -1, FilterAction.SkipItem);
      }

      int totalCount = 0;
      int matchIndex = -1;
      FilterAction action = FilterAction.SkipItem;
      List<A2SM> children = new List<A2SM>();
      List<A2SM> filteredChildren = new List<A2SM>();
      foreach (ICompletionItem item in valueTuple.Item2)
      {
        if (item is N2CR)
        {
          // The parent, not the N2CR child, is registered with the populator.
          populator.Add(node);
        }

        A2SM child = CreateNode(node, item, children.Count);
        var result = FilterChild(items, child, expanded, filteredChildren, totalCount, action);
        totalCount = result.GetTotalCount();
        action = result.GetAction();
        int childMatchIndex = result.GetMatchIndex();
        if (childMatchIndex != -1)
        {
          // The last child that reports a match wins.
          matchIndex = childMatchIndex;
        }
        children.Add(child);
      }

      node.P2SB(children);
      node.a2S8(filteredChildren);

      return new ValueTuple<int, int, FilterAction>(totalCount, matchIndex, action);
    }

    /// <summary>
    /// Builds child nodes without filtering and returns them flattened in row order. Each child is
    /// followed by its descendants' rows when B2Sp() is true. Both child lists of node are set to
    /// all children.
    /// </summary>
    private List<A2SM> BuildChildren(A2SM node, IEnumerable<ICompletionItem> items)
    {
      var list = new List<A2SM>();
      var children = new List<A2SM>();
      foreach (ICompletionItem item in items)
      {
        if (item is N2CR)
        {
          populator.Add(node);
        }
        A2SM child = CreateNode(node, item, children.Count);
        list.Add(child);
        children.Add(child);
        if (child.B2Sp())
        {
          List<A2SM> descendants = GetExpandedDescendants(child);
          if (descendants != null)
          {
            list.AddRange(descendants);
          }
        }
      }
      node.a2S8(children);
      node.P2SB(children);
      return list;
    }

    private int RebuildVisibleItems(IList<A2SM> items)
    {
      // Reset because FilterItems counts it again for the new rows.
      skippedCount = 0;
      visibleItems = FilterItems(items, out int matchIndex);
      return matchIndex;
    }

    /// <summary>
    /// Returns the rows below node in display order, loading children first when r2S0() is null.
    /// Null means there is nothing to show. Expanded descendants are handled recursively through
    /// BuildChildren or FlattenChildren.
    /// </summary>
    private List<A2SM> GetExpandedDescendants(A2SM node)
    {
      List<A2SM> result;
      if (node.r2S0() == null)
      {
        var valueTuple = LoadChildren(node);
        var table = valueTuple.Item1;
        var enumerable = valueTuple.Item2;
        result = ((table == null) ? null : BuildChildren(node, enumerable));
      }
      else
      {
        result = node.x2SP() != null ? FlattenChildren(node) : null;
      }
      return result;
    }


    private IEnumerable<ICompletionItem> GetChildItems(DeclarationModelListResult listResult)
    {
      // This is a lazy sequence in which the N2CR item, if any, comes before the declarations.
      // Each enumeration creates new item objects.
      if (listResult.IncompleteInfo.IsIncomplete)
      {
        yield return new N2CR(listResult.IncompleteInfo);
      }

      foreach (var declaration in listResult.Result)
      {
        yield return new fkzI(declaration, Rkz4.C4sQ);
      }
    }

    /// <summary>
    /// Walks the x2SP() list of node, adding each entry and then, for entries with B2Sp() true,
    /// their own descendant rows.
    /// </summary>
    private List<A2SM> FlattenChildren(A2SM node)
    {
      var list = new List<A2SM>(node.x2SP().Count);
      foreach (A2SM item in node.x2SP())
      {
        list.Add(item);
        if (item.B2Sp())
        {
          List<A2SM> descendants = GetExpandedDescendants(item);
          if (descendants != null && descendants.Count > 0)
          {
            list.AddRange(descendants);
          }
        }
      }
      return list;
    }

    /// <summary>
    /// Builds a new row list from the nodes whose I2SD() is null, each with its subtree; other
    /// nodes in items are passed over. lastExpandedIndex receives the match index of the last such
    /// node that has one, or -1. The populator's C2vo runs after the pass, once every node
    /// registered during it has been added.
    /// </summary>
    private List<A2SM> FilterItems(IList<A2SM> items, out int lastExpandedIndex)
    {
      lastExpandedIndex = -1;
      var list = new List<A2SM>(items.Count);
      foreach (A2SM node in items)
      {
        if (node.I2SD() == null)
        {
          int matchIndex = FilterItem(list, node, insert: true).GetMatchIndex();
          if (matchIndex != -1)
          {
            lastExpandedIndex = matchIndex;
          }
        }
      }
      populator.C2vo(dataProvider);
      return list;
    }

    private int GetLevel(A2SM node)
    {
      // Level 0 when I2SD() is null; x2Nd and K2Nv compare rows by this value.
      return node.I2SD()?.v2Sa().E2Dx() ?? 0;
    }

    private int InsertVisibleItems(IEnumerable<A2SM> items, int index)
    {
      // Returns the growth of the list rather than a precomputed count, because items may be a
      // lazy sequence such as the Skip(1) result in N2Nn.
      int count = visibleItems.Count;
      visibleItems.InsertRange(index, items);
      return visibleItems.Count - count;
    }

    /// <summary>
    /// Descendant rows are added here only for nodes with G2SY() false. For the others, the filter
    /// pass has already placed the kept child rows after position. Returns 1 plus any added
    /// descendants.
    /// </summary>
    private int InsertNode(List<A2SM> items, A2SM node, int position)
    {
      int insertedCount = 1;
      items.Insert(position, node);
      if (node.B2Sp() && !node.G2SY())
      {
        List<A2SM> list = GetExpandedDescendants(node);
        if (list != null)
        {
          items.InsertRange(position + 1, list);
          insertedCount += list.Count;
        }
      }
      return insertedCount;
    }

    private void RaiseFilterApplied(string filterText, int matchIndex)
    {
      // The event carries the whole visible list, the filter's AfterFiltration value and the match
      // index.
      var args = new c2sI(filterText, visibleItems);
      args.C2s3(filter.AfterFiltration());
      args.N2sr(matchIndex);
      filterApplied?.Invoke(this, args);
    }
    /// <summary>
    /// Folds one child's result into the parent's running totals. AddItem appends the child and
    /// adds its rows. ClearAndAdd drops earlier kept siblings and resets the total to this child's
    /// rows, matching items.Clear in ApplyFilterAction. Any other action changes neither. The
    /// action only rises from SkipItem to AddItem here, while ClearAndAdd replaces it.
    /// </summary>
    private FilterResult FilterChild(List<A2SM> items, A2SM child, bool insert, List<A2SM> filteredChildren, int totalCount, FilterAction action)
    {
      var childResult = FilterItem(items, child, insert);
      int matchIndex = childResult.GetMatchIndex();
      int insertedCount = childResult.GetInsertedCount();
      FilterAction childAction = childResult.GetAction();
      if (childAction == FilterAction.AddItem)
      {
        filteredChildren.Add(child);
        totalCount += insertedCount;
        if (action == FilterAction.SkipItem)
        {
          action = FilterAction.AddItem;
        }
      }
      else if (childAction == FilterAction.ClearAndAdd)
      {
        filteredChildren.Clear();
        filteredChildren.Add(child);
        totalCount = insertedCount;
        action = childAction;
      }

      FilterResult result = new FilterResult();
      result.SetTotalCount(totalCount);
      result.SetAction(action);
      result.SetInsertedCount(insertedCount);
      result.SetMatchIndex(matchIndex);
      return result;
    }

    /// <summary>
    /// Re-filters the child nodes already stored in r2S0() and replaces the kept list via a2S8.
    /// Nodes with G2SY() false count as having no children.
    /// </summary>
    private ValueTuple<int, int, FilterAction> FilterExistingChildren(List<A2SM> items, A2SM node, bool expanded)
    {
      if (!node.G2SY())
      {
        return new ValueTuple<int, int, FilterAction>(0, -1, FilterAction.SkipItem);
      }
      int totalCount = 0;
      int matchIndex = -1;
      FilterAction action = FilterAction.SkipItem;
      var filteredChildren = new List<A2SM>();
      foreach (A2SM child in node.r2S0())
      {
        var result = FilterChild(items, child, expanded, filteredChildren, totalCount, action);
        totalCount = result.GetTotalCount();
        action = result.GetAction();
        int childMatchIndex = result.GetMatchIndex();
        if (childMatchIndex != -1)
        {
          matchIndex = childMatchIndex;
        }
      }

      node.a2S8(filteredChildren);
      return new ValueTuple<int, int, FilterAction>(totalCount, matchIndex, action);
    }
    /// <summary>
    /// Calls d2vv and unsubscribes OnPopulatorLoaded; the populator field itself stays set.
    /// </summary>
    private void DetachPopulator()
    {
      if (populator != null)
      {
        populator.d2vv();
        populator.Y2va(OnPopulatorLoaded);
      }
    }

    /// <summary>
    /// When the load came back empty and the first visible row holds an N2CR item, that row is
    /// removed and index 0 is recorded in the args, so listeners can drop the same row. The event
    /// is raised in every case.
    /// </summary>
    private void OnDeclarationsLoaded(Devart.SytaTor.DeclarationRepository.LoadUpResult loadResult)
    {
      var args = new d2Nh(loadResult);
      if (loadResult.IsEmpty)
      {
        if (visibleItems.Count > 0)
        {
          if (visibleItems[0].Item is N2CR)
          {
            args.L2Ns(0);
            visibleItems.RemoveAt(0);
          }
        }
      }

      declarationsLoaded?.Invoke(this, args);
    }

    /// <summary>
    /// All child lists are cleared and w2Ss(true) is set, so the following FilterItems pass
    /// rebuilds them from the provider. Only the rows change after that, and only when the node is
    /// visible and B2Sp() is true.
    /// </summary>
    private void ReloadNode(A2SM node)
    {
      node.w2Ss(true);
      node.r2S0().Clear();
      node.P2SB(null);
      node.x2SP().Clear();
      node.a2S8(null);

      int index = visibleItems.IndexOf(node);
      if (index < 0)
        return;

      if (!node.B2Sp())
        return;

      // The node's row and the one row after it are removed. The reported count is the net change,
      // inserted rows minus these two, and the event index points just past the node's new row.
      visibleItems.RemoveAt(index);
      visibleItems.RemoveAt(index);

      var list = FilterItems(new List<A2SM> { node }, out _);
      int insertedCount = InsertVisibleItems(list, index);
      var args = new v2Ng();
      args.l2N1(insertedCount - 2);
      args.R2Ni(++index);
      dataLoadedMore?.Invoke(this, args);
    }

    private void OnPopulatorLoaded(object sender, J2Nl e)
    {
      // A node whose r2S0() is null or empty only leads to DeclarationsLoaded with the load result
      // from e; otherwise its rows are rebuilt.
      if ((e.f2NK().r2S0() == null || e.f2NK().r2S0().Count == 0))
      {
        OnDeclarationsLoaded(e.p2NR());
        return;
      }

      ReloadNode(e.f2NK());
    }

    /// <summary>
    /// Holds the current filter text, which v2Nu compares new text against.
    /// </summary>
    private readonly Devart.SytaTor.ZalbeLia.TreeTableFilter filter = new Devart.SytaTor.ZalbeLia.TreeTableFilter();

    /// <summary>
    /// Null before q2Nw and after O2Nc.
    /// </summary>
    private K2W6 dataProvider;

    private y2NJ populator;

    /// <summary>
    /// Top-level nodes, which v2Nu filters when the filter cannot continue from visibleItems.
    /// </summary>
    private List<A2SM> rootItems = new List<A2SM>();

    /// <summary>
    /// Flattened rows in display order; the indexes used by the public methods and events refer to
    /// this list.
    /// </summary>
    private List<A2SM> visibleItems = new List<A2SM>();

    private int skippedCount;

    private CodeContexts codeContexts;

    /// <summary>
    /// Result holder for one FilterItem or FilterChild call; the callers set matchIndex to -1 when
    /// nothing matched.
    /// </summary>
    private class FilterResult
    {
      public int GetInsertedCount()
      {
        return insertedCount;
      }

      public void SetInsertedCount(int value)
      {
        insertedCount = value;
      }

      public int GetMatchIndex()
      {
        return matchIndex;
      }

      public void SetMatchIndex(int value)
      {
        matchIndex = value;
      }

      public int GetTotalCount()
      {
        return totalCount;
      }

      public void SetTotalCount(int value)
      {
        totalCount = value;
      }

      public FilterAction GetAction()
      {
        return action;
      }

      public void SetAction(FilterAction value)
      {
        action = value;
      }

      private int insertedCount;

      private int matchIndex;

      private int totalCount;

      private FilterAction action;
    }
  }
}
