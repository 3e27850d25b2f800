namespace VelneNo.Editor.TextSource
{
  /// <summary>
  /// Column arithmetic on an edit's lines under the names 077 calls (edit.Lines.TabPosToPos), over
  /// the text buffer's own tab expansion (ITextBuffer.rg, IEditorSettings.ExpandedColumn).
  /// </summary>
  internal static class TextStringsExtensions
  {
    /// <summary>
    /// The display column of character <paramref name="pos"/> of <paramref name="text"/> with its
    /// tabs expanded to the buffer's tab stops; a position past the end counts as spaces.
    /// </summary>
    public static int TabPosToPos(this ITextStrings lines, string text, int pos)
    {
      return lines.rg(text ?? string.Empty, pos);
    }
  }
}
