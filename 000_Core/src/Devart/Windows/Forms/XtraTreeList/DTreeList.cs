using System;
using Devart.Shell;
using Devart.Windows.Forms.Utils;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace Devart.Windows.Forms.XtraTreeList
{
  /// <summary>The studio's tree list.</summary>
  public class DTreeList : TreeList
  {
    private ITreeDataModel data;
    private ITreeNodeToolTipProvider toolTipProvider;
    private readonly System.Windows.Forms.ToolTip nodeToolTip = new System.Windows.Forms.ToolTip();
    private TreeListNode toolTipNode;

    /// <summary>Gives the tips of the nodes, shown when the mouse rests on one (a title over its text).</summary>
    public ITreeNodeToolTipProvider ToolTipProvider
    {
      get { return toolTipProvider; }
      set { toolTipProvider = value; }
    }

    protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
    {
      base.OnMouseMove(e);
      if (toolTipProvider == null)
        return;
      var hit = CalcHitInfo(e.Location);
      if (hit.Node == toolTipNode)
        return;
      toolTipNode = hit.Node;
      ToolTipModel tip = hit.Node == null ? null : toolTipProvider.GetToolTip(new NodeElement(GetDataRecordByNode(hit.Node)), this, toolTipProvider.IsRowOriented ? null : hit.Column);
      nodeToolTip.ToolTipTitle = tip == null ? string.Empty : tip.Title ?? string.Empty;
      nodeToolTip.SetToolTip(this, tip == null ? null : tip.Text);
    }

    private sealed class NodeElement : ISelectionElement
    {
      public NodeElement(object data)
      {
        Data = data;
      }

      public object Data { get; private set; }
    }

    /// <summary>
    /// The model the nodes are built from, again each time its structure changes: each model node
    /// becomes a node with its text in the first column and the model node as its data record.
    /// </summary>
    public ITreeDataModel Data
    {
      get { return data; }
      set
      {
        if (data != null)
          data.StructureChanged -= OnDataStructureChanged;
        data = value;
        if (data != null)
          data.StructureChanged += OnDataStructureChanged;
        LoadData();
      }
    }

    private void OnDataStructureChanged(object sender, EventArgs e)
    {
      LoadData();
    }

    private void LoadData()
    {
      BeginUnboundLoad();
      ClearNodes();
      if (data != null)
        foreach (object item in data)
          AppendData(item, null);
      EndUnboundLoad();
    }

    private void AppendData(object item, TreeListNode parent)
    {
      TreeListNode node = AppendNode(new object[] { item.ToString() }, parent, item);
      foreach (object child in data.GetChildren(item))
        AppendData(child, node);
      node.Expanded = data.IsExpanded(item);
    }
  }
}
