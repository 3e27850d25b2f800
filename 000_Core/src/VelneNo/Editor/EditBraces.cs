using System.Drawing;

namespace VelneNo.Editor
{
  /// <summary>
  /// Brace matching of SyntaxEdit (SyntaxEdit.Braces), over the source's bracket highlighting
  /// (SourceEditor's bracket mode and ClearBrackets).
  /// </summary>
  internal class EditBraces
  {
    private readonly SyntaxEdit owner;
    private Color backColor = Defaults.HighlightBackColor;
    private FontStyle fontStyle = FontStyle.Regular;

    public EditBraces(SyntaxEdit owner)
    {
      this.owner = owner;
    }

    public BracesOptions BracesOptions
    {
      get { return (owner.GetDocument().GetBracketMode() & PenStyle.Enabled) != 0 ? BracesOptions.HighlightBounds : BracesOptions.None; }
      set { owner.GetDocument().SetBracketMode((value & BracesOptions.HighlightBounds) != 0 ? PenStyle.Enabled : PenStyle.None); }
    }

    public Color BackColor
    {
      get { return backColor; }
      set
      {
        backColor = value;
        owner.Invalidate();
      }
    }

    public FontStyle FontStyle
    {
      get { return fontStyle; }
      set
      {
        fontStyle = value;
        owner.Invalidate();
      }
    }

    /// <summary>Removes the highlight of the brace pair now shown.</summary>
    public void UnhighlightBraces()
    {
      owner.GetDocument().ClearBrackets();
    }
  }
}
