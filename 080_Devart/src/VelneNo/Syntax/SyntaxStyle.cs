namespace VelneNo.Syntax {
using System;
using System.Drawing;
using VelneNo.Common;

/// <summary>
/// Contains the description of a separate syntax highlighting style.
/// </summary>
internal partial class SyntaxStyle : IEntry
{
  // Fields
  private string name;
  private string description;
  private Color foreColor;
  private Color backColor;
  private FontStyle textStyle;

  private bool bold;

  private IScheme owner;

  private bool visible = true;
  private bool enabled = true;
  private bool selectable = true;
  private bool printable = true;
  private bool exportable = true;

  // Constructors

  /// <summary>
  /// Initializes a new instance of the SyntaxStyle class with default settings.
  /// </summary>
  public SyntaxStyle()
  {
    // Foreground starts at the palette default while background starts empty, so HasBackColor is
    // false for a new style.
    this.foreColor = Palette.DefaultForeColor;
    this.backColor = Color.Empty;
  }

  /// <summary>
  /// Initializes a new instance of the SyntaxStyle class with
  /// the specified owner scheme.
  /// </summary>
  public SyntaxStyle(IScheme owner)
  : this()
  {
    this.owner = owner;
  }

  /// <summary>
  /// Called when the style appearance changes.
  /// </summary>
  public void Refresh()
  {
  }

  /// <summary>
  /// Copies the settings of another style.
  /// </summary>
  public void CopyFrom(IEntry style)
  {
    // Owner is not copied, so a copy does not belong to the source's scheme and its Index is -1
    // until an owner is set.
    this.name = style.Name;
    this.description = style.Description;
    this.foreColor = style.ForeColor;
    this.backColor = style.BackColor;
    this.textStyle = style.TextStyle;
    this.bold = style.Bold;
    this.visible = style.Visible;
    this.enabled = style.Enabled;
    this.selectable = style.Selectable;
    this.printable = style.Printable;
    this.exportable = style.Exportable;
  }

  /// <summary>
  /// Removes the background color.
  /// </summary>
  public virtual void ClearBackColor()
  {
    // Going through the property means Refresh runs only when the color actually changes.
    this.BackColor = Color.Empty;
  }

  /// <summary>
  /// Makes the style use the default foreground color.
  /// </summary>
  public virtual void ResetForeColor()
  {
    this.ForeColor = Palette.DefaultForeColor;
  }

  /// <summary>
  /// Makes the style use the regular font style.
  /// </summary>
  public virtual void ResetTextStyle()
  {
    this.TextStyle = FontStyle.Regular;
  }

  /// <summary>
  /// Clears the bold flag.
  /// </summary>
  public virtual void ClearBold()
  {
    this.Bold = false;
  }

  /// <summary>
  /// Determines whether the style has a foreground color.
  /// </summary>
  public bool HasForeColor()
  {
    // A style with an empty foreground color counts as having none, even though ResetForeColor
    // restores the palette default rather than Color.Empty.
    return this.foreColor != Color.Empty;
  }

  /// <summary>
  /// Determines whether the style has a background color.
  /// </summary>
  public bool HasBackColor()
  {
    return this.backColor != Color.Empty;
  }

  /// <summary>
  /// Determines whether the style is bold.
  /// </summary>
  public bool IsBold()
  {
    return this.bold;
  }

  /// <summary>
  /// Determines whether the style has a font style other than regular.
  /// </summary>
  public bool IsStyled()
  {
    return this.textStyle != FontStyle.Regular;
  }

  // Properties

  /// <summary>
  /// Gets or sets the style name.
  /// </summary>
  public string Name
  {
    get { return this.name; }
    set { this.name = value; }
  }

  /// <summary>
  /// Gets or sets the style description.
  /// </summary>
  public string Description
  {
    get { return this.description; }
    set { this.description = value; }
  }

  /// <summary>
  /// Gets or sets the foreground Color.
  /// </summary>
  public Color ForeColor
  {
    get { return this.foreColor; }
    set
    {
      // Refresh is skipped when the value is unchanged, so assigning the same color repeatedly
      // costs nothing.
      if (this.foreColor != value) {
        this.foreColor = value;

        this.Refresh();
      }
    }
  }

  /// <summary>
  /// Gets or sets the background Color.
  /// </summary>
  public Color BackColor
  {
    get { return this.backColor; }
    set
    {
      if (this.backColor != value) {
        this.backColor = value;

        this.Refresh();
      }
    }
  }

  /// <summary>
  /// Gets or sets the foreground color as text.
  /// </summary>
  public string ForeColorName
  {
    // The text form goes through ColorText both ways, so what it can express depends on
    // ColorToText and ParseColor.
    get { return ColorText.ColorToText(this.ForeColor); }
    set { this.ForeColor = ColorText.ParseColor(value); }
  }

  /// <summary>
  /// Gets or sets the background color as text.
  /// </summary>
  public string BackColorName
  {
    get { return ColorText.ColorToText(this.BackColor); }
    set { this.BackColor = ColorText.ParseColor(value); }
  }

  /// <summary>
  /// Gets or sets the FontStyle.
  /// </summary>
  public FontStyle TextStyle
  {
    get { return this.textStyle; }
    set
    {
      if (this.textStyle != value) {
        this.textStyle = value;

        this.Refresh();
      }
    }
  }

  /// <summary>
  /// Gets the index of the style within its owner.
  /// </summary>
  /// <returns>The index of the style within its owner. Returns -1 if the style has no owner.</returns>
  public int Index
  {
    get
    {
      if (this.owner == null) {
        return -1;
      }

      // IndexOf returns -1 if the owner's Styles list does not contain this instance.
      return this.owner.Styles.IndexOf(this);
    }
  }

  public bool Bold
  {
    get { return this.bold; }
    // Unlike the color and text style setters, this setter does not call Refresh.
    set { this.bold = value; }
  }

  /// <summary>
  /// Gets or sets the owner scheme.
  /// </summary>
  public IScheme Owner
  {
    get { return this.owner; }
    set { this.owner = value; }
  }

  public bool Visible
  {
    get { return this.visible; }
    set { this.visible = value; }
  }

  public bool Enabled
  {
    get { return this.enabled; }
    set { this.enabled = value; }
  }

  public bool Selectable
  {
    get { return this.selectable; }
    set { this.selectable = value; }
  }

  public bool Printable
  {
    get { return this.printable; }
    set { this.printable = value; }
  }

  public bool Exportable
  {
    get { return this.exportable; }
    set { this.exportable = value; }
  }
} // class SyntaxStyle
} // namespace VelneNo.Syntax
