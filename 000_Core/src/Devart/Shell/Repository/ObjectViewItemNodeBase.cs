using System;
using Devart.SytaTor;
using Devart.SytaTor.UI.Hierarchy;

namespace Devart.Shell.Repository
{
  /// <summary>
  /// A node of the object viewer that stands for one declaration (its Object).
  /// </summary>
  public class ObjectViewItemNodeBase : Node
  {
    public ObjectViewItemNodeBase(IDeclaration declaration)
      : base(declaration)
    {
    }

    public IDeclaration Object
    {
      get { return (IDeclaration)NodeObject; }
    }

    public override string Text
    {
      get { return Object.Name; }
    }
  }
}
