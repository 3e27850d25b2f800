using System;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// The explorer nodes of a connection's objects (its DbObjectNodeFactory), made as its tree (DataConnectionHierarchy)
  /// makes them, in the connection's tree. The tree's nodes carry no image of their own, so neither does a type.
  /// </summary>
  public class DataConnectionNodeFactory : INodeFactory
  {
    private readonly IDataConnectionSupport connectionSupport;

    public DataConnectionNodeFactory(IDataConnectionSupport connectionSupport)
    {
      this.connectionSupport = connectionSupport;
    }

    public int GetNodeImageIndex(string objectType)
    {
      return -1; // a Node's image when it sets none
    }

    public INode CreateNode(IDbObject dbObject)
    {
      return new DataConnectionHierarchyNode(dbObject, null, connectionSupport.Hierarchy);
    }
  }
}
