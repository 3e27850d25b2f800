namespace VelneNo.Editor.TextSource
{
  /// <summary>The editing side of a text source.</summary>
  internal interface IEdit
  {
    /// <summary>Inserts <paramref name="text"/> at the caret; the caret stays at the insert point.</summary>
    bool InsertBlock(string text);
  }
}
