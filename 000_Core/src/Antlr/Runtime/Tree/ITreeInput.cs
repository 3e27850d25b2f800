namespace Antlr.Runtime.Tree
{
  /// <summary>
  /// A stream of tree nodes: like a token stream, but its look-ahead answers nodes
  /// (RecognitionError records LT(1) as the offending node).
  /// </summary>
  internal interface ITreeInput : IIntStream
  {
    object LT(int offset);
  }
}
