/*
 * Keeps the editor's settings in a shape that XmlSerializer writes and reads under the root
 * element SyntaxEdit. Each property works in two modes. While no SyntaxEditor model is attached,
 * it reads and writes only its private field. Once a model is attached, its getter reads the model
 * live and its setter writes both the field and the model. AttachModel stores a model and then
 * pushes every field into it through the setters, so values read from XML reach the editor.
 * PullFromModel goes the other way and copies the model's current values into the fields. Colors
 * travel as text through ColorText.
 */
using System.Drawing;
using System.Windows.Forms;
using VelneNo.Common;
using VelneNo.Syntax;
using System.Xml.Serialization;

namespace VelneNo.Editor
{
  /// <summary>
  /// Serialization goes through the getters, so saving while a model is attached writes the
  /// editor's live values rather than the fields. PopupMenu is the one property marked XmlIgnore
  /// and kept out of the XML.
  /// </summary>
  [XmlRoot("SyntaxEdit")]
  internal class SyntaxEditSettings
  {
    #region Constructors and destructors

    /// <summary>
    /// XmlSerializer calls this parameterless constructor when reading. It sets the fallback values
    /// used until a model is attached: ShowTabs and WordWrap on, search options and delimiters from
    /// Defaults, the three back colors set to the Name of Color.Empty, and FontName set to the Name
    /// of Defaults.LightFaceColor. The other booleans stay false and every state object stays null,
    /// which AttachModel skips.
    /// </summary>
    public SyntaxEditSettings()
    {
      m_ShowTabs = true;
      m_WordWrap = true;
      m_SearchOptions = Defaults.DefaultLineFlags;
      m_Delimiters = Defaults.CallOpenToken.ToCharArray();
      Color t_cr = Color.Empty;
      m_LineBackColor = t_cr.Name;
      t_cr = Color.Empty;
      m_ReadOnlyBackColor = t_cr.Name;
      t_cr = Color.Empty;
      m_DisabledBackColor = t_cr.Name;
      m_FontName = Defaults.LightFaceColor.Name;
    }

    /// <summary>
    /// Chains to the defaults, then stores the model without pushing anything into it, unlike
    /// AttachModel. From here on the getters read the model, and the defaults only show again if
    /// AttachModel is later given null.
    /// </summary>
    public SyntaxEditSettings(SyntaxEditor model) : this()
    {
      m_Model = model;
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Does nothing when detached. Otherwise each assignment reads a property whose getter goes to
    /// the model, so the fields end up holding a copy of the editor's current values, including the
    /// state objects obtained from its parts. Only after every field is filled does each non-null
    /// state object get its own Refresh, Capture, LoadFromHost, PullFromTarget or LoadFromOwner
    /// call.
    /// </summary>
    public virtual void PullFromModel()
    {
      if (m_Model == null)
        return;

      m_AutoIndent = AutoIndent;
      m_HighlightCurrentLine = HighlightCurrentLine;
      m_ShowSpaces = ShowSpaces;
      m_ShowTabs = ShowTabs;
      m_WordWrap = WordWrap;
      m_ShowMargin = ShowMargin;
      m_SearchOptions = SearchOptions;
      m_Delimiters = Delimiters;
      m_CustomBackground = CustomBackground;
      m_LineBackColor = LineBackColor;
      m_ReadOnlyBackColor = ReadOnlyBackColor;
      m_DisabledBackColor = DisabledBackColor;
      m_Folding = Folding;
      m_Brackets = Brackets;
      m_Snippets = Snippets;
      m_Markers = Markers;
      m_Lines = Lines;
      m_Bookmarks = Bookmarks;
      m_Errors = Errors;
      m_Indents = Indents;
      m_Carets = Carets;
      m_Selections = Selections;
      m_Highlights = Highlights;
      m_Completions = Completions;
      m_Scrolling = Scrolling;
      m_PageSettings = PageSettings;
      m_Tooltips = Tooltips;
      m_ReadOnly = ReadOnly;
      m_IsDragEnabled = IsDragEnabled;
      // PopupMenu is copied as well, even though XmlIgnore keeps it out of saved XML.
      m_PopupMenu = PopupMenu;
      m_Options = Options;
      m_FontName = FontName;

      // A state object that the model part returned as null is skipped here.
      if (m_Folding != null)
        m_Folding.Refresh();
      if (m_Brackets != null)
        m_Brackets.LoadFromHost();
      if (m_Snippets != null)
        m_Snippets.PullFromTarget();
      if (m_Markers != null)
        m_Markers.Capture();
      if (m_Lines != null)
        m_Lines.Capture();
      if (m_Bookmarks != null)
        m_Bookmarks.Refresh();
      if (m_Errors != null)
        m_Errors.Refresh();
      if (m_Indents != null)
        m_Indents.Capture();
      if (m_Carets != null)
        m_Carets.LoadFromHost();
      if (m_Selections != null)
        m_Selections.Refresh();
      if (m_Highlights != null)
        m_Highlights.Capture();
      if (m_Completions != null)
        m_Completions.Refresh();
      if (m_Scrolling != null)
        m_Scrolling.Refresh();
      if (m_PageSettings != null)
        m_PageSettings.Refresh();
      if (m_Tooltips != null)
        m_Tooltips.LoadFromOwner();
    }

    /// <summary>
    /// m_Model must be set first, because each following assignment goes through a setter, which
    /// writes the model only when m_Model is non-null. Booleans, search options, delimiters,
    /// colors, Options and FontName are always pushed, so their defaults overwrite the model. Each
    /// state object is restored only when non-null; otherwise that part of the model keeps its
    /// state. Passing null detaches, and the setters then just rewrite the fields with their own
    /// values.
    /// </summary>
    public virtual void AttachModel(SyntaxEditor model)
    {
      m_Model = model;
      AutoIndent = m_AutoIndent;
      HighlightCurrentLine = m_HighlightCurrentLine;
      ShowSpaces = m_ShowSpaces;
      ShowTabs = m_ShowTabs;
      WordWrap = m_WordWrap;
      Folding = m_Folding;
      Brackets = m_Brackets;
      Snippets = m_Snippets;
      Markers = m_Markers;
      Lines = m_Lines;
      Bookmarks = m_Bookmarks;
      Errors = m_Errors;
      Indents = m_Indents;
      Carets = m_Carets;
      Selections = m_Selections;
      Highlights = m_Highlights;
      Completions = m_Completions;
      Scrolling = m_Scrolling;
      PageSettings = m_PageSettings;
      Tooltips = m_Tooltips;
      ShowMargin = m_ShowMargin;
      SearchOptions = m_SearchOptions;
      Delimiters = m_Delimiters;
      CustomBackground = m_CustomBackground;
      LineBackColor = m_LineBackColor;
      ReadOnlyBackColor = m_ReadOnlyBackColor;
      DisabledBackColor = m_DisabledBackColor;
      ReadOnly = m_ReadOnly;
      IsDragEnabled = m_IsDragEnabled;
      // Sets the model's ContextMenu to m_PopupMenu, which is null unless it was assigned in
      // memory, since XML never fills it.
      PopupMenu = m_PopupMenu;
      Options = m_Options;
      FontName = m_FontName;
    }
    #endregion

    #region Properties

    /// <summary>
    /// Like the other value properties, the getter returns the model's value when attached and the
    /// field otherwise. The setter updates the field first and then the model if attached, so the
    /// field also keeps the last assigned value while attached.
    /// </summary>
    public LineEndingKind SearchOptions
    {
      get
      {
        if (m_Model == null)
          return m_SearchOptions;
        else
          return m_Model.GetSearchOptions();
      }

      set
      {
        m_SearchOptions = value;
        if (m_Model != null)
          m_Model.SetSearchOptions(value);
      }
    }

    /// <summary>
    /// Goes to the model through amq and amr. The field keeps the caller's array reference itself.
    /// </summary>
    public char[] Delimiters
    {
      get
      {
        if (m_Model == null)
          return m_Delimiters;
        else
          return m_Model.amq();
      }

      set
      {
        m_Delimiters = value;
        if (m_Model != null)
          m_Model.amr(value);
      }
    }

    /// <summary>
    /// Backed by the model's an6 and an7.
    /// </summary>
    public bool CustomBackground
    {
      get
      {
        if (m_Model == null)
          return m_CustomBackground;
        else
          return m_Model.an6();
      }

      set
      {
        m_CustomBackground = value;
        if (m_Model != null)
          m_Model.an7(value);
      }
    }

    /// <summary>
    /// Held as text. The getter turns the model's line back color into text with
    /// ColorText.ColorToText. The setter keeps the string as given in the field and passes
    /// ColorText.ParseColor of it to the model.
    /// </summary>
    public string LineBackColor
    {
      get
      {
        if (m_Model == null)
          return m_LineBackColor;
        else
          return ColorText.ColorToText(m_Model.GetLineBackColor());
      }

      set
      {
        m_LineBackColor = value;
        if (m_Model != null)
          m_Model.SetLineBackColor(ColorText.ParseColor(value));
      }
    }

    /// <summary>
    /// Uses the same text conversion as LineBackColor, for the read-only back color.
    /// </summary>
    public string ReadOnlyBackColor
    {
      get
      {
        if (m_Model == null)
          return m_ReadOnlyBackColor;
        else
          return ColorText.ColorToText(m_Model.GetReadOnlyBackColor());
      }

      set
      {
        m_ReadOnlyBackColor = value;
        if (m_Model != null)
          m_Model.SetReadOnlyBackColor(ColorText.ParseColor(value));
      }
    }

    /// <summary>
    /// Uses the same text conversion as LineBackColor, for the disabled back color.
    /// </summary>
    public string DisabledBackColor
    {
      get
      {
        if (m_Model == null)
          return m_DisabledBackColor;
        else
          return ColorText.ColorToText(m_Model.GetDisabledBackColor());
      }

      set
      {
        m_DisabledBackColor = value;
        if (m_Model != null)
          m_Model.SetDisabledBackColor(ColorText.ParseColor(value));
      }
    }

    /// <summary>
    /// State-object properties like this one obtain a state object from a part of the model on each
    /// get and hand it back to that part's restore method on set. A null value is stored in the
    /// field but never sent to the model.
    /// </summary>
    public EditorOptionsBinder PageSettings
    {
      get
      {
        // The model part is cast to a concrete type, so a part of any other type makes this throw
        // InvalidCastException; the state properties below do the same.
        if (m_Model == null)
          return m_PageSettings;
        else
          return (EditorOptionsBinder)((PrintPreviewPageList)m_Model.apj()).CreateState();
      }

      set
      {
        m_PageSettings = value;
        if (m_Model != null && value != null)
          ((PrintPreviewPageList)m_Model.apj()).RestoreState(value);
      }
    }

    /// <summary>
    /// Backed by the model's ap8 and ap9.
    /// </summary>
    public bool ShowMargin
    {
      get
      {
        if (m_Model == null)
          return m_ShowMargin;
        else
          return m_Model.ap8();
      }

      set
      {
        m_ShowMargin = value;
        if (m_Model != null)
          m_Model.ap9(value);
      }
    }

    /// <summary>
    /// Backed by the model's ak0 and ak1.
    /// </summary>
    public bool AutoIndent
    {
      get
      {
        if (m_Model == null)
          return m_AutoIndent;
        else
          return m_Model.ak0();
      }

      set
      {
        m_AutoIndent = value;
        if (m_Model != null)
          m_Model.ak1(value);
      }
    }

    /// <summary>
    /// Backed by the model's UseControlForeColor property.
    /// </summary>
    public bool HighlightCurrentLine
    {
      get
      {
        if (m_Model == null)
          return m_HighlightCurrentLine;
        else
          return m_Model.UseControlForeColor;
      }

      set
      {
        m_HighlightCurrentLine = value;
        if (m_Model != null)
          m_Model.UseControlForeColor = value;
      }
    }

    /// <summary>
    /// Backed by the model's SyntaxDisabled property.
    /// </summary>
    public bool ShowSpaces
    {
      get
      {
        if (m_Model == null)
          return m_ShowSpaces;
        else
          return m_Model.SyntaxDisabled;
      }

      set
      {
        m_ShowSpaces = value;
        if (m_Model != null)
          m_Model.SyntaxDisabled = value;
      }
    }

    /// <summary>
    /// Backed by the model's apz and ap0.
    /// </summary>
    public bool ShowTabs
    {
      get
      {
        if (m_Model == null)
          return m_ShowTabs;
        else
          return m_Model.apz();
      }

      set
      {
        m_ShowTabs = value;
        if (m_Model != null)
          m_Model.ap0(value);
      }
    }

    /// <summary>
    /// Backed by the model's ap1 and ap2.
    /// </summary>
    public bool WordWrap
    {
      get
      {
        if (m_Model == null)
          return m_WordWrap;
        else
          return m_Model.ap1();
      }

      set
      {
        m_WordWrap = value;
        if (m_Model != null)
          m_Model.ap2(value);
      }
    }

    /// <summary>
    /// The get uses the TextEditor's SaveViewState and the set uses RestoreViewState.
    /// </summary>
    public FlagBinder Folding
    {
      get
      {
        if (m_Model == null)
          return m_Folding;
        else
          return (FlagBinder)((TextEditor)m_Model.ao6()).SaveViewState();
      }

      set
      {
        m_Folding = value;
        if (m_Model != null && value != null)
          ((TextEditor)m_Model.ao6()).RestoreViewState(value);
      }
    }

    public ElementBinding Brackets
    {
      get
      {
        if (m_Model == null)
          return m_Brackets;
        else
          return (ElementBinding)((TextSelectionController)m_Model.ao7()).CreateSnapshot();
      }

      set
      {
        m_Brackets = value;
        if (m_Model != null && value != null)
          ((TextSelectionController)m_Model.ao7()).RestoreSnapshot(value);
      }
    }

    public TextFormatSettings Snippets
    {
      get
      {
        if (m_Model == null)
          return m_Snippets;
        else
          return (TextFormatSettings)((Gutter)m_Model.ao9()).CreateSnapshot();
      }

      set
      {
        m_Snippets = value;
        if (m_Model != null && value != null)
          ((Gutter)m_Model.ao9()).RestoreSnapshot(value);
      }
    }

    public RulerState Markers
    {
      get
      {
        if (m_Model == null)
          return m_Markers;
        else
          return (RulerState)((RulerOptions)m_Model.apb()).Snapshot();
      }

      set
      {
        m_Markers = value;
        if (m_Model != null && value != null)
          ((RulerOptions)m_Model.apb()).Restore(value);
      }
    }

    public StyleCollectionState Lines
    {
      get
      {
        if (m_Model == null)
          return m_Lines;
        else
          return (StyleCollectionState)((StyleCollection)m_Model.apf()).CreateState();
      }

      set
      {
        m_Lines = value;
        if (m_Model != null && value != null)
          ((StyleCollection)m_Model.apf()).RestoreState(value);
      }
    }

    public StyleBinder Bookmarks
    {
      get
      {
        if (m_Model == null)
          return m_Bookmarks;
        else
          return (StyleBinder)((EditorStyle)m_Model.apn()).CreateState();
      }

      set
      {
        m_Bookmarks = value;
        if (m_Model != null && value != null)
          ((EditorStyle)m_Model.apn()).RestoreState(value);
      }
    }

    public ErrorSettings Errors
    {
      get
      {
        if (m_Model == null)
          return m_Errors;
        else
          return (ErrorSettings)((EditorPrintManager)m_Model.aph()).CreateMemento();
      }

      set
      {
        m_Errors = value;
        if (m_Model != null && value != null)
          ((EditorPrintManager)m_Model.aph()).RestoreMemento(value);
      }
    }

    public StyleSettingsSnapshot Indents
    {
      get
      {
        if (m_Model == null)
          return m_Indents;
        else
          return (StyleSettingsSnapshot)((StyleSettings)m_Model.apl()).CreateSnapshot();
      }

      set
      {
        m_Indents = value;
        if (m_Model != null && value != null)
          ((StyleSettings)m_Model.apl()).RestoreSnapshot(value);
      }
    }

    /// <summary>
    /// Restores by handing the value, typed as object, to the document's method a.
    /// </summary>
    public DocumentBinding Carets
    {
      get
      {
        if (m_Model == null)
          return m_Carets;
        else
          return (DocumentBinding)((SourceEditor)m_Model.GetDocument()).CreateSnapshot();
      }

      set
      {
        m_Carets = value;
        if (m_Model != null && value != null)
          ((SourceEditor)m_Model.GetDocument()).a((object)value);
      }
    }

    public RichTextSettingsBinder Selections
    {
      get
      {
        if (m_Model == null)
          return m_Selections;
        else
          return (RichTextSettingsBinder)((RichTextScrollManager)m_Model.apx()).CreateMemento();
      }

      set
      {
        m_Selections = value;
        if (m_Model != null && value != null)
          ((RichTextScrollManager)m_Model.apx()).RestoreMemento(value);
      }
    }

    public EditorStateSnapshot Highlights
    {
      get
      {
        if (m_Model == null)
          return m_Highlights;
        else
          return (EditorStateSnapshot)((EditorHost)m_Model.apt()).CreateState();
      }

      set
      {
        m_Highlights = value;
        if (m_Model != null && value != null)
          ((EditorHost)m_Model.apt()).RestoreState(value);
      }
    }

    public FontStyleBinder Completions
    {
      get
      {
        if (m_Model == null)
          return m_Completions;
        else
          return (FontStyleBinder)((LinkBehavior)m_Model.apr()).CreateSnapshot();
      }

      set
      {
        m_Completions = value;
        if (m_Model != null && value != null)
          ((LinkBehavior)m_Model.apr()).RestoreSnapshot(value);
      }
    }

    public ScrollSettings Scrolling
    {
      get
      {
        if (m_Model == null)
          return m_Scrolling;
        else
          return (ScrollSettings)((LineStyle)m_Model.apv()).CreateSnapshot();
      }

      set
      {
        m_Scrolling = value;
        if (m_Model != null && value != null)
          ((LineStyle)m_Model.apv()).RestoreSnapshot(value);
      }
    }

    public StyleSnapshot Tooltips
    {
      get
      {
        if (m_Model == null)
          return m_Tooltips;
        else
          return (StyleSnapshot)((TextStyleModel)m_Model.app()).CreateSnapshot();
      }

      set
      {
        m_Tooltips = value;
        if (m_Model != null && value != null)
          ((TextStyleModel)m_Model.app()).RestoreSnapshot(value);
      }
    }

    /// <summary>
    /// Backed by the model's ak7 and ak8.
    /// </summary>
    public bool ReadOnly
    {
      get
      {
        if (m_Model == null)
          return m_ReadOnly;
        else
          return m_Model.ak7();
      }

      set
      {
        m_ReadOnly = value;
        if (m_Model != null)
          m_Model.ak8(value);
      }
    }

    /// <summary>
    /// Backed by the model's GetContextMenuEnabled and SetContextMenuEnabled.
    /// </summary>
    public bool IsDragEnabled
    {
      get
      {
        if (m_Model == null)
          return m_IsDragEnabled;
        else
          return m_Model.GetContextMenuEnabled();
      }

      set
      {
        m_IsDragEnabled = value;
        if (m_Model != null)
          m_Model.SetContextMenuEnabled(value);
      }
    }

    /// <summary>
    /// Excluded from XML by XmlIgnore, so it survives only in memory. The setter still writes the
    /// model's ContextMenu when attached.
    /// </summary>
    [XmlIgnore]
    public ContextMenu PopupMenu
    {
      get
      {
        if (m_Model == null)
          return m_PopupMenu;
        else
          return m_Model.ContextMenu;
      }

      set
      {
        m_PopupMenu = value;
        if (m_Model != null)
          m_Model.ContextMenu = value;
      }
    }

    /// <summary>
    /// Reads through ap3 but writes through SetRenderMode.
    /// </summary>
    public StandardStyles Options
    {
      get
      {
        if (m_Model == null)
          return m_Options;
        else
          return m_Model.ap3();
      }

      set
      {
        m_Options = value;
        if (m_Model != null)
          m_Model.SetRenderMode(value);
      }
    }

    /// <summary>
    /// Held as color text like the back colors. The getter converts the model's ak9 value with
    /// ColorToText, and the setter passes ParseColor of the string to ala.
    /// </summary>
    public string FontName
    {
      get
      {
        if (m_Model == null)
          return m_FontName;
        else
          return ColorText.ColorToText(m_Model.ak9());
      }

      set
      {
        m_FontName = value;
        if (m_Model != null)
          m_Model.ala(ColorText.ParseColor(value));
      }
    }
    #endregion

    #region Fields

    /// <summary>
    /// A null value means detached, and every property then uses only its field. It is set by the
    /// second constructor or by AttachModel.
    /// </summary>
    private SyntaxEditor m_Model;

    /// <summary>
    /// Backing fields hold the values written to and read from XML while detached, and the values
    /// AttachModel pushes into a model.
    /// </summary>
    private bool m_AutoIndent;

    private bool m_HighlightCurrentLine;

    private bool m_ShowSpaces;

    private bool m_ShowTabs;

    private bool m_WordWrap;

    private bool m_ShowMargin;

    private bool m_CustomBackground;

    private LineEndingKind m_SearchOptions;

    private char[] m_Delimiters;

    private string m_LineBackColor;

    private string m_ReadOnlyBackColor;

    private string m_DisabledBackColor;

    /// <summary>
    /// These hold state objects from the model's parts; a null value means AttachModel leaves that
    /// part of the model as it was.
    /// </summary>
    private FlagBinder m_Folding;

    private ElementBinding m_Brackets;

    private TextFormatSettings m_Snippets;

    private RulerState m_Markers;

    private StyleCollectionState m_Lines;

    private StyleBinder m_Bookmarks;

    private ErrorSettings m_Errors;

    private StyleSettingsSnapshot m_Indents;

    private DocumentBinding m_Carets;

    private RichTextSettingsBinder m_Selections;

    private EditorStateSnapshot m_Highlights;

    private FontStyleBinder m_Completions;

    private ScrollSettings m_Scrolling;

    private EditorOptionsBinder m_PageSettings;

    private StyleSnapshot m_Tooltips;

    private bool m_ReadOnly;

    private bool m_IsDragEnabled;

    /// <summary>
    /// Never filled from XML, because its property is XmlIgnore.
    /// </summary>
    private ContextMenu m_PopupMenu;

    private StandardStyles m_Options;

    private string m_FontName;
    #endregion
  }
}
