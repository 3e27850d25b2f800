using System;

namespace Devart.Shell
{
  /// <summary>
  /// A change of an editor's text: the range it replaced (start to old end) and the range of the
  /// new text (start to new end), in lines and positions within the lines, and what made it.
  /// </summary>
  public class TextChangedEventArgs : EventArgs
  {
    public TextChangedEventArgs(int startLine, int startIndex, int oldEndLine, int oldEndIndex, int newEndLine, int newEndIndex, TextChangedReason reason)
    {
      this.StartLine = startLine;
      this.StartIndex = startIndex;
      this.OldEndLine = oldEndLine;
      this.OldEndIndex = oldEndIndex;
      this.NewEndLine = newEndLine;
      this.NewEndIndex = newEndIndex;
      this.Reason = reason;
    }

    public int StartLine { get; private set; }

    public int StartIndex { get; private set; }

    public int OldEndLine { get; private set; }

    public int OldEndIndex { get; private set; }

    public int NewEndLine { get; private set; }

    public int NewEndIndex { get; private set; }

    public TextChangedReason Reason { get; private set; }

    /// <summary>The range that the change replaced (X is the position in the line, Y the line).</summary>
    public TextSpan OldSpan
    {
      get { return new TextSpan(this.StartIndex, this.StartLine, this.OldEndIndex, this.OldEndLine); }
    }

    /// <summary>The range of the new text (X is the position in the line, Y the line).</summary>
    public TextSpan NewSpan
    {
      get { return new TextSpan(this.StartIndex, this.StartLine, this.NewEndIndex, this.NewEndLine); }
    }
  }
}
