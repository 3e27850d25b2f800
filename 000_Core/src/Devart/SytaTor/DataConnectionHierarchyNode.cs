using Devart.Shell;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.UI.Hierarchy;

namespace Devart.SytaTor
{
  /// <summary>
  /// A node of a connection's object tree (<see cref="DataConnectionHierarchy"/>): a database object, or a
  /// collection of them (a folder such as Tables) named by its name or its object type. An object that holds no
  /// children is a leaf.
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
  }
}
