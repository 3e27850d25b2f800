namespace VelneNo.Syntax {
using System;
using System.Drawing;
using System.Reflection;

/// <summary>
/// Represents a named group of syntax styles with its font.
/// </summary>
[DefaultMember("Item")]
internal class SyntaxCategory : ILexer, ICloneable
{
  // Fields
  private bool active;
  public FontStyle DefaultStyle;
  private string title = string.Empty;
  private Font font = new Font(FontFamily.GenericMonospace.Name, 10f, FontStyle.Regular);
  public string FontFamilyName = FontFamily.GenericMonospace.Name;
  public float EmSize = 10f;
  private SyntaxStyle[] items = new SyntaxStyle[0];

  // Constructors

  /// <summary>
  /// Initializes a new instance of the SyntaxCategory class with default settings.
  /// </summary>
  public SyntaxCategory()
  {
  }

  /// <summary>
  /// Initializes a new instance of the SyntaxCategory class with the specified
  /// title, active flag, font settings and styles.
  /// </summary>
  public SyntaxCategory(string title, bool active, string fontName, float fontSize, FontStyle fontStyle, SyntaxStyle[] items)
  {
    this.title = title;
    this.active = active;
    // The Font object is always created with the regular style; the given fontStyle is kept only
    // in DefaultStyle.
    this.font = new Font(fontName, fontSize, FontStyle.Regular);
    this.FontFamilyName = fontName;
    this.EmSize = fontSize;
    this.DefaultStyle = fontStyle;
    this.items = items;
  }

  // Properties

  /// <summary>
  /// Gets or sets the category title.
  /// </summary>
  public string Title
  {
    get { return this.title; }
    set { this.title = value; }
  }

  public bool Active
  {
    get { return this.active; }
    set { this.active = value; }
  }

  /// <summary>
  /// Gets or sets the category font.
  /// </summary>
  public Font Font
  {
    get { return this.font; }
    set
    {
      // Setting Font also rewrites the separate name, size and style fields so they match the new
      // font.
      this.font = value;
      this.FontFamilyName = this.font.Name;
      this.EmSize = this.font.Size;
      this.DefaultStyle = this.font.Style;
    }
  }

  /// <summary>
  /// These setters change only the stored fields, not the Font object, so the two can disagree.
  /// </summary>
  public string FontName
  {
    get { return this.FontFamilyName; }
    set { this.FontFamilyName = value; }
  }

  public float FontSize
  {
    get { return this.EmSize; }
    set { this.EmSize = value; }
  }

  public FontStyle FontStyle
  {
    get { return this.DefaultStyle; }
    set { this.DefaultStyle = value; }
  }

  /// <summary>
  /// Gets or sets the styles of the category.
  /// </summary>
  public SyntaxStyle[] Items
  {
    get { return this.items; }
    set { this.items = value; }
  }

  private bool TryGetItem(string name, out IEntry entry)
  {
    // The first style with a matching name wins; a null entry in items throws here.
    foreach (SyntaxStyle item in this.items) {
      if (item.Name == name) {
        entry = item;
        return true;
      }
    }
    entry = null;
    return false;
  }

  /// <summary>
  /// Determines whether the category contains a style with the specified name.
  /// </summary>
  public bool ContainsItem(string name)
  {
    IEntry entry;
    return this.TryGetItem(name, out entry);
  }

  public IEntry this[string name]
  {
    get
    {
      IEntry entry;
      this.TryGetItem(name, out entry);
      return entry;
    }
    set
    {
      // The first style with a matching name is replaced; nothing changes when no style matches.
      for (int i = 0; i < this.items.Length; i++) {
        if (this.items[i].Name == name) {
          this.items[i] = (SyntaxStyle)value;
          return;
        }
      }
    }
  }

  /// <summary>
  /// Creates a copy of the category with copies of its styles.
  /// </summary>
  public object Clone()
  {
    // Each style is copied into a new SyntaxStyle, so editing a clone does not affect the source
    // category.
    SyntaxStyle[] copies = new SyntaxStyle[this.items.Length];
    for (int i = 0; i < this.items.Length; i++) {
      SyntaxStyle copy = new SyntaxStyle();
      copy.CopyFrom(this.items[i]);
      copies[i] = copy;
    }
    SyntaxCategory result = new SyntaxCategory();
    result.title = this.title;
    result.active = this.active;
    result.items = copies;
    // The font is cloned and assigned through the property; the name, size and style fields are then
    // copied from the source so they match it.
    result.Font = (Font)this.Font.Clone();
    result.FontFamilyName = this.FontFamilyName;
    result.EmSize = this.EmSize;
    result.DefaultStyle = this.DefaultStyle;
    return result;
  }
} // class SyntaxCategory
} // namespace VelneNo.Syntax
