namespace Devart.SytaTor
{
  /// <summary>An outline node that stands for a message (such as "no outline") instead of a part of the document.</summary>
  public interface IOutlineMessage : IOutlineNode
  {
    bool IsMessage { get; }
  }
}
