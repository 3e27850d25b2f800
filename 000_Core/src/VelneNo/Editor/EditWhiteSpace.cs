using System.Drawing;

namespace VelneNo.Editor
{
  /// <summary>
  /// Whether and how SyntaxEdit shows white space (SyntaxEdit.WhiteSpace): the symbol colour and
  /// the end-of-line symbol; a change repaints the owner.
  /// </summary>
  internal class EditWhiteSpace
  {
    private readonly SyntaxEdit owner;
    private bool visible;
    private Color symbolColor = SystemColors.ControlDark;
    private char eolSymbol = '\u00B6';

    public EditWhiteSpace(SyntaxEdit owner)
    {
      this.owner = owner;
    }

    public bool Visible
    {
      get { return visible; }
      set
      {
        if (visible != value)
        {
          visible = value;
          Changed();
        }
      }
    }

    public Color SymbolColor
    {
      get { return symbolColor; }
      set
      {
        if (symbolColor != value)
        {
          symbolColor = value;
          Changed();
        }
      }
    }

    public char EolSymbol
    {
      get { return eolSymbol; }
      set
      {
        if (eolSymbol != value)
        {
          eolSymbol = value;
          Changed();
        }
      }
    }

    private void Changed()
    {
      if (owner != null)
        owner.Invalidate();
    }
  }
}
