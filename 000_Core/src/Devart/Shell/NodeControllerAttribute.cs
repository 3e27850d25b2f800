using System;

namespace Devart.Shell
{
  /// <summary>Names, on a shell node type, the INodeController type that draws its nodes (made with its parameterless constructor).</summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = true, AllowMultiple = false)]
  public sealed class NodeControllerAttribute : Attribute
  {
    private readonly Type type;

    public NodeControllerAttribute(Type type)
    {
      this.type = type;
    }

    public Type Type
    {
      get { return type; }
    }
  }
}
