/*
 * Keeps a set of editor settings that either live in local fields or, once a SyntaxStylePanel is
 * attached, are read from and written to that panel. Each property getter returns its field while
 * no panel is attached and otherwise reads the panel. Most setters store into the field and also
 * forward to the panel when one is attached. AttachHost binds a panel and pushes every stored
 * value into it through those setters. PullFromHost runs the other way, so values read from the
 * live panel survive being stored back in the fields.
 */
namespace VelneNo.Editor {
using System;
using System.Drawing;
using System.Windows.Forms;
using VelneNo.Editor.Dialogs;
using VelneNo.Syntax;

/// <summary>
/// Holds the editor settings and keeps them in sync with an attached options panel.
/// </summary>
internal class EditorOptions
{
  // Fields
  private SyntaxStylePanel host;
  /// <summary>
  /// Holds the last Font assigned through the Font setter; the constructors leave it unassigned,
  /// and AttachHost sets it when it builds a font from the three fields below.
  /// </summary>
  private Font defaultFont;
  private string defaultFontName;
  private float defaultFontSize;
  private FontStyle defaultFontStyle;

  private bool defaultShowGrid;
  private bool defaultShowMarks;
  private bool defaultAutoComplete;

  private int defaultHistoryDepth;

  private TextAppearance defaultViewMode = Defaults.DefaultWrapFlags;
  private RichTextBoxScrollBars defaultScrollBars = RichTextBoxScrollBars.Both;
  private DisplayKind defaultWrapOption = Defaults.DefaultPrintFlags;
  private HighlightMode defaultHighlightOption = Defaults.DefaultMarkFlags;
  private LineStyle2 defaultSortOption = Defaults.DefaultSyntaxFlags;

  private bool defaultShowSpaces = true;
  private bool defaultShowLineNumbers = true;
  private bool defaultShowTabs = true;

  private int defaultTabWidth = Defaults.SmallIconSize;
  private int defaultIndentWidth = Defaults.DefaultRulerWidth;
  /// <summary>
  /// A one-element array, so a newly attached panel receives a single ruler stop unless RulerStops
  /// is assigned first.
  /// </summary>
  private int[] defaultRulerStops = new int[]{
       Defaults.DefaultTabSize};

  /// <summary>
  /// Empty rather than null arrays let AttachHost copy them into a panel without failing on their
  /// Length.
  /// </summary>
  private SyntaxStyle[] defaultStyleItems = new SyntaxStyle[0];
  private SyntaxCategory[] defaultCategories = new SyntaxCategory[0];
  private string[] defaultKeywords = new string[0];
  private CommandBinding[] defaultExtraRules = new CommandBinding[0];

  // Constructors

  /// <summary>
  /// Initializes new instance of the EditorOptions class with default values.
  /// </summary>
  public EditorOptions()
  {
    // These three fields are what AttachHost turns into the panel's font, for example a 10-point
    // regular face of the generic monospace family.
    defaultFontName = FontFamily.GenericMonospace.Name;
    defaultFontSize = 10;
    defaultFontStyle = FontStyle.Regular;
  }

  /// <summary>
  /// Initializes new instance of the EditorOptions class with the specified options panel.
  /// </summary>
  public EditorOptions(SyntaxStylePanel host)
    : this()
  {
    // Only stores the panel; nothing is pushed to it until AttachHost is called or a forwarding
    // setter runs.
    this.host = host;
  }

  /// <summary>
  /// Copies the values of the attached options panel to this object.
  /// </summary>
  public virtual void PullFromHost()
  {
    // With no panel the getters would just return the fields, so copying them onto themselves is
    // skipped.
    if (host == null)
      return;
    // Because host is non-null here, Font resolves to host.EditorFont and the name, size and style
    // come from the panel.
    defaultFontName = Font.Name;
    defaultFontSize = Font.Size;
    defaultFontStyle = Font.Style;
    defaultViewMode = ViewMode;
    defaultScrollBars = ScrollBars;
    defaultWrapOption = WrapOption;
    defaultHighlightOption = HighlightOption;
    defaultSortOption = SortOption;
    defaultShowSpaces = ShowSpaces;
    defaultShowLineNumbers = ShowLineNumbers;
    defaultShowTabs = ShowTabs;
    defaultShowGrid = ShowGrid;
    defaultShowMarks = ShowMarks;
    defaultAutoComplete = AutoComplete;
    defaultTabWidth = TabWidth;
    defaultIndentWidth = IndentWidth;
    defaultRulerStops = RulerStops;
    defaultCategories = Categories;
    defaultStyleItems = StyleItems;
    defaultHistoryDepth = HistoryDepth;
    defaultKeywords = Keywords;
    defaultExtraRules = ExtraRules;
  }

  /// <summary>
  /// Attaches the specified options panel and copies the values of this object to it.
  /// </summary>
  public virtual void AttachHost(SyntaxStylePanel host)
  {
    // The panel is assigned before the setters run, because each setter forwards to the panel only
    // when host is non-null.
    this.host = host;
    this.ViewMode = defaultViewMode;
    this.ScrollBars = defaultScrollBars;
    this.WrapOption = defaultWrapOption;
    this.HighlightOption = defaultHighlightOption;
    this.SortOption = defaultSortOption;
    this.ShowSpaces = defaultShowSpaces;
    this.ShowLineNumbers = defaultShowLineNumbers;
    this.ShowTabs = defaultShowTabs;
    this.ShowGrid = defaultShowGrid;
    this.ShowMarks = defaultShowMarks;
    this.AutoComplete = defaultAutoComplete;
    this.TabWidth = defaultTabWidth;
    this.IndentWidth = defaultIndentWidth;
    this.RulerStops = defaultRulerStops;
    this.StyleItems = defaultStyleItems;
    this.Categories = defaultCategories;
    // A new Font is built from the name, size and style fields. Example: setting FontSize to 12
    // before attaching gives the panel a 12-point font.
    this.Font = new Font(defaultFontName, defaultFontSize, defaultFontStyle);
    this.HistoryDepth = defaultHistoryDepth;
    this.Keywords = defaultKeywords;
    this.ExtraRules = defaultExtraRules;
    this.Categories = defaultCategories;
  }

  // Properties

  /// <summary>
  /// Gets or sets the font of the editor.
  /// </summary>
  public Font Font
  {
    // With a panel attached this returns the panel's font, not defaultFont, so an earlier
    // assignment is visible here only until the panel's font changes.
    get
    {
      if (host == null)
        return defaultFont;
      return host.EditorFont;
    }
    // Unlike FontName, FontSize and Style, this setter reaches the panel immediately.
    set
    {
      defaultFont = value;
      if (host != null)
        host.SetEditorFont(value);
    }
  }

  /// <summary>
  /// Gets or sets the font name of the editor.
  /// </summary>
  public string FontName
  {
    // Reads the panel's current font while attached, so assigning FontName afterwards does not
    // change what this getter returns until AttachHost rebuilds the font.
    get
    {
      if (host == null)
        return defaultFontName;
      return host.EditorFont.Name;
    }
    // Only the field changes; the panel sees the new name on the next AttachHost, which combines
    // it with FontSize and Style.
    set { defaultFontName = value; }
  }

  /// <summary>
  /// Gets or sets the font size of the editor.
  /// </summary>
  public float FontSize
  {
    get
    {
      if (host == null)
        return defaultFontSize;
      return host.EditorFont.Size;
    }
    set { defaultFontSize = value; }
  }

  /// <summary>
  /// Gets or sets the font style of the editor.
  /// </summary>
  public FontStyle Style
  {
    get
    {
      if (host == null)
        return defaultFontStyle;
      return host.EditorFont.Style;
    }
    set { defaultFontStyle = value; }
  }

  /// <summary>
  /// Backed by the panel's Theme member while attached.
  /// </summary>
  public TextAppearance ViewMode
  {
    get
    {
      if (host == null)
        return defaultViewMode;
      return host.Theme;
    }
    set
    {
      defaultViewMode = value;
      if (host != null)
        host.SetTheme(value);
    }
  }

  /// <summary>
  /// Gets or sets scroll bars that will be present in the editor.
  /// </summary>
  public RichTextBoxScrollBars ScrollBars
  {
    get
    {
      if (host == null)
        return defaultScrollBars;
      return host.ScrollBars;
    }
    set
    {
      defaultScrollBars = value;
      if (host != null)
        host.SetScrollBars(value);
    }
  }

  /// <summary>
  /// Backed by the panel's FontOption member.
  /// </summary>
  public DisplayKind WrapOption
  {
    get
    {
      if (host == null)
        return defaultWrapOption;
      return host.FontOption;
    }
    set
    {
      defaultWrapOption = value;
      if (host != null)
        host.SetFontOption(value);
    }
  }

  public HighlightMode HighlightOption
  {
    get
    {
      if (host == null)
        return defaultHighlightOption;
      return host.Options;
    }
    set
    {
      defaultHighlightOption = value;
      if (host != null)
        host.SetOptions(value);
    }
  }

  public LineStyle2 SortOption
  {
    get
    {
      if (host == null)
        return defaultSortOption;
      return host.Indentation;
    }
    set
    {
      defaultSortOption = value;
      if (host != null)
        host.SetIndentation(value);
    }
  }

  /// <summary>
  /// Backed by the panel's WordWrap flag; the neighbouring boolean properties likewise each map to
  /// a panel member under a different name, such as ShowLineNumbers to ShowWhitespace.
  /// </summary>
  public bool ShowSpaces
  {
    get
    {
      if (host == null)
        return defaultShowSpaces;
      return host.WordWrap;
    }
    set
    {
      defaultShowSpaces = value;
      if (host != null)
        host.SetWordWrap(value);
    }
  }

  public bool ShowLineNumbers
  {
    get
    {
      if (host == null)
        return defaultShowLineNumbers;
      return host.ShowWhitespace;
    }
    set
    {
      defaultShowLineNumbers = value;
      if (host != null)
        host.SetShowWhitespace(value);
    }
  }

  public bool ShowTabs
  {
    get
    {
      if (host == null)
        return defaultShowTabs;
      return host.AutoComplete;
    }
    set
    {
      defaultShowTabs = value;
      if (host != null)
        host.SetAutoComplete(value);
    }
  }

  public bool ShowGrid
  {
    get
    {
      if (host == null)
        return defaultShowGrid;
      return host.Highlighting;
    }
    set
    {
      defaultShowGrid = value;
      if (host != null)
        host.SetHighlighting(value);
    }
  }

  public bool ShowMarks
  {
    get
    {
      if (host == null)
        return defaultShowMarks;
      return host.ShowLineNumbers;
    }
    set
    {
      defaultShowMarks = value;
      if (host != null)
        host.SetShowLineNumbers(value);
    }
  }

  public bool AutoComplete
  {
    get
    {
      if (host == null)
        return defaultAutoComplete;
      return host.UseBackground;
    }
    set
    {
      defaultAutoComplete = value;
      if (host != null)
        host.SetUseBackground(value);
    }
  }

  /// <summary>
  /// Backed by the panel's LeftMargin value.
  /// </summary>
  public int TabWidth
  {
    get
    {
      if (host == null)
        return defaultTabWidth;
      return host.LeftMargin;
    }
    set
    {
      defaultTabWidth = value;
      if (host != null)
        host.SetLeftMargin(value);
    }
  }

  public int IndentWidth
  {
    get
    {
      if (host == null)
        return defaultIndentWidth;
      return host.RightMargin;
    }
    set
    {
      defaultIndentWidth = value;
      if (host != null)
        host.SetRightMargin(value);
    }
  }

  public int[] RulerStops
  {
    get
    {
      if (host == null)
        return defaultRulerStops;
      return host.SeparatorCodes;
    }
    // With a panel attached, a null value throws on value.Length after the field has already been
    // updated.
    set
    {
      defaultRulerStops = value;
      if (host != null)
      {
        // The panel is first given a new zero-filled array of the same length, then the elements
        // are copied into whatever array SeparatorCodes returns.
        host.SetSeparatorCodes(new int[value.Length]);
        Array.Copy(value, host.SeparatorCodes, value.Length);
      }
    }
  }

  public SyntaxStyle[] StyleItems
  {
    get
    {
      if (host == null)
        return defaultStyleItems;
      return host.Styles;
    }
    set
    {
      defaultStyleItems = value;
      if (host != null)
      {
        host.SetStyles(new SyntaxStyle[value.Length]);
        Array.Copy(value, host.Styles, value.Length);
      }
    }
  }

  public SyntaxCategory[] Categories
  {
    get
    {
      if (host == null)
        return defaultCategories;
      return host.SyntaxRules;
    }
    set
    {
      // The field keeps the caller's array itself, while the panel is given a separate array.
      defaultCategories = value;
      if (host != null)
      {
        // Array.Copy is shallow, so the copy holds the same SyntaxCategory objects; only the array
        // itself is distinct.
        SyntaxCategory[] temp = new SyntaxCategory[value.Length];
        Array.Copy(value, temp, value.Length);
        host.SetSyntaxRules(temp);
      }
    }
  }

  public int HistoryDepth
  {
    get
    {
      if (host == null)
        return defaultHistoryDepth;
      // Read through the panel's SyntaxDocument rather than the panel itself.
      return host.SyntaxDocument.HistoryDepth;
    }
    set
    {
      defaultHistoryDepth = value;
      if (host != null)
        host.SyntaxDocument.HistoryDepth = value;
    }
  }

  public string[] Keywords
  {
    get
    {
      if (host == null)
        return defaultKeywords;
      return host.FontNames;
    }
    // Stores only the field; the getter keeps returning the panel's FontNames while attached.
    set { defaultKeywords = value; }
  }

  public CommandBinding[] ExtraRules
  {
    get
    {
      if (host == null)
        return defaultExtraRules;
      return host.Markers;
    }
    // As with Keywords, the getter reads the panel's Markers while attached, so this value reaches
    // nothing until the panel is detached.
    set { defaultExtraRules = value; }
  }
} // class EditorOptions
} // namespace VelneNo.Editor
