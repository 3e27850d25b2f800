namespace Devart.SytaTor
{
  /// <summary>The moment a compile message tells of.</summary>
  public enum CompilerMessageType
  {
    /// <summary>The object was compiled when its document saved it.</summary>
    Close
  }
}
