using System;
using System.Drawing;

namespace Devart.Shell.Common
{
  /// <summary>
  /// A named pair of colours of the font and colour options (a syntax element, a marker, the
  /// selected line). Color.Transparent or Color.Empty means "keep the colour of the text below".
  /// </summary>
  [Serializable]
  public class ColoredElement : ICloneable
  {
    private Color foreColor;
    private Color backColor;
    private string name;

    public ColoredElement()
      : this(Color.Empty, Color.Empty, string.Empty)
    {
    }

    public ColoredElement(Color foreColor, Color backColor, string name)
    {
      this.foreColor = foreColor;
      this.backColor = backColor;
      this.name = name;
    }

    /// <summary>The text shown for the element in the options list.</summary>
    public string Name
    {
      get { return this.name; }
      set { this.name = value; }
    }

    public Color ForeColor
    {
      get { return this.foreColor; }
      set { this.foreColor = value; }
    }

    public Color BackColor
    {
      get { return this.backColor; }
      set { this.backColor = value; }
    }

    public virtual object Clone()
    {
      return MemberwiseClone();
    }

    public override string ToString()
    {
      return this.name ?? string.Empty;
    }
  }
}
