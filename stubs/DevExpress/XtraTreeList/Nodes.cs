// Stand-in for DevExpress.XtraTreeList.Nodes and .Columns: the nodes of a TreeList (a value per column, children,
// expanded/visible/checked state) and its columns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList.Columns
{
  public class TreeListColumn
  {
    public TreeListOptionsColumnFilter OptionsFilter { get; } = new TreeListOptionsColumnFilter();

    public TreeListColumn()
    {
      Width = 75;
      VisibleIndex = -1;
      MinWidth = 20;
    }

    public string Name { get; set; }

    public string Caption { get; set; }

    public string FieldName { get; set; }

    /// <summary>The hint shown over the column's header.</summary>
    public string ToolTip { get; set; }

    /// <summary>How the column's values are formatted for display.</summary>
    public DevExpress.Utils.FormatInfo Format { get; } = new DevExpress.Utils.FormatInfo();

    public int Width { get; set; }

    public int MinWidth { get; set; }

    public int AbsoluteIndex
    {
      get { return TreeList == null ? -1 : TreeList.Columns.IndexOf(this); }
    }

    public int VisibleIndex { get; set; }

    /// <summary>The editor settings of the column's cells (whether their text is drawn as HTML).</summary>
    public DevExpress.XtraEditors.Repository.RepositoryItem ColumnEdit { get; set; }

    public bool Visible
    {
      get { return VisibleIndex >= 0; }
      set
      {
        if (value && VisibleIndex < 0)
          VisibleIndex = TreeList == null ? 0 : TreeList.Columns.NextVisibleIndex();
        else if (!value)
          VisibleIndex = -1;
      }
    }

    public SortOrder SortOrder { get; set; }

    /// <summary>The column's place among the sorted columns; -1 when the nodes are not sorted by it.</summary>
    public int SortIndex { get; set; } = -1;

    /// <summary>Whether the column sorts by its values, its display texts or a handler's order.</summary>
    public DevExpress.XtraGrid.ColumnSortMode SortMode { get; set; }

    public DevExpress.Utils.AppearanceObject AppearanceCell { get; } = new DevExpress.Utils.AppearanceObject();

    public DevExpress.Utils.AppearanceObject AppearanceHeader { get; } = new DevExpress.Utils.AppearanceObject();

    public TreeListColumnOptions OptionsColumn { get; } = new TreeListColumnOptions();

    public TreeList TreeList { get; internal set; }

    public object Tag { get; set; }
  }

  public class TreeListColumnOptions
  {
    public bool AllowMoveToCustomizationForm { get; set; }

    /// <summary>Whether the user may drag the column's header edge to resize it.</summary>
    public bool AllowSize { get; set; } = true;

    public bool AllowEdit { get; set; } = true;

    public bool AllowSort { get; set; } = true;

    public bool AllowMove { get; set; } = true;

    public bool AllowFocus { get; set; } = true;

    public bool ReadOnly { get; set; }
  }

  public class TreeListColumnCollection : CollectionBase
  {
    private readonly TreeList treeList;

    public TreeListColumnCollection(TreeList treeList)
    {
      this.treeList = treeList;
    }

    public TreeListColumn this[int index]
    {
      get { return (TreeListColumn)List[index]; }
    }

    public TreeListColumn this[string fieldName]
    {
      get { return InnerList.Cast<TreeListColumn>().FirstOrDefault(c => c.FieldName == fieldName || c.Name == fieldName); }
    }

    public TreeListColumn Add()
    {
      TreeListColumn column = new TreeListColumn();
      Add(column);
      column.Visible = true;
      return column;
    }

    public int Add(TreeListColumn column)
    {
      column.TreeList = treeList;
      int index = List.Add(column);
      treeList.OnColumnsChanged();
      return index;
    }

    public TreeListColumn AddField(string fieldName)
    {
      TreeListColumn column = Add();
      column.FieldName = fieldName;
      column.Caption = fieldName;
      return column;
    }

    public void AddRange(TreeListColumn[] columns)
    {
      foreach (TreeListColumn column in columns)
        Add(column);
    }

    public int IndexOf(TreeListColumn column)
    {
      return List.IndexOf(column);
    }

    public void Remove(TreeListColumn column)
    {
      List.Remove(column);
      treeList.OnColumnsChanged();
    }

    internal int NextVisibleIndex()
    {
      return InnerList.Cast<TreeListColumn>().Count(c => c.VisibleIndex >= 0);
    }

    internal TreeListColumn[] VisibleColumns
    {
      get
      {
        TreeListColumn[] visible = InnerList.Cast<TreeListColumn>().Where(c => c.VisibleIndex >= 0).OrderBy(c => c.VisibleIndex).ToArray();
        return visible.Length > 0 ? visible : InnerList.Cast<TreeListColumn>().Take(1).ToArray();
      }
    }
  }
}

namespace DevExpress.XtraTreeList.Nodes
{
  using DevExpress.XtraTreeList.Columns;

  public class TreeListNodes : IEnumerable<TreeListNode>, IEnumerable
  {
    private readonly List<TreeListNode> nodes = new List<TreeListNode>();
    private readonly TreeList treeList;
    private readonly TreeListNode parentNode;

    public TreeListNodes(TreeList treeList, TreeListNode parentNode)
    {
      this.treeList = treeList;
      this.parentNode = parentNode;
    }

    public TreeList TreeList
    {
      get { return treeList; }
    }

    public TreeListNode ParentNode
    {
      get { return parentNode; }
    }

    public int Count
    {
      get { return nodes.Count; }
    }

    public TreeListNode this[int index]
    {
      get { return nodes[index]; }
    }

    public TreeListNode FirstNode
    {
      get { return nodes.FirstOrDefault(); }
    }

    public TreeListNode LastNode
    {
      get { return nodes.LastOrDefault(); }
    }

    public int IndexOf(TreeListNode node)
    {
      return nodes.IndexOf(node);
    }

    public TreeListNode Add(object nodeData)
    {
      return treeList.AppendNode(nodeData, parentNode);
    }

    public void Remove(TreeListNode node)
    {
      treeList.DeleteNode(node);
    }

    public void RemoveAt(int index)
    {
      Remove(nodes[index]);
    }

    internal void MoveCore(TreeListNode node, int index)
    {
      if (!nodes.Remove(node))
        return;
      nodes.Insert(Math.Max(0, Math.Min(nodes.Count, index)), node);
    }

    public void Clear()
    {
      foreach (TreeListNode node in nodes.ToArray())
        treeList.DeleteNode(node);
    }

    internal void AddCore(TreeListNode node)
    {
      nodes.Add(node);
    }

    internal void RemoveCore(TreeListNode node)
    {
      nodes.Remove(node);
    }

    internal void Sort(Comparison<TreeListNode> comparison)
    {
      nodes.Sort(comparison);
    }

    public IEnumerator<TreeListNode> GetEnumerator()
    {
      return nodes.ToList().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }

  public class TreeListNode
  {
    private readonly Dictionary<TreeListColumn, object> values = new Dictionary<TreeListColumn, object>();
    private readonly List<object> unboundValues = new List<object>();
    private TreeListNodes nodes;
    private bool expanded;
    private bool visible = true;
    private CheckState checkState;

    public TreeListNode()
    {
      ImageIndex = -1;
      SelectImageIndex = -1;
      StateImageIndex = -1;
    }

    public TreeListNode(int id, TreeListNodes owner)
      : this()
    {
      Id = id;
      Owner = owner;
    }

    public int Id { get; internal set; }

    public TreeListNodes Owner { get; internal set; }

    public TreeList TreeList
    {
      get { return Owner == null ? null : Owner.TreeList; }
    }

    public TreeListNode ParentNode
    {
      get { return Owner == null ? null : Owner.ParentNode; }
    }

    public TreeListNodes Nodes
    {
      get { return nodes ?? (nodes = new TreeListNodes(TreeList, this)); }
    }

    private bool hasChildren;

    /// <summary>Whether the node has child nodes, or is marked as having some that are not loaded yet.</summary>
    public virtual bool HasChildren
    {
      get { return hasChildren || (nodes != null && nodes.Count > 0); }
      set { hasChildren = value; }
    }

    public int Level
    {
      get { return ParentNode == null ? 0 : ParentNode.Level + 1; }
    }

    public object Tag { get; set; }

    public int ImageIndex { get; set; }

    public int SelectImageIndex { get; set; }

    public int StateImageIndex { get; set; }

    public bool Expanded
    {
      get { return expanded; }
      set
      {
        if (expanded == value)
          return;
        expanded = value;
        if (TreeList != null)
          TreeList.OnNodeExpandedChanged(this);
      }
    }

    public bool Visible
    {
      get { return visible; }
      set
      {
        if (visible == value)
          return;
        visible = value;
        if (TreeList != null)
          TreeList.OnNodesChanged();
      }
    }

    public CheckState CheckState
    {
      get { return checkState; }
      set
      {
        checkState = value;
        if (TreeList != null)
          TreeList.Invalidate();
      }
    }

    public bool Checked
    {
      get { return checkState == CheckState.Checked; }
      set { CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
    }

    public bool Selected
    {
      get { return TreeList != null && TreeList.Selection.Contains(this); }
      set
      {
        if (TreeList == null || value == Selected)
          return;
        if (value)
          TreeList.Selection.Add(this);
        else
          TreeList.Selection.Remove(this);
      }
    }

    public bool Focused
    {
      get { return TreeList != null && TreeList.FocusedNode == this; }
    }

    public TreeListNode PrevNode
    {
      get { int i = Owner.IndexOf(this); return i > 0 ? Owner[i - 1] : null; }
    }

    public TreeListNode NextNode
    {
      get { int i = Owner.IndexOf(this); return i >= 0 && i < Owner.Count - 1 ? Owner[i + 1] : null; }
    }

    public TreeListNode FirstNode
    {
      get { return HasChildren ? nodes[0] : null; }
    }

    public TreeListNode LastNode
    {
      get { return HasChildren ? nodes[nodes.Count - 1] : null; }
    }

    /// <summary>The node shown below this one; null for the last shown node.</summary>
    public TreeListNode NextVisibleNode
    {
      get { return TreeList == null ? null : TreeList.GetNodeByVisibleIndex(TreeList.GetVisibleIndexByNode(this) + 1); }
    }

    /// <summary>The node shown above this one; null for the first shown node.</summary>
    public TreeListNode PrevVisibleNode
    {
      get { int index = TreeList == null ? -1 : TreeList.GetVisibleIndexByNode(this); return index > 0 ? TreeList.GetNodeByVisibleIndex(index - 1) : null; }
    }

    public object this[object columnId]
    {
      get { return GetValue(columnId); }
      set { SetValue(columnId, value); }
    }

    public object GetValue(object columnId)
    {
      TreeListColumn column = ResolveColumn(columnId);
      object value;
      if (column != null && values.TryGetValue(column, out value))
        return value;
      int index = columnId is int ? (int)columnId : (column == null ? -1 : column.AbsoluteIndex);
      return index >= 0 && index < unboundValues.Count ? unboundValues[index] : null;
    }

    public void SetValue(object columnId, object value)
    {
      TreeListColumn column = ResolveColumn(columnId);
      if (column != null)
        values[column] = value;
      else if (columnId is int)
      {
        int index = (int)columnId;
        while (unboundValues.Count <= index)
          unboundValues.Add(null);
        unboundValues[index] = value;
      }
      if (TreeList != null)
        TreeList.Invalidate();
    }

    public virtual string GetDisplayText(object columnId)
    {
      object value = GetValue(columnId);
      TreeListColumn column = columnId as TreeListColumn;
      if (column != null && column.Format.FormatType != DevExpress.Utils.FormatType.None)
        return column.Format.GetDisplayText(value);
      return value == null ? string.Empty : value.ToString();
    }

    public void ExpandAll()
    {
      Expanded = true;
      if (nodes != null)
        foreach (TreeListNode node in nodes)
          node.ExpandAll();
    }

    internal void SetData(object data)
    {
      object[] array = data as object[];
      if (array == null)
      {
        if (data != null)
          unboundValues.Add(data);
        return;
      }
      unboundValues.AddRange(array);
    }

    private TreeListColumn ResolveColumn(object columnId)
    {
      TreeList treeList = TreeList;
      if (treeList == null)
        return columnId as TreeListColumn;
      if (columnId is TreeListColumn)
        return (TreeListColumn)columnId;
      if (columnId is int)
      {
        int index = (int)columnId;
        return index >= 0 && index < treeList.Columns.Count ? treeList.Columns[index] : null;
      }
      string name = columnId as string;
      return name == null ? null : treeList.Columns[name];
    }
  }
}

namespace DevExpress.XtraTreeList.Nodes.Operations
{
  /// <summary>An operation run on each node of a tree list.</summary>
  public abstract class TreeListOperation
  {
    public abstract void Execute(TreeListNode node);

    public virtual bool NeedsVisitChildren(TreeListNode node)
    {
      return true;
    }
  }

  public class TreeListNodesIterator
  {
    private readonly TreeList treeList;

    public TreeListNodesIterator(TreeList treeList)
    {
      this.treeList = treeList;
    }

    public void DoOperation(Action<TreeListNode> operation)
    {
      Visit(treeList.Nodes, operation, null);
    }

    public void DoOperation(TreeListOperation operation)
    {
      Visit(treeList.Nodes, operation.Execute, operation);
    }

    public void DoLocalOperation(TreeListOperation operation, TreeListNodes nodes)
    {
      Visit(nodes, operation.Execute, operation);
    }

    private static void Visit(TreeListNodes nodes, Action<TreeListNode> action, TreeListOperation operation)
    {
      foreach (TreeListNode node in nodes)
      {
        action(node);
        if (node.HasChildren && (operation == null || operation.NeedsVisitChildren(node)))
          Visit(node.Nodes, action, operation);
      }
    }
  }
}
