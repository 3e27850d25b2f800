using Devart.Shell;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.UI.Hierarchy;

namespace Devart.SytaTor
{
  /// <summary>
  /// A node of a connection's object tree (<see cref="DataConnectionHierarchy"/>): a database object, or a
  /// collection of them (a folder such as Tables) named by its name or its object type. An object that holds no
  /// children is a leaf. An object's node is dragged or copied as the object and its moniker (type, full name and
  /// connection), which a drop target such as the query builder's diagram reads.
  /// </summary>
  public class DataConnectionHierarchyNode : Node
  {
    public DataConnectionHierarchyNode(object nodeObject, INode parentNode, IHierarchy hierarchy)
      : base(nodeObject)
    {
      ParentNode = parentNode;
      ParentHierarchy = hierarchy;
      IsAlwaysLeaf = !(nodeObject is IDbObjectCollection || nodeObject is IContainerObject);
    }

    public override string Text
    {
      get
      {
        IDbObject dbObject = NodeObject as IDbObject;
        if (dbObject != null)
          return dbObject.Name;
        DbObjectCollection collection = NodeObject as DbObjectCollection;
        if (collection != null && !string.IsNullOrEmpty(collection.Name))
          return collection.Name;
        IDbObjectCollection objects = NodeObject as IDbObjectCollection;
        return objects != null ? objects.ItemType : NodeObject.ToString();
      }
    }

    public override bool AllowFilterChildren
    {
      get { return NodeObject is IDbObjectCollection; }
    }

    public override bool AllowCountChildren
    {
      get { return NodeObject is IDbObjectCollection; }
    }

    public override bool HasDataObject
    {
      get { return NodeObject is IDbObject; }
    }

    public override System.Windows.Forms.IDataObject CreateDataObject()
    {
      System.Windows.Forms.IDataObject data = base.CreateDataObject();
      data.SetData("CF_META_DATA_OBJECT", NodeObject);
      data.SetData("CF_DATA_OBJECT_ID", DocumentUtils.GenerateObjectMoniker((IDbObject)NodeObject));
      return data;
    }
  }
}
