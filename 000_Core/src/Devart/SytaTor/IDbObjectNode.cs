using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>A tree node that stands for a database object (its NodeObject is the object).</summary>
  public interface IDbObjectNode : INode
  {
  }
}
