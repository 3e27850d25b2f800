using System;
using Devart.Shell;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace Devart.Windows.Forms.XtraTreeList
{
  /// <summary>The studio's tree list.</summary>
  public class DTreeList : TreeList
  {
    private ITreeDataModel data;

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
