// Stand-in for the DevExpress.XtraTreeList TreeList: a self-drawn tree with columns. It keeps nodes with a value per
// column, draws the visible rows (indent, expand glyph, check box, cell texts) through its painter, scrolls,
// focuses and selects nodes with mouse and keys, expands and collapses, and filters nodes by FindFilterText and
// the CustomRowFilter event.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;
using DevExpress.XtraTreeList.Painter;
using DevExpress.XtraTreeList.ViewInfo;

namespace DevExpress.XtraTreeList
{
  public enum LineStyle
  {
    None,
    Percent50,
    Dark,
    Solid,
    Light,
    Wide,
    Large
  }

  public class NodeEventArgs : EventArgs
  {
    public NodeEventArgs(TreeListNode node)
    {
      Node = node;
    }

    public TreeListNode Node { get; private set; }
  }

  public delegate void NodeEventHandler(object sender, NodeEventArgs e);

  public class CustomDrawNodeCellEventArgs : NodeEventArgs
  {
    public CustomDrawNodeCellEventArgs(TreeListNode node, TreeListColumn column, string cellText, Rectangle bounds, Graphics graphics, AppearanceObject appearance)
      : base(node)
    {
      Column = column;
      CellText = cellText;
      Bounds = bounds;
      Graphics = graphics;
      Appearance = appearance;
    }

    public TreeListColumn Column { get; private set; }

    /// <summary>The text to draw; a handler may replace it.</summary>
    public string CellText { get; set; }

    public Rectangle Bounds { get; private set; }

    public Graphics Graphics { get; private set; }

    public AppearanceObject Appearance { get; private set; }

    /// <summary>Set by a handler that drew the cell itself.</summary>
    public bool Handled { get; set; }

    private GraphicsCache cache;
    private DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo editViewInfo;

    /// <summary>Brushes and pens over the cell's graphics.</summary>
    public GraphicsCache Cache
    {
      get { return cache ?? (cache = new GraphicsCache(Graphics)); }
    }

    /// <summary>What the cell's editor would draw: the node's value in the column.</summary>
    public DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo EditViewInfo
    {
      get
      {
        if (editViewInfo == null)
        {
          editViewInfo = new DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo(Column == null ? null : Column.ColumnEdit);
          editViewInfo.EditValue = Column == null ? null : Node.GetValue(Column);
          editViewInfo.Bounds = Bounds;
        }
        return editViewInfo;
      }
    }
  }

  public class BeforeCollapseEventArgs : NodeEventArgs
  {
    public BeforeCollapseEventArgs(TreeListNode node)
      : base(node)
    {
      CanCollapse = true;
    }

    public bool CanCollapse { get; set; }
  }

  public delegate void BeforeCollapseEventHandler(object sender, BeforeCollapseEventArgs e);

  public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);

  /// <summary>A node's images to draw: the graphics, where its state and select images go, and whether the handler drew them.</summary>
  public class CustomDrawNodeImagesEventArgs : NodeEventArgs
  {
    public CustomDrawNodeImagesEventArgs(TreeListNode node, Graphics graphics, Point stateImageLocation, Point selectImageLocation) : base(node)
    {
      Graphics = graphics;
      StateImageLocation = stateImageLocation;
      SelectImageLocation = selectImageLocation;
    }

    public Graphics Graphics { get; private set; }

    public Point StateImageLocation { get; private set; }

    public Point SelectImageLocation { get; private set; }

    public bool Handled { get; set; }
  }

  public delegate void CustomDrawNodeImagesEventHandler(object sender, CustomDrawNodeImagesEventArgs e);

  public class BeforeFocusNodeEventArgs : NodeEventArgs
  {
    public BeforeFocusNodeEventArgs(TreeListNode node, TreeListNode oldNode)
      : base(node)
    {
      OldNode = oldNode;
      CanFocus = true;
    }

    public TreeListNode OldNode { get; private set; }

    public bool CanFocus { get; set; }
  }

  public delegate void BeforeFocusNodeEventHandler(object sender, BeforeFocusNodeEventArgs e);

  public class FocusedNodeChangedEventArgs : NodeEventArgs
  {
    public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node)
      : base(node)
    {
      OldNode = oldNode;
    }

    public TreeListNode OldNode { get; private set; }
  }

  public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

  public class BeforeExpandEventArgs : NodeEventArgs
  {
    public BeforeExpandEventArgs(TreeListNode node)
      : base(node)
    {
      CanExpand = true;
    }

    public bool CanExpand { get; set; }
  }

  public delegate void BeforeExpandEventHandler(object sender, BeforeExpandEventArgs e);

  /// <summary>Lets a handler decide whether a node shows while the tree list is filtered.</summary>
  public class CustomRowFilterEventArgs : NodeEventArgs
  {
    public CustomRowFilterEventArgs(TreeListNode node, bool visible)
      : base(node)
    {
      Visible = visible;
    }

    public bool Visible { get; set; }

    public bool Handled { get; set; }
  }

  public delegate void CustomRowFilterEventHandler(object sender, CustomRowFilterEventArgs e);

  public class GetCustomNodeCellStyleEventArgs : NodeEventArgs
  {
    public GetCustomNodeCellStyleEventArgs(TreeListNode node, TreeListColumn column, AppearanceObject appearance)
      : base(node)
    {
      Column = column;
      Appearance = appearance;
    }

    public TreeListColumn Column { get; private set; }

    public AppearanceObject Appearance { get; private set; }
  }

  public delegate void GetCustomNodeCellStyleEventHandler(object sender, GetCustomNodeCellStyleEventArgs e);

  /// <summary>The tree list's menu options: whether the column header menu may be shown.</summary>
  public class TreeListOptionsMenu
  {
    public bool EnableFooterMenu { get; set; }

    public bool EnableColumnMenu { get; set; } = true;

    public bool ShowExpandCollapseItems { get; set; } = true;
  }

  public enum DrawFocusRectStyle { None, CellFocus, RowFocus, RowFullFocus }

  public class TreeListOptionsView : DevExpress.Utils.Controls.BaseOptions
  {
    public DrawFocusRectStyle FocusRectStyle { get; set; } = DrawFocusRectStyle.CellFocus;

    public bool ShowColumns { get; set; } = true;

    public bool ShowIndicator { get; set; } = true;

    public bool ShowHorzLines { get; set; } = true;

    public bool ShowVertLines { get; set; } = true;

    public bool ShowRoot { get; set; } = true;

    public bool ShowButtons { get; set; } = true;

    public bool ShowCheckBoxes { get; set; }

    public bool ShowAutoFilterRow { get; set; }

    public bool ShowFocusedFrame { get; set; } = true;

    public bool ShowHierarchyIndentationLines { get; set; } = true;

    public bool ExpandButtonCentered { get; set; } = true;

    public bool EnableAppearanceEvenRow { get; set; }

    public bool EnableAppearanceOddRow { get; set; }

    public bool AutoWidth { get; set; } = true;
  }

  public class TreeListOptionsBehavior
  {
    public bool ImmediateEditor { get; set; }

    /// <summary>Whether a node's height follows its cells' text.</summary>
    public bool ResizeNodes { get; set; } = true;

    public bool MoveOnEdit { get; set; }

    public bool Editable { get; set; } = true;

    public bool AllowExpandOnDblClick { get; set; } = true;

    public bool EnableFiltering { get; set; }

    public bool AllowIncrementalSearch { get; set; }

    public bool AllowCopyToClipboard { get; set; } = true;

    /// <summary>Whether checking a node checks its children, and their states give the parent's.</summary>
    public bool AllowRecursiveNodeChecking { get; set; }

    public bool ReadOnly { get; set; }

    public bool AutoChangeParent { get; set; } = true;

    /// <summary>Whether a click on a selected node keeps the other selected nodes selected.</summary>
    public bool KeepSelectedOnClick { get; set; } = true;

    /// <summary>Whether a node is as tall as its cells' text needs (word-wrapped memo cells).</summary>
    public bool AutoNodeHeight { get; set; }
  }

  public class TreeListOptionsSelection
  {
    public bool MultiSelect { get; set; }

    public bool SelectNodesOnRightClick { get; set; }

    public bool EnableAppearanceFocusedCell { get; set; } = true;

    public bool EnableAppearanceFocusedRow { get; set; } = true;

    public bool InvertSelection { get; set; }
  }

  public class TreeListOptionsFind
  {
    public FindMode FindMode { get; set; }

    public bool AlwaysVisible { get; set; }

    public bool AllowFindPanel { get; set; }

    public bool HighlightFindResults { get; set; } = true;

    public int FindDelay { get; set; } = 1000;
  }

  public enum FilterMode
  {
    Default,
    Standard,
    Smart,
    Extended,
    ParentBranch,
    EntireBranch,
    Matches
  }

  public class TreeListOptionsFilter
  {
    public FilterMode FilterMode { get; set; }

    public bool AllowFilterEditor { get; set; } = true;
  }

  public class TreeListAppearanceCollection : BaseAppearanceCollection
  {
    public override void Assign(BaseAppearanceCollection source)
    {
      TreeListAppearanceCollection other = source as TreeListAppearanceCollection;
      if (other == null)
        return;
      Row.Assign(other.Row);
      FocusedRow.Assign(other.FocusedRow);
      SelectedRow.Assign(other.SelectedRow);
      HeaderPanel.Assign(other.HeaderPanel);
      Empty.Assign(other.Empty);
      TreeLine.Assign(other.TreeLine);
      FocusedCell.Assign(other.FocusedCell);
      HideSelectionRow.Assign(other.HideSelectionRow);
    }

    public AppearanceObject Row { get; } = new AppearanceObject();

    public AppearanceObject FocusedRow { get; } = new AppearanceObject();

    public AppearanceObject SelectedRow { get; } = new AppearanceObject();

    public AppearanceObject HeaderPanel { get; } = new AppearanceObject();

    public AppearanceObject Empty { get; } = new AppearanceObject();

    public AppearanceObject TreeLine { get; } = new AppearanceObject();

    public AppearanceObject FocusedCell { get; } = new AppearanceObject();

    public AppearanceObject HideSelectionRow { get; } = new AppearanceObject();
  }

  public class TreeListMultiSelection : List<TreeListNode>
  {
    public new void Add(TreeListNode node)
    {
      if (node != null && !Contains(node))
        base.Add(node);
    }

    public void Set(TreeListNode node)
    {
      Clear();
      Add(node);
    }

    public void Set(IEnumerable<TreeListNode> nodes)
    {
      Clear();
      foreach (TreeListNode node in nodes)
        Add(node);
    }
  }

  [ToolboxItem(true)]
  public class TreeList : Control, ISupportInitialize, DevExpress.XtraPrinting.IPrintable
  {
    /// <summary>A node object of a virtual tree: hands the tree its children and its cells' values, and takes an edited value.</summary>
    public interface IVirtualTreeListData
    {
      void VirtualTreeGetChildNodes(VirtualTreeGetChildNodesInfo info);

      void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info);

      void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info);
    }

    public TreeListOptionsLayout OptionsLayout { get; } = new TreeListOptionsLayout();

    public DevExpress.Utils.ToolTipController ToolTipController { get; set; }

    public object ColumnsImageList { get; set; }

    public event DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventHandler ValidatingEditor;

    public event CancelEventHandler ShowingEditor;

    /// <summary>Starts editing the focused node's name unless a ShowingEditor handler cancels it; the edited
    /// value goes to the ValidatingEditor handlers, which may change it, and then into the node's first cell.</summary>
    public void ShowEditor()
    {
      TreeListNode node = FocusedNode;
      if (node == null || Columns.Count == 0)
        return;
      var cancel = new CancelEventArgs();
      ShowingEditor?.Invoke(this, cancel);
      if (cancel.Cancel)
        return;
      var box = new System.Windows.Forms.TextBox { Text = Convert.ToString(node.GetValue(Columns[0])), Parent = this };
      ActiveEditor = box;
      box.Focus();
      box.Leave += delegate
      {
        var e = new DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventArgs(box.Text);
        ValidatingEditor?.Invoke(this, e);
        if (e.Valid)
          node.SetValue(Columns[0], e.Value);
        ActiveEditor = null;
        box.Dispose();
      };
    }

    /// <summary>The editor shown by ShowEditor while a cell is edited; null otherwise.</summary>
    public Control ActiveEditor { get; private set; }

    /// <summary>Ends the edit: the value goes through the ValidatingEditor handlers into the cell.</summary>
    public void CloseEditor()
    {
      if (ActiveEditor != null)
        Focus();
    }

    public void RefreshNode(TreeListNode node) => Invalidate();

    /// <summary>What lies at a point: the node there (none off the nodes) and whether the point is on its expand button.</summary>
    public TreeListHitInfo CalcHitInfo(Point point)
    {
      TreeListNode node = GetNodeAt(point);
      TreeListColumn hitColumn = null;
      TreeListColumn[] shown = columns.VisibleColumns;
      int x = 0;
      foreach (TreeListColumn column in shown)
      {
        int width = DevExpress.XtraTreeList.Painter.TreeListPainter.ColumnWidth(this, shown, column);
        if (node != null && point.X >= x && point.X < x + width)
          hitColumn = column;
        x += width;
      }
      return new TreeListHitInfo(node, hitColumn, node == null ? HitInfoType.None : node.HasChildren && point.X < GetImageLeft(node) ? HitInfoType.Button : HitInfoType.Cell);
    }

    /// <summary>The text a node's cell shows: its value, as the GetNodeDisplayValue handlers change it.</summary>
    internal string GetNodeDisplayText(TreeListColumn column, TreeListNode node)
    {
      string text = node.GetDisplayText(column);
      if (GetNodeDisplayValue != null)
      {
        var e = new GetNodeDisplayValueEventArgs(column, node, text);
        GetNodeDisplayValue(this, e);
        text = Convert.ToString(e.Value);
      }
      if (CustomColumnDisplayText == null)
        return text;
      var args = new CustomColumnDisplayTextEventArgs(column, node, node.GetValue(column), text);
      CustomColumnDisplayText(this, args);
      return args.DisplayText;
    }

    /// <summary>Raised for each cell's text: a handler may give the text itself.</summary>
    public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;

    /// <summary>Raised to compare two nodes by a sorted column whose sort mode is Custom.</summary>
    public event CustomColumnSortEventHandler CustomColumnSort;

    /// <summary>Builds the rows now, as a load that ended does.</summary>
    public void ForceInitialize()
    {
      OnNodesChanged();
    }

    /// <summary>Repaints the nodes (their check states and texts).</summary>
    public void InvalidateNodes()
    {
      Invalidate();
    }

    /// <summary>
    /// Sorts each node's children by the column of sort index 0: by their values' texts, or as the CustomColumnSort
    /// handlers say where the column's sort mode is Custom.
    /// </summary>
    private void SortNodes(TreeListNodes owner, TreeListColumn column)
    {
      owner.Sort((a, b) =>
      {
        int result = string.Compare(a.GetDisplayText(column), b.GetDisplayText(column), StringComparison.CurrentCulture);
        if (column.SortMode == DevExpress.XtraGrid.ColumnSortMode.Custom && CustomColumnSort != null)
        {
          var e = new CustomColumnSortEventArgs(column, a, b, result);
          CustomColumnSort(this, e);
          result = e.Result;
        }
        return column.SortOrder == SortOrder.Descending ? -result : result;
      });
      foreach (TreeListNode node in owner)
        SortNodes(node.Nodes, column);
    }

    private const int CheckSize = 13;
    private readonly TreeListColumnCollection columns;
    private readonly TreeListNodes nodes;
    private readonly TreeListMultiSelection selection = new TreeListMultiSelection();
    private readonly TreeListNodesIterator nodesIterator;
    private readonly VScrollBar scrollBar = new VScrollBar();
    private readonly TreeListAppearanceCollection appearance = new TreeListAppearanceCollection();
    private List<TreeListNode> visibleRows = new List<TreeListNode>();
    private TreeListNode focusedNode;
    private TreeListViewInfo viewInfo;
    private TreeListPainter painter;
    private int nextId;
    private int updateCount;
    private int topIndex;
    private string findFilterText = string.Empty;

    public event BeforeFocusNodeEventHandler BeforeFocusNode;

    public event NodeEventHandler AfterFocusNode;

    public event GetNodeDisplayValueEventHandler GetNodeDisplayValue;

    public event FocusedNodeChangedEventHandler FocusedNodeChanged;

    /// <summary>Raised before a cell's text is drawn: a handler may change the text or draw the cell itself.</summary>
    public event CustomDrawNodeCellEventHandler CustomDrawNodeCell;

    internal CustomDrawNodeCellEventArgs RaiseCustomDrawNodeCell(TreeListNode node, TreeListColumn column, string cellText, Rectangle bounds, Graphics graphics, AppearanceObject appearance)
    {
      CustomDrawNodeCellEventArgs e = new CustomDrawNodeCellEventArgs(node, column, cellText, bounds, graphics, appearance);
      if (CustomDrawNodeCell != null)
        CustomDrawNodeCell(this, e);
      return e;
    }

    public event BeforeExpandEventHandler BeforeExpand;

    public event NodeEventHandler AfterExpand;

    public event NodeEventHandler AfterCollapse;

    /// <summary>Raised before the user collapses a node: a handler may keep it expanded.</summary>
    public event BeforeCollapseEventHandler BeforeCollapse;

    /// <summary>Raised for each node as the nodes are filtered: a handler that sets the node's visibility itself sets Handled.</summary>
    public event FilterNodeEventHandler FilterNode;

    /// <summary>The width of a level of the tree's indentation.</summary>
    public int TreeLevelWidth { get; set; } = 18;

    private int Indent
    {
      get { return TreeLevelWidth; }
    }

    /// <summary>Reads the data source anew (its nodes are rebuilt).</summary>
    public void RefreshDataSource()
    {
      if (dataSource != null)
        DataSource = dataSource;
      else
        Invalidate();
    }

    /// <summary>The node whose KeyFieldName value is the key; without a key field, the node of that id.</summary>
    public TreeListNode FindNodeByKeyID(object keyID)
    {
      if (!string.IsNullOrEmpty(KeyFieldName))
        return FindNodeByFieldValue(KeyFieldName, keyID);
      return keyID is int ? FindNodeByID((int)keyID) : null;
    }

    public event NodeEventHandler AfterCheckNode;

    public event CustomRowFilterEventHandler CustomRowFilter;

    public event GetCustomNodeCellStyleEventHandler NodeCellStyle;

    public event EventHandler SelectionChanged;

    public TreeList()
    {
      columns = new TreeListColumnCollection(this);
      nodes = new TreeListNodes(this, null);
      nodesIterator = new TreeListNodesIterator(this);
      SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
      BackColor = SystemColors.Window;
      scrollBar.Dock = DockStyle.Right;
      scrollBar.Visible = false;
      scrollBar.ValueChanged += delegate
      {
        topIndex = scrollBar.Value;
        Invalidate();
      };
      Controls.Add(scrollBar);
      TreeLineStyle = LineStyle.Percent50;
    }

    public bool IsPrintingAvailable
    {
      get { return columns.VisibleColumns.Length > 0; }
    }

    /// <summary>Prints the shown columns of every node, a child under its parent with its first cell indented.</summary>
    public void CreateArea(string areaName, DevExpress.XtraPrinting.BrickGraphics graph)
    {
      TreeListColumn[] shown = columns.VisibleColumns;
      List<IList<string>> rows = new List<IList<string>>();
      AddPrintRows(nodes, 0, shown, rows);
      DevExpress.XtraPrinting.TablePrinter.Print(graph, shown.Select(c => c.Caption ?? c.FieldName).ToList(), rows);
    }

    private static void AddPrintRows(TreeListNodes level, int depth, TreeListColumn[] shown, List<IList<string>> rows)
    {
      foreach (TreeListNode node in level)
      {
        List<string> row = shown.Select(c => node.GetDisplayText(c)).ToList();
        if (row.Count > 0)
          row[0] = new string(' ', depth * 2) + row[0];
        rows.Add(row);
        AddPrintRows(node.Nodes, depth + 1, shown, rows);
      }
    }

    public TreeListColumnCollection Columns
    {
      get { return columns; }
    }

    private object dataSource;

    /// <summary>
    /// The table the nodes are made from: one node a row, holding the row's values in the order of
    /// the table's columns (the order PopulateColumns adds columns in) and the row as its data
    /// record; a row whose ParentFieldName value is another row's KeyFieldName value is that row's
    /// child. A TreeList.IVirtualTreeListData source gives its child objects as nodes instead. Setting another source
    /// rebuilds the nodes.
    /// </summary>
    public object DataSource
    {
      get { return dataSource; }
      set
      {
        dataSource = value;
        BeginUpdate();
        try
        {
          nodes.Clear();
          System.Data.DataTable table = value as System.Data.DataTable ?? (value is System.Data.DataView ? ((System.Data.DataView)value).Table : null);
          if (table != null)
            BindRows(table);
          else if (value is IVirtualTreeListData)
            AppendVirtualNodes((IVirtualTreeListData)value, null);
        }
        finally
        {
          EndUpdate();
        }
      }
    }

    /// <summary>A virtual source's child objects as nodes (each one's record), their cells asked of them, and their children below them.</summary>
    private void AppendVirtualNodes(IVirtualTreeListData data, TreeListNode parent)
    {
      VirtualTreeGetChildNodesInfo info = new VirtualTreeGetChildNodesInfo(data);
      data.VirtualTreeGetChildNodes(info);
      foreach (object child in info.Children ?? new object[0])
      {
        IVirtualTreeListData childData = child as IVirtualTreeListData;
        object[] cells = columns.Cast<TreeListColumn>().Select(column =>
        {
          VirtualTreeGetCellValueInfo cell = new VirtualTreeGetCellValueInfo(child, column);
          if (childData != null)
            childData.VirtualTreeGetCellValue(cell);
          return cell.CellData;
        }).ToArray();
        TreeListNode node = AppendNode(cells, parent, child);
        if (childData != null)
          AppendVirtualNodes(childData, node);
      }
    }

    private void BindRows(System.Data.DataTable table)
    {
      bool hierarchy = !string.IsNullOrEmpty(KeyFieldName) && !string.IsNullOrEmpty(ParentFieldName)
        && table.Columns.Contains(KeyFieldName) && table.Columns.Contains(ParentFieldName);
      HashSet<object> keys = new HashSet<object>();
      Dictionary<object, List<System.Data.DataRow>> children = new Dictionary<object, List<System.Data.DataRow>>();
      List<System.Data.DataRow> roots = new List<System.Data.DataRow>();
      if (hierarchy)
        foreach (System.Data.DataRow row in table.Rows)
          keys.Add(row[KeyFieldName]);
      foreach (System.Data.DataRow row in table.Rows)
      {
        object parent = hierarchy ? row[ParentFieldName] : null;
        if (parent == null || parent == DBNull.Value || !keys.Contains(parent) || object.Equals(parent, row[KeyFieldName]))
        {
          roots.Add(row);
          continue;
        }
        List<System.Data.DataRow> list;
        if (!children.TryGetValue(parent, out list))
          children[parent] = list = new List<System.Data.DataRow>();
        list.Add(row);
      }
      foreach (System.Data.DataRow row in roots)
        AppendRow(row, null, hierarchy, children);
    }

    private void AppendRow(System.Data.DataRow row, TreeListNode parent, bool hierarchy, Dictionary<object, List<System.Data.DataRow>> children)
    {
      TreeListNode node = AppendNode(row.ItemArray, parent, row);
      List<System.Data.DataRow> list;
      if (hierarchy && children.TryGetValue(row[KeyFieldName], out list))
      {
        children.Remove(row[KeyFieldName]);
        foreach (System.Data.DataRow child in list)
          AppendRow(child, node, hierarchy, children);
      }
    }

    /// <summary>Replaces the columns by one visible column a field of the data source table.</summary>
    public void PopulateColumns()
    {
      System.Data.DataTable table = dataSource as System.Data.DataTable ?? (dataSource is System.Data.DataView ? ((System.Data.DataView)dataSource).Table : null);
      if (table == null)
        return;
      BeginUpdate();
      try
      {
        columns.Clear();
        foreach (System.Data.DataColumn dataColumn in table.Columns)
        {
          TreeListColumn column = columns.AddField(dataColumn.ColumnName);
          column.Caption = dataColumn.Caption;
          column.VisibleIndex = dataColumn.Ordinal;
        }
      }
      finally
      {
        EndUpdate();
      }
    }

    /// <summary>Widens or narrows each visible column to its caption and the texts of its cells.</summary>
    public void BestFitColumns()
    {
      List<TreeListNode> all = new List<TreeListNode>();
      NodesIterator.DoOperation(node => all.Add(node));
      using (Graphics graphics = CreateGraphics())
        foreach (TreeListColumn column in columns.VisibleColumns)
        {
          int width = TextRenderer.MeasureText(graphics, column.Caption ?? column.FieldName ?? string.Empty, Font).Width;
          foreach (TreeListNode node in all)
          {
            int indent = column.VisibleIndex == 0 ? Indent * (node.Level + 1) : 0;
            width = Math.Max(width, indent + TextRenderer.MeasureText(graphics, node.GetDisplayText(column), Font).Width);
          }
          column.Width = Math.Max(column.MinWidth, width + 8);
        }
      Invalidate();
    }

    public TreeListNodes Nodes
    {
      get { return nodes; }
    }

    public TreeListMultiSelection Selection
    {
      get { return selection; }
    }

    public TreeListNodesIterator NodesIterator
    {
      get { return nodesIterator; }
    }

    public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();

    /// <summary>Whether a disabled tree is drawn greyed; the tree is drawn the same either way.</summary>
    public bool UseDisabledStatePainter { get; set; } = true;

    public TreeListOptionsMenu OptionsMenu { get; } = new TreeListOptionsMenu();

    public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();

    public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();

    public TreeListOptionsFind OptionsFind { get; } = new TreeListOptionsFind();

    public TreeListOptionsFilter OptionsFilter { get; } = new TreeListOptionsFilter();

    public TreeListAppearanceCollection Appearance
    {
      get { return appearance; }
    }

    public LineStyle TreeLineStyle { get; set; }

    public object StateImageList { get; set; }

    public object SelectImageList { get; set; }

    public DevExpress.XtraEditors.Controls.BorderStyles BorderStyle { get; set; }

    public string KeyFieldName { get; set; }

    public string ParentFieldName { get; set; }

    public TreeListViewInfo ViewInfo
    {
      get { return viewInfo ?? (viewInfo = new TreeListViewInfo(this)); }
    }

    internal TreeListPainter Painter
    {
      get { return painter ?? (painter = CreatePainter()); }
    }

    protected virtual TreeListPainter CreatePainter()
    {
      return new TreeListPainter();
    }

    public int VisibleNodesCount
    {
      get { return visibleRows.Count; }
    }

    internal IList<TreeListNode> VisibleRows
    {
      get { return visibleRows; }
    }

    public int TopVisibleNodeIndex
    {
      get { return topIndex; }
      set
      {
        topIndex = Math.Max(0, Math.Min(value, Math.Max(0, visibleRows.Count - VisibleRowCount)));
        if (scrollBar.Visible && topIndex <= scrollBar.Maximum)
          scrollBar.Value = topIndex;
        Invalidate();
      }
    }

    internal int VisibleRowCount
    {
      get { return Math.Max(1, (ClientSize.Height - ViewInfo.ColumnPanelHeight) / ViewInfo.RowHeight); }
    }

    public TreeListNode FocusedNode
    {
      get { return focusedNode; }
      set { SetFocusedNode(value); }
    }

    public TreeListColumn FocusedColumn { get; set; }

    /// <summary>Shows only the nodes whose text contains the text (with their parents).</summary>
    public string FindFilterText
    {
      get { return findFilterText; }
      set
      {
        findFilterText = value ?? string.Empty;
        FilterNodes();
      }
    }

    public bool IsLockUpdate
    {
      get { return updateCount > 0; }
    }

    public void BeginUpdate()
    {
      updateCount++;
    }

    public void EndUpdate()
    {
      if (updateCount > 0 && --updateCount == 0)
        OnNodesChanged();
    }

    public void BeginUnboundLoad()
    {
      BeginUpdate();
    }

    public void EndUnboundLoad()
    {
      EndUpdate();
    }

    public void BeginInit()
    {
      BeginUpdate();
    }

    public void EndInit()
    {
      EndUpdate();
    }

    public TreeListNode AppendNode(object nodeData, int parentNodeId)
    {
      return AppendNode(nodeData, parentNodeId < 0 ? null : FindNodeByID(parentNodeId));
    }

    public TreeListNode AppendNode(object nodeData, int parentNodeId, object tag)
    {
      TreeListNode node = AppendNode(nodeData, parentNodeId);
      node.Tag = tag;
      return node;
    }

    public TreeListNode AppendNode(object nodeData, TreeListNode parentNode)
    {
      return AppendNode(nodeData, parentNode, null);
    }

    /// <summary>Adds a node with the values and the tag under the parent (null: at the top); the tag reaches CreateNode.</summary>
    public TreeListNode AppendNode(object nodeData, TreeListNode parentNode, object tag)
    {
      TreeListNodes owner = parentNode == null ? nodes : parentNode.Nodes;
      TreeListNode node = CreateNode(nextId++, owner, tag);
      node.Id = nextId - 1;
      node.Owner = owner;
      node.SetData(nodeData);
      if (tag != null)
        node.Tag = tag;
      owner.AddCore(node);
      OnNodesChanged();
      return node;
    }

    /// <summary>The editors the columns use (ColumnEdit), kept with the tree list.</summary>
    public DevExpress.XtraGrid.RepositoryItemCollection RepositoryItems { get; } = new DevExpress.XtraGrid.RepositoryItemCollection();

    /// <summary>Raised before a node is made: a handler may make it itself.</summary>
    public event CreateCustomNodeEventHandler CreateCustomNode;

    protected virtual void RaiseCreateCustomNode(CreateCustomNodeEventArgs e)
    {
      if (CreateCustomNode != null)
        CreateCustomNode(this, e);
    }

    /// <summary>Moves the node to the index among its siblings.</summary>
    public void SetNodeIndex(TreeListNode node, int index)
    {
      if (node == null || node.Owner == null)
        return;
      node.Owner.MoveCore(node, index);
      OnNodesChanged();
    }

    protected virtual TreeListNode CreateNode(int nodeId, TreeListNodes owner, object tag)
    {
      return new TreeListNode(nodeId, owner);
    }

    public void DeleteNode(TreeListNode node)
    {
      if (node == null || node.Owner == null)
        return;
      node.Owner.RemoveCore(node);
      selection.Remove(node);
      if (focusedNode != null && (focusedNode == node || IsAncestor(node, focusedNode)))
        SetFocusedNode(null);
      OnNodesChanged();
    }

    public void ClearNodes()
    {
      BeginUpdate();
      try
      {
        nodes.Clear();
      }
      finally
      {
        EndUpdate();
      }
    }

    /// <summary>The nodes checked, at any level, in display order.</summary>
    public List<TreeListNode> GetAllCheckedNodes()
    {
      List<TreeListNode> nodes = new List<TreeListNode>();
      NodesIterator.DoOperation(node => { if (node.Checked) nodes.Add(node); });
      return nodes;
    }

    /// <summary>The number of nodes at all levels.</summary>
    public int AllNodesCount
    {
      get
      {
        int count = 0;
        NodesIterator.DoOperation(node => count++);
        return count;
      }
    }

    /// <summary>Checks every node.</summary>
    public void CheckAll()
    {
      NodesIterator.DoOperation(node => node.Checked = true);
      Invalidate();
    }

    /// <summary>Clears the check of every node.</summary>
    public void UncheckAll()
    {
      NodesIterator.DoOperation(node => node.Checked = false);
      Invalidate();
    }

    /// <summary>Sets the node's check state without raising the check events.</summary>
    public void SetNodeCheckState(TreeListNode node, CheckState state)
    {
      if (node == null)
        return;
      node.CheckState = state;
      Invalidate();
    }

    public TreeListNode FindNodeByID(int id)
    {
      TreeListNode found = null;
      nodesIterator.DoOperation(n =>
      {
        if (found == null && n.Id == id)
          found = n;
      });
      return found;
    }

    public TreeListNode FindNodeByFieldValue(string fieldName, object value)
    {
      TreeListNode found = null;
      nodesIterator.DoOperation(n =>
      {
        if (found == null && Equals(n.GetValue(fieldName), value))
          found = n;
      });
      return found;
    }

    public void ExpandAll()
    {
      BeginUpdate();
      try
      {
        nodesIterator.DoOperation(n => n.Expanded = true);
      }
      finally
      {
        EndUpdate();
      }
    }

    public void CollapseAll()
    {
      BeginUpdate();
      try
      {
        nodesIterator.DoOperation(n => n.Expanded = false);
      }
      finally
      {
        EndUpdate();
      }
    }

    public void MakeNodeVisible(TreeListNode node)
    {
      if (node == null)
        return;
      for (TreeListNode parent = node.ParentNode; parent != null; parent = parent.ParentNode)
        parent.Expanded = true;
      int index = visibleRows.IndexOf(node);
      if (index < 0)
        return;
      if (index < topIndex)
        TopVisibleNodeIndex = index;
      else if (index >= topIndex + VisibleRowCount)
        TopVisibleNodeIndex = index - VisibleRowCount + 1;
    }

    public int GetVisibleIndexByNode(TreeListNode node)
    {
      return visibleRows.IndexOf(node);
    }

    public TreeListNode GetNodeByVisibleIndex(int index)
    {
      return index >= 0 && index < visibleRows.Count ? visibleRows[index] : null;
    }

    public TreeListNode GetNodeAt(int x, int y)
    {
      return GetNodeAt(new Point(x, y));
    }

    public TreeListNode GetNodeAt(Point point)
    {
      int row = (point.Y - ViewInfo.ColumnPanelHeight) / ViewInfo.RowHeight;
      if (point.Y < ViewInfo.ColumnPanelHeight)
        return null;
      return GetNodeByVisibleIndex(topIndex + row);
    }

    public object GetDataRecordByNode(TreeListNode node)
    {
      return node == null ? null : node.Tag;
    }

    /// <summary>Re-applies the find text and CustomRowFilter to every node.</summary>
    public virtual void FilterNodes()
    {
      BeginUpdate();
      try
      {
        foreach (TreeListNode node in nodes)
          FilterNodeCore(node);
      }
      finally
      {
        EndUpdate();
      }
    }

    private bool FilterNodeCore(TreeListNode node)
    {
      bool childVisible = false;
      if (node.HasChildren)
        foreach (TreeListNode child in node.Nodes)
          childVisible |= FilterNodeCore(child);
      if (FilterNode != null)
      {
        FilterNodeEventArgs filter = new FilterNodeEventArgs(node);
        FilterNode(this, filter);
        if (filter.Handled)
          return node.Visible;
      }
      bool matches = findFilterText.Length == 0 || columns.VisibleColumns.Any(c => node.GetDisplayText(c).IndexOf(findFilterText, StringComparison.CurrentCultureIgnoreCase) >= 0);
      CustomRowFilterEventArgs e = new CustomRowFilterEventArgs(node, matches || childVisible);
      if (CustomRowFilter != null)
        CustomRowFilter(this, e);
      node.Visible = e.Visible;
      if (childVisible && findFilterText.Length > 0)
        node.Expanded = true;
      return e.Visible;
    }

    protected virtual DevExpress.Accessibility.IAccessibleGridRow CreateAccessibleDataRow(int rowHandle)
    {
      return new DevExpress.XtraTreeList.Accessibility.TreeListAccessibleDataRow(this, rowHandle);
    }

    internal void OnColumnsChanged()
    {
      Invalidate();
    }

    internal void OnNodeExpandedChanged(TreeListNode node)
    {
      if (node.Expanded)
      {
        if (AfterExpand != null)
          AfterExpand(this, new NodeEventArgs(node));
      }
      else if (AfterCollapse != null)
        AfterCollapse(this, new NodeEventArgs(node));
      OnNodesChanged();
    }

    internal void OnNodesChanged()
    {
      if (updateCount > 0)
        return;
      TreeListColumn sorted = columns.Cast<TreeListColumn>().FirstOrDefault(c => c.SortIndex == 0);
      if (sorted != null)
        SortNodes(nodes, sorted);
      List<TreeListNode> rows = new List<TreeListNode>();
      CollectRows(nodes, rows);
      visibleRows = rows;
      int max = Math.Max(0, rows.Count - VisibleRowCount);
      scrollBar.Visible = max > 0;
      scrollBar.Minimum = 0;
      scrollBar.LargeChange = VisibleRowCount;
      scrollBar.Maximum = max + scrollBar.LargeChange - 1;
      if (topIndex > max)
        topIndex = max;
      if (focusedNode != null && !rows.Contains(focusedNode) && !IsInTree(focusedNode))
        SetFocusedNode(null);
      Invalidate();
    }

    private bool IsInTree(TreeListNode node)
    {
      return node.Owner != null && node.Owner.IndexOf(node) >= 0 && (node.ParentNode == null || IsInTree(node.ParentNode));
    }

    private static bool IsAncestor(TreeListNode ancestor, TreeListNode node)
    {
      for (TreeListNode parent = node.ParentNode; parent != null; parent = parent.ParentNode)
        if (parent == ancestor)
          return true;
      return false;
    }

    private static void CollectRows(TreeListNodes owner, List<TreeListNode> rows)
    {
      foreach (TreeListNode node in owner)
      {
        if (!node.Visible)
          continue;
        rows.Add(node);
        if (node.Expanded && node.HasChildren)
          CollectRows(node.Nodes, rows);
      }
    }

    public void SetFocusedNode(TreeListNode node)
    {
      if (node == focusedNode)
        return;
      bool canFocus = true;
      RaiseBeforeFocusNode(focusedNode, node, ref canFocus);
      if (!canFocus)
        return;
      TreeListNode old = focusedNode;
      focusedNode = node;
      if (node == null || !selection.Contains(node)) // a node focused among the selected ones keeps the selection
      {
        selection.Clear();
        if (node != null)
          selection.Add(node);
      }
      MakeNodeVisible(node);
      Invalidate();
      RaiseFocusedNodeChanged(old, node);
      if (AfterFocusNode != null)
        AfterFocusNode(this, new NodeEventArgs(node));
      if (SelectionChanged != null)
        SelectionChanged(this, EventArgs.Empty);
    }

    /// <summary>Asks BeforeFocusNode whether newNode may take the focus.</summary>
    protected virtual void RaiseBeforeFocusNode(TreeListNode oldNode, TreeListNode newNode, ref bool canFocus)
    {
      BeforeFocusNodeEventArgs before = new BeforeFocusNodeEventArgs(newNode, oldNode);
      before.CanFocus = canFocus;
      if (BeforeFocusNode != null)
        BeforeFocusNode(this, before);
      canFocus = before.CanFocus;
    }

    /// <summary>Tells FocusedNodeChanged that the focus moved from oldNode to newNode.</summary>
    protected virtual void RaiseFocusedNodeChanged(TreeListNode oldNode, TreeListNode newNode)
    {
      if (FocusedNodeChanged != null)
        FocusedNodeChanged(this, new FocusedNodeChangedEventArgs(oldNode, newNode));
    }

    internal int IndentOf(TreeListNode node)
    {
      return (node.Level + (OptionsView.ShowRoot ? 1 : 0)) * Indent + (OptionsView.ShowIndicator ? 4 : 0);
    }

    internal Rectangle GetRowBounds(int visibleIndex)
    {
      int width = ClientSize.Width - (scrollBar.Visible ? scrollBar.Width : 0);
      return new Rectangle(0, ViewInfo.ColumnPanelHeight + (visibleIndex - topIndex) * ViewInfo.RowHeight, width, ViewInfo.RowHeight);
    }

    internal Rectangle GetExpandButtonBounds(TreeListNode node, Rectangle row)
    {
      int x = IndentOf(node) - Indent;
      return new Rectangle(x + (Indent - 9) / 2, row.Y + (row.Height - 9) / 2, 9, 9);
    }

    internal Rectangle GetCheckBounds(TreeListNode node, Rectangle row)
    {
      return new Rectangle(IndentOf(node) + 1, row.Y + (row.Height - CheckSize) / 2, CheckSize, CheckSize);
    }

    internal int GetTextLeft(TreeListNode node)
    {
      return GetImageLeft(node) + (SelectImageList is ImageList ? ((ImageList)SelectImageList).ImageSize.Width + 2 : 0);
    }

    internal int GetImageLeft(TreeListNode node)
    {
      return IndentOf(node) + (OptionsView.ShowCheckBoxes ? CheckSize + 4 : 2);
    }

    /// <summary>Raised before a node's image is drawn: a handler may choose the image the node shows.</summary>
    public event GetSelectImageEventHandler GetSelectImage;

    /// <summary>The index in SelectImageList of the image a node shows: its own, or the one GetSelectImage chooses.</summary>
    internal int GetNodeSelectImageIndex(TreeListNode node)
    {
      GetSelectImageEventArgs e = new GetSelectImageEventArgs(node);
      e.NodeImageIndex = node == FocusedNode ? node.SelectImageIndex : node.ImageIndex;
      if (GetSelectImage != null)
        GetSelectImage(this, e);
      return e.NodeImageIndex;
    }

    /// <summary>Raised for a node's state image: a handler may choose the image in StateImageList the node shows.</summary>
    public event GetStateImageEventHandler GetStateImage;

    /// <summary>Raised where a node's state image is drawn, for a handler to draw it itself (Handled); the stand-in draws no state images, so it is not raised.</summary>
    public event CustomDrawNodeImagesEventHandler CustomDrawNodeImages;

    /// <summary>The index in StateImageList of a node's state image: its own, or the one GetStateImage chooses.</summary>
    internal int GetNodeStateImageIndex(TreeListNode node)
    {
      GetStateImageEventArgs e = new GetStateImageEventArgs(node);
      e.NodeImageIndex = node.StateImageIndex;
      if (GetStateImage != null)
        GetStateImage(this, e);
      return e.NodeImageIndex;
    }

    internal AppearanceObject GetCellAppearance(TreeListNode node, TreeListColumn column)
    {
      AppearanceObject result = new AppearanceObject();
      result.Assign(appearance.Row);
      if (NodeCellStyle != null)
        NodeCellStyle(this, new GetCustomNodeCellStyleEventArgs(node, column, result));
      return result;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      ViewInfo.CalcViewInfo();
      Painter.Draw(ViewInfo, new GraphicsCache(e));
    }

    protected override void OnResize(EventArgs e)
    {
      base.OnResize(e);
      OnNodesChanged();
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      Focus();
      TreeListNode node = GetNodeAt(e.Location);
      if (node == null)
        return;
      Rectangle row = GetRowBounds(visibleRows.IndexOf(node));
      if (node.HasChildren && GetExpandButtonBounds(node, row).Contains(e.Location))
      {
        ToggleExpanded(node);
        return;
      }
      if (OptionsView.ShowCheckBoxes && GetCheckBounds(node, row).Contains(e.Location))
      {
        node.Checked = !node.Checked;
        if (AfterCheckNode != null)
          AfterCheckNode(this, new NodeEventArgs(node));
      }
      SetFocusedNode(node);
    }

    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
      base.OnMouseDoubleClick(e);
      TreeListNode node = GetNodeAt(e.Location);
      if (node != null && node.HasChildren && OptionsBehavior.AllowExpandOnDblClick)
        ToggleExpanded(node);
    }

    protected override void OnMouseWheel(MouseEventArgs e)
    {
      base.OnMouseWheel(e);
      TopVisibleNodeIndex = topIndex - Math.Sign(e.Delta) * 3;
    }

    private void ToggleExpanded(TreeListNode node)
    {
      if (!node.Expanded)
      {
        BeforeExpandEventArgs before = new BeforeExpandEventArgs(node);
        if (BeforeExpand != null)
          BeforeExpand(this, before);
        if (!before.CanExpand)
          return;
      }
      else if (BeforeCollapse != null)
      {
        BeforeCollapseEventArgs before = new BeforeCollapseEventArgs(node);
        BeforeCollapse(this, before);
        if (!before.CanCollapse)
          return;
      }
      node.Expanded = !node.Expanded;
    }

    protected override bool IsInputKey(Keys keyData)
    {
      switch (keyData & Keys.KeyCode)
      {
        case Keys.Up:
        case Keys.Down:
        case Keys.Left:
        case Keys.Right:
        case Keys.Home:
        case Keys.End:
        case Keys.PageUp:
        case Keys.PageDown:
          return true;
      }
      return base.IsInputKey(keyData);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);
      if (e.Handled || visibleRows.Count == 0)
        return;
      int index = focusedNode == null ? -1 : visibleRows.IndexOf(focusedNode);
      switch (e.KeyCode)
      {
        case Keys.Up:
          index = Math.Max(0, index - 1);
          break;
        case Keys.Down:
          index = Math.Min(visibleRows.Count - 1, index + 1);
          break;
        case Keys.Home:
          index = 0;
          break;
        case Keys.End:
          index = visibleRows.Count - 1;
          break;
        case Keys.PageUp:
          index = Math.Max(0, index - VisibleRowCount);
          break;
        case Keys.PageDown:
          index = Math.Min(visibleRows.Count - 1, index + VisibleRowCount);
          break;
        case Keys.Right:
        case Keys.Add:
          if (focusedNode != null && focusedNode.HasChildren && !focusedNode.Expanded)
            ToggleExpanded(focusedNode);
          return;
        case Keys.Left:
        case Keys.Subtract:
          if (focusedNode != null && focusedNode.Expanded)
            ToggleExpanded(focusedNode);
          else if (focusedNode != null && focusedNode.ParentNode != null)
            SetFocusedNode(focusedNode.ParentNode);
          return;
        case Keys.Space:
          if (focusedNode != null && OptionsView.ShowCheckBoxes)
          {
            focusedNode.Checked = !focusedNode.Checked;
            if (AfterCheckNode != null)
              AfterCheckNode(this, new NodeEventArgs(focusedNode));
          }
          return;
        default:
          return;
      }
      SetFocusedNode(visibleRows[index]);
      e.Handled = true;
    }

    protected override void OnGotFocus(EventArgs e)
    {
      base.OnGotFocus(e);
      Invalidate();
    }

    protected override void OnLostFocus(EventArgs e)
    {
      base.OnLostFocus(e);
      Invalidate();
    }
  }
}

namespace DevExpress.XtraTreeList.ViewInfo
{
  /// <summary>The computed layout of a tree list: row height, header height and client bounds.</summary>
  public class TreeListViewInfo
  {
    private readonly TreeList treeList;

    public TreeListViewInfo(TreeList treeList)
    {
      this.treeList = treeList;
      ViewRects = new TreeListViewRects();
      AutoFilterRowInfo = new RowInfo();
      PaintAppearance = new TreeListAppearanceCollection();
    }

    public TreeList TreeList
    {
      get { return treeList; }
    }

    public int RowHeight { get; private set; } = 18;

    public int ColumnPanelHeight { get; private set; }

    public TreeListViewRects ViewRects { get; private set; }

    public RowInfo AutoFilterRowInfo { get; private set; }

    public TreeListAppearanceCollection PaintAppearance { get; private set; }

    /// <summary>The shown rows' layout: a row's bounds and its cells' bounds (indexed by the column's AbsoluteIndex).</summary>
    public TreeListRowsInfo RowsInfo
    {
      get { return new TreeListRowsInfo(treeList); }
    }

    public void CalcViewInfo()
    {
      Font font = treeList.Appearance.Row.Font ?? treeList.Font;
      RowHeight = Math.Max(18, font.Height + 4);
      ColumnPanelHeight = treeList.OptionsView.ShowColumns ? RowHeight + 2 : 0;
      ViewRects.Client = treeList.ClientRectangle;
      AutoFilterRowInfo.Bounds = treeList.OptionsView.ShowAutoFilterRow ? new Rectangle(0, ColumnPanelHeight, treeList.ClientSize.Width, RowHeight) : Rectangle.Empty;
      PaintAppearance.Row.Assign(treeList.Appearance.Row);
      if (PaintAppearance.Row.Font == null)
        PaintAppearance.Row.Font = treeList.Font;
      if (PaintAppearance.Row.ForeColor.IsEmpty)
        PaintAppearance.Row.ForeColor = treeList.ForeColor;
    }
  }

  public class TreeListViewRects
  {
    public Rectangle Client { get; set; }
  }

  public class RowInfo
  {
    public Rectangle Bounds { get; set; }

    /// <summary>The row's cells, one per column in AbsoluteIndex order (a hidden column's bounds are empty).</summary>
    public List<CellInfo> Cells { get; } = new List<CellInfo>();
  }

  public class CellInfo
  {
    public Rectangle Bounds { get; set; }
  }

  /// <summary>The layout of the rows the tree list shows, found by node.</summary>
  public class TreeListRowsInfo
  {
    private readonly TreeList treeList;

    public TreeListRowsInfo(TreeList treeList)
    {
      this.treeList = treeList;
    }

    /// <summary>The row of the node, or null when the node is not shown (collapsed parent, filtered out).</summary>
    public RowInfo this[TreeListNode node]
    {
      get
      {
        int index = treeList.VisibleRows.IndexOf(node);
        if (index < 0)
          return null;
        RowInfo row = new RowInfo { Bounds = treeList.GetRowBounds(index) };
        TreeListColumn[] shown = treeList.Columns.VisibleColumns;
        Rectangle[] cells = new Rectangle[treeList.Columns.Count];
        int x = 0;
        foreach (TreeListColumn column in shown)
        {
          int width = DevExpress.XtraTreeList.Painter.TreeListPainter.ColumnWidth(treeList, shown, column);
          if (column.AbsoluteIndex >= 0 && column.AbsoluteIndex < cells.Length)
            cells[column.AbsoluteIndex] = new Rectangle(x, row.Bounds.Top, width, row.Bounds.Height);
          x += width;
        }
        foreach (Rectangle cell in cells)
          row.Cells.Add(new CellInfo { Bounds = cell });
        return row;
      }
    }
  }
}

namespace DevExpress.XtraTreeList.Painter
{
  using DevExpress.XtraTreeList.ViewInfo;

  /// <summary>Draws a tree list: header, rows with tree lines, expand glyphs, check boxes and cell texts.</summary>
  public class TreeListPainter
  {
    internal void Draw(TreeListViewInfo viewInfo, GraphicsCache cache)
    {
      DoDraw(viewInfo, cache);
    }

    protected virtual void DoDraw(TreeListViewInfo viewInfo, GraphicsCache e)
    {
      TreeList treeList = viewInfo.TreeList;
      Graphics g = e.Graphics;
      TreeListColumn[] columns = treeList.Columns.VisibleColumns;
      if (viewInfo.ColumnPanelHeight > 0)
      {
        Rectangle header = new Rectangle(0, 0, treeList.ClientSize.Width, viewInfo.ColumnPanelHeight);
        g.FillRectangle(SystemBrushes.Control, header);
        int x = 0;
        foreach (TreeListColumn column in columns)
        {
          int width = ColumnWidth(treeList, columns, column);
          Rectangle cell = new Rectangle(x, 0, width, header.Height);
          ControlPaint.DrawBorder3D(g, cell, Border3DStyle.RaisedInner);
          TextRenderer.DrawText(g, column.Caption ?? column.FieldName ?? string.Empty, treeList.Font, cell, SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.Left);
          x += width;
        }
      }
      Font font = viewInfo.PaintAppearance.Row.Font ?? treeList.Font;
      IList<TreeListNode> rows = treeList.VisibleRows;
      for (int i = treeList.TopVisibleNodeIndex; i < rows.Count; i++)
      {
        Rectangle row = treeList.GetRowBounds(i);
        if (row.Top > treeList.ClientSize.Height)
          break;
        TreeListNode node = rows[i];
        bool focused = node == treeList.FocusedNode;
        if (focused)
          g.FillRectangle(treeList.Focused ? SystemBrushes.Highlight : SystemBrushes.Control, row);
        if (node.HasChildren && treeList.OptionsView.ShowButtons)
        {
          Rectangle glyph = treeList.GetExpandButtonBounds(node, row);
          if (glyph.Left >= 0)
          {
            g.FillRectangle(SystemBrushes.Window, glyph);
            g.DrawRectangle(SystemPens.ControlDark, glyph);
            g.DrawLine(SystemPens.ControlText, glyph.Left + 2, glyph.Top + 4, glyph.Right - 2, glyph.Top + 4);
            if (!node.Expanded)
              g.DrawLine(SystemPens.ControlText, glyph.Left + 4, glyph.Top + 2, glyph.Left + 4, glyph.Bottom - 2);
          }
        }
        if (treeList.OptionsView.ShowCheckBoxes)
        {
          Rectangle check = treeList.GetCheckBounds(node, row);
          ButtonState state = node.CheckState == CheckState.Checked ? ButtonState.Checked : (node.CheckState == CheckState.Indeterminate ? ButtonState.Checked | ButtonState.Inactive : ButtonState.Normal);
          ControlPaint.DrawCheckBox(g, check, state | ButtonState.Flat);
        }
        ImageList images = treeList.SelectImageList as ImageList;
        if (images != null)
        {
          int index = treeList.GetNodeSelectImageIndex(node);
          if (index >= 0 && index < images.Images.Count)
            g.DrawImage(images.Images[index], treeList.GetImageLeft(node), row.Y + (row.Height - images.ImageSize.Height) / 2, images.ImageSize.Width, images.ImageSize.Height);
        }
        int left = treeList.GetTextLeft(node);
        int cellX = 0;
        for (int c = 0; c < columns.Length; c++)
        {
          int width = ColumnWidth(treeList, columns, columns[c]);
          int textLeft = c == 0 ? left : cellX;
          Rectangle textBounds = new Rectangle(textLeft, row.Top, Math.Max(0, cellX + width - textLeft), row.Height);
          AppearanceObject cellAppearance = treeList.GetCellAppearance(node, columns[c]);
          Color color = focused && treeList.Focused ? SystemColors.HighlightText : (cellAppearance.ForeColor.IsEmpty ? treeList.ForeColor : cellAppearance.ForeColor);
          CustomDrawNodeCellEventArgs cell = treeList.RaiseCustomDrawNodeCell(node, columns[c], treeList.GetNodeDisplayText(columns[c], node), textBounds, g, cellAppearance);
          if (!cell.Handled)
          {
            if (columns[c].ColumnEdit != null && columns[c].ColumnEdit.AllowHtmlDraw == DefaultBoolean.True)
              DevExpress.Utils.Text.StringPainter.Default.DrawString(new GraphicsCache(g), DevExpress.Utils.Text.StringPainter.Default.Calculate(g, cellAppearance, cell.CellText, textBounds));
            else
              TextRenderer.DrawText(g, cell.CellText, cellAppearance.Font ?? font, textBounds, color, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.Left | TextFormatFlags.NoPrefix);
          }
          cellX += width;
        }
      }
    }

    internal static int ColumnWidth(TreeList treeList, TreeListColumn[] columns, TreeListColumn column)
    {
      if (columns.Length == 1 || treeList.OptionsView.AutoWidth && column == columns[columns.Length - 1])
        return Math.Max(column.MinWidth, treeList.ClientSize.Width - columns.Where(c => c != column).Sum(c => c.Width));
      return column.Width;
    }
  }
}

namespace DevExpress.XtraTreeList.Accessibility
{
  /// <summary>The accessible object of one row of a tree list.</summary>
  public class TreeListAccessibleDataRow : DevExpress.Accessibility.IAccessibleGridRow
  {
    private readonly TreeList treeList;
    private readonly int rowHandle;

    public TreeListAccessibleDataRow(TreeList treeList, int rowHandle)
    {
      this.treeList = treeList;
      this.rowHandle = rowHandle;
    }

    public TreeList TreeList
    {
      get { return treeList; }
    }

    public int RowHandle
    {
      get { return rowHandle; }
    }

    public Rectangle Bounds
    {
      get { return treeList.GetRowBounds(treeList.GetVisibleIndexByNode(treeList.GetNodeByVisibleIndex(rowHandle))); }
    }

    public string Name
    {
      get { return GetAccessibleRowName(); }
    }

    protected virtual string GetAccessibleRowName()
    {
      TreeListNode node = treeList.GetNodeByVisibleIndex(rowHandle);
      return node == null ? string.Empty : node.GetDisplayText(0);
    }
  }
}

namespace DevExpress.Accessibility
{
  public interface IAccessibleGridRow
  {
    int RowHandle { get; }

    string Name { get; }
  }
}
