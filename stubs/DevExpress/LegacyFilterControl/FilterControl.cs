// Stand-in for the legacy filter control: a criterion shown as a tree of group and clause nodes, one caption a row,
// drawn by its painter; clicking a caption's buttons adds a clause (on the default column) or removes a node, and the
// tree is read back as a criterion (FilterCriteria).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Frames;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Filtering;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.LegacyFiltering
{
  public class FilterControl : BaseControl, IFilterControl
  {
    private object sourceControl;
    private FilterColumnCollection filterColumns = new FilterColumnCollection();
    private GroupNode rootNode;

    public FilterControl()
    {
      SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
      FilterViewInfo = CreateFilterViewInfo();
      Painter = new FilterControlPainter();
      NodesFactory = CreateNodesFactory();
      SetRootNode(CreateGroupNode(null));
    }

    public event FilterChangedEventHandler FilterChanged;

    public FilterControlViewInfo FilterViewInfo { get; private set; }

    public FilterControlPainter Painter { get; private set; }

    public INodesFactory NodesFactory { get; private set; }

    public GroupNode RootNode { get { return rootNode; } }

    public FilterControlFocusInfo FocusInfo { get; set; }

    public FilterColumnCollection FilterColumns { get { return filterColumns; } }

    public FilterColumn DefaultColumn { get; private set; }

    public IDXMenuManager MenuManager { get; private set; }

    public bool ShowOperandTypeIcon { get; set; }

    public bool ShowParameterTypeIcon { get; set; }

    /// <summary>What the columns are taken from (a filtered component, or a data source whose rows' properties they are).</summary>
    public object SourceControl
    {
      get { return sourceControl; }
      set
      {
        sourceControl = value;
        CreateFilterColumnCollection();
      }
    }

    public CriteriaOperator FilterCriteria
    {
      get { return FilterControlHelpers.ToCriteria(RootNode); }
      set
      {
        INode node = FilterControlHelpers.ToNode(value, NodesFactory);
        var group = node as GroupNode;
        if (group == null)
        {
          group = CreateGroupNode(null);
          if (node != null)
            group.SubNodes.Add(node);
        }
        SetRootNode(group);
      }
    }

    protected virtual FilterControlViewInfo CreateFilterViewInfo()
    {
      return new FilterControlViewInfo(this);
    }

    protected virtual INodesFactory CreateNodesFactory()
    {
      return new FilterControlNodesFactory();
    }

    protected virtual void CreateFilterColumnCollection()
    {
      var component = sourceControl as IFilteredComponent;
      SetFilterColumnsCollection(component != null ? component.CreateFilterColumnCollection() : new DataColumnInfoFilterColumnCollection(sourceControl));
    }

    public void SetFilterColumnsCollection(FilterColumnCollection columns)
    {
      SetFilterColumnsCollection(columns, MenuManager);
    }

    public void SetFilterColumnsCollection(FilterColumnCollection columns, IDXMenuManager manager)
    {
      filterColumns = columns ?? new FilterColumnCollection();
      MenuManager = manager;
      if (DefaultColumn == null || !filterColumns.Contains(DefaultColumn))
        DefaultColumn = filterColumns.FirstOrDefault();
      RefreshTree();
    }

    public void SetDefaultColumn(FilterColumn column)
    {
      DefaultColumn = column;
    }

    /// <summary>The editor of a clause's values: its column's own, else a text editor.</summary>
    public virtual RepositoryItem GetRepositoryItem(Node node)
    {
      var clause = node as ClauseNode;
      FilterColumn column = clause == null ? null : FilterColumns[clause.FirstOperand];
      return column != null && column.ColumnEditor != null ? column.ColumnEditor : new RepositoryItemTextEdit();
    }

    protected virtual GroupNode CreateGroupNode(GroupNode currentNode)
    {
      return new GroupNode();
    }

    /// <summary>Adds a node under a group; the focus goes to its first element.</summary>
    protected virtual FilterControlFocusInfo AddInsertingNode(Node insertingNode, GroupNode addTo)
    {
      insertingNode.SetOwner(this, addTo);
      addTo.SubNodes.Add(insertingNode);
      return new FilterControlFocusInfo(insertingNode, 0);
    }

    /// <summary>Adds a clause on the default column to a group.</summary>
    public void AddClause(GroupNode addTo)
    {
      if (DefaultColumn == null)
        return;
      OperandProperty property = FilterColumns.CreateDefaultProperty(DefaultColumn);
      var clause = (Node)NodesFactory.Create(FilterColumns.GetDefaultOperation(property), property, new CriteriaOperator[] { new OperandValue() });
      FocusInfo = AddInsertingNode(clause, addTo);
      OnFilterChanged(FilterChangedAction.AddConditionNode, clause);
    }

    /// <summary>Removes the focused node (the root is emptied instead).</summary>
    protected internal virtual void OnRemoveNode(object sender, EventArgs e)
    {
      Node node = FocusInfo == null ? null : FocusInfo.Node;
      if (node == null)
        return;
      var parent = node.ParentNode as GroupNode;
      if (parent == null)
        ((GroupNode)node).SubNodes.Clear();
      else
        parent.SubNodes.Remove(node);
      FocusInfo = new FilterControlFocusInfo(parent ?? node, 0);
      OnFilterChanged(FilterChangedAction.RemoveNode, node);
    }

    protected virtual void OnFilterChanged(FilterChangedAction action, Node node)
    {
      RefreshTree();
      FilterChanged?.Invoke(this, new FilterChangedEventArgs(action, node));
    }

    private void SetRootNode(GroupNode node)
    {
      rootNode = node;
      FocusInfo = new FilterControlFocusInfo(node, 0);
      RefreshTree();
    }

    /// <summary>Gives every node this owner and its caption again, and draws the tree anew.</summary>
    public void RefreshTree()
    {
      if (rootNode == null)
        return;
      rootNode.SetOwner(this, null);
      Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      if (rootNode == null)
        return;
      using (var cache = new GraphicsCache(e.Graphics))
      {
        var item = new RepositoryItem();
        item.Appearance.Assign(FilterViewInfo.PaintAppearance);
        var info = new ControlGraphicsInfoArgs(cache, this, ClientRectangle) { ViewInfo = new XtraEditors.ViewInfo.BaseEditViewInfo(item) };
        rootNode.ViewInfo.Top = FilterControlViewInfo.DefaultTopMargin;
        rootNode.ViewInfo.Left = FilterControlViewInfo.DefaultLeftMargin;
        rootNode.ViewInfo.UpdateBounds(); // each line below the last, then measured and placed there
        rootNode.ViewInfo.ClearViewInfo();
        rootNode.ClearLabelInfoViewInfo();
        rootNode.CalcSizes(info);
        rootNode.Paint(info, Painter);
      }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      FilterControlLabelInfo label = rootNode == null ? null : rootNode.GetLabelInfoByCoordinates(e.X, e.Y);
      LabelInfoTextViewInfoBase item = label == null ? null : label.ViewInfo.GetItemByPoint(e.Location);
      var element = item == null ? null : item.InfoText.Tag as NodeElement;
      if (element == null)
        return;
      FocusInfo = element.GetFocusInfo();
      if (element.Type == ElementType.NodeAdd && FocusInfo.Node is GroupNode)
        AddClause((GroupNode)FocusInfo.Node);
      else if (element.Type == ElementType.NodeRemove || element.Type == ElementType.GroupRemove)
        OnRemoveNode(this, EventArgs.Empty);
      else if (element.Type == ElementType.Value && FocusInfo.Node is ClauseNode)
        ShowValueEditor((ClauseNode)FocusInfo.Node, item.Bounds);
      else if (element.Type == ElementType.Operation && FocusInfo.Node is ClauseNode || element.Type == ElementType.Group && FocusInfo.Node is GroupNode)
        ShowOperationMenu(FocusInfo.Node, item.Bounds);
      else
        Invalidate();
    }

    /// <summary>A clause's operations (its operands made as many as the operation takes), or a group's kinds, in a menu below the bounds.</summary>
    private void ShowOperationMenu(Node node, Rectangle bounds)
    {
      var menu = new ContextMenuStrip();
      var clause = node as ClauseNode;
      if (clause != null)
        foreach (ClauseType type in FilterViewInfo.GetClauseMenuTypes(FilterColumns[clause.FirstOperand], clause.Operation.Values))
          menu.Items.Add(FilterViewInfo.GetClauseMenuText(type), FilterViewInfo.GetClauseMenuImage(type), (s, e) =>
          {
            clause.Operation = type;
            int count = type == ClauseType.IsNull || type == ClauseType.IsNotNull ? 0 : type == ClauseType.Between || type == ClauseType.NotBetween ? 2 : 1;
            while (clause.AdditionalOperands.Count > count)
              clause.AdditionalOperands.RemoveAt(clause.AdditionalOperands.Count - 1);
            while (clause.AdditionalOperands.Count < count)
              clause.AdditionalOperands.Add(new OperandValue());
            OnFilterChanged(FilterChangedAction.OperationChanged, clause);
          });
      else
        foreach (GroupType type in ((GroupNode)node).NodeType.Values)
          menu.Items.Add(OperationHelper.GetMenuStringByType(type), FilterViewInfo.GetGroupMenuImage(type), (s, e) =>
          {
            ((GroupNode)node).NodeType = type;
            OnFilterChanged(FilterChangedAction.GroupTypeChanged, node);
          });
      menu.Show(this, bounds.Left, bounds.Bottom);
    }

    /// <summary>A click on a clause's value (FocusInfo is on it): an owner opens its editor over the bounds.</summary>
    protected virtual void ShowValueEditor(ClauseNode node, Rectangle bounds)
    {
      Invalidate();
    }
  }
}
