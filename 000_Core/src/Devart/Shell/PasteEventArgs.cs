namespace Devart.Shell
{
  /// <summary>
  /// Text was pasted into an editor: the text (null where the editor does not hand it on), the
  /// span it now takes (from the paste point to the caret after pasting), and whether it went in
  /// as a block, at a point past the valid text such as beyond the end of a line.
  /// </summary>
  public class PasteEventArgs : StringEventArgs
  {
    private readonly TextSpan textSpan;
    private readonly bool isBlockFormat;

    public PasteEventArgs(string text, TextSpan textSpan, bool isBlockFormat)
      : base(text)
    {
      this.textSpan = textSpan;
      this.isBlockFormat = isBlockFormat;
    }

    public TextSpan TextSpan
    {
      get { return textSpan; }
    }

    public bool IsBlockFormat
    {
      get { return isBlockFormat; }
    }
  }
}
