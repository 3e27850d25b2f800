using System.Drawing;

namespace VelneNo.Editor
{
  /// <summary>
  /// The editor's own settings as SyntaxEditSettings reads and writes them (get/set pairs, some
  /// under their hidden names): search options, word delimiters, the background colours by state,
  /// margin, indent, tabs, spaces, word wrap, read-only and drag. Each setter repaints when the
  /// value changes; read-only and word wrap go to the source and the host's own state.
  /// </summary>
  internal partial class SyntaxEditor
  {
    private LineEndingKind searchOptions = Defaults.DefaultLineFlags;
    private char[] delimiters = Defaults.CallOpenToken.ToCharArray();
    private bool customBackground;
    private Color lineBackColor = Color.Empty;
    private Color readOnlyBackColor = Color.Empty;
    private Color disabledBackColor = Color.Empty;
    private Color faceColor = Defaults.LightFaceColor;
    private bool showMargin;
    private bool autoIndent;
    private bool highlightCurrentLine;
    private bool showSpaces;
    private bool showTabs = true;
    private bool dragEnabled;

    public LineEndingKind GetSearchOptions()
    {
      return searchOptions;
    }

    public void SetSearchOptions(LineEndingKind value)
    {
      searchOptions = value;
    }

    /// <summary>Word delimiters.</summary>
    public char[] amq()
    {
      return delimiters;
    }

    public void amr(char[] value)
    {
      delimiters = value ?? new char[0];
    }

    /// <summary>Whether the state background colours below are used.</summary>
    public bool an6()
    {
      return customBackground;
    }

    public void an7(bool value)
    {
      SetAndRepaint(ref customBackground, value);
    }

    public Color GetLineBackColor()
    {
      return lineBackColor;
    }

    public void SetLineBackColor(Color value)
    {
      SetAndRepaint(ref lineBackColor, value);
    }

    public Color GetReadOnlyBackColor()
    {
      return readOnlyBackColor;
    }

    public void SetReadOnlyBackColor(Color value)
    {
      SetAndRepaint(ref readOnlyBackColor, value);
    }

    public Color GetDisabledBackColor()
    {
      return disabledBackColor;
    }

    public void SetDisabledBackColor(Color value)
    {
      SetAndRepaint(ref disabledBackColor, value);
    }

    /// <summary>The face colour SyntaxEditSettings stores as FontName.</summary>
    public Color ak9()
    {
      return faceColor;
    }

    public void ala(Color value)
    {
      SetAndRepaint(ref faceColor, value);
    }

    /// <summary>Show margin.</summary>
    public bool ap8()
    {
      return showMargin;
    }

    public void ap9(bool value)
    {
      SetAndRepaint(ref showMargin, value);
    }

    /// <summary>Auto indent.</summary>
    public bool ak0()
    {
      return autoIndent;
    }

    public void ak1(bool value)
    {
      autoIndent = value;
    }

    /// <summary>SyntaxEditSettings' HighlightCurrentLine.</summary>
    public bool UseControlForeColor
    {
      get { return highlightCurrentLine; }
      set { SetAndRepaint(ref highlightCurrentLine, value); }
    }

    /// <summary>SyntaxEditSettings' ShowSpaces.</summary>
    public bool SyntaxDisabled
    {
      get { return showSpaces; }
      set { SetAndRepaint(ref showSpaces, value); }
    }

    /// <summary>Show tabs.</summary>
    public bool apz()
    {
      return showTabs;
    }

    public void ap0(bool value)
    {
      SetAndRepaint(ref showTabs, value);
    }

    /// <summary>Word wrap.</summary>
    public bool ap1()
    {
      return IsWordWrapEnabled();
    }

    public void ap2(bool value)
    {
      SetWordWrap(value);
    }

    /// <summary>Read-only (the source's read-only mode).</summary>
    public bool ak7()
    {
      return GetDocument().GetReadOnlyMode();
    }

    public void ak8(bool value)
    {
      GetDocument().SetReadOnlyMode(value);
      Invalidate();
    }

    /// <summary>SyntaxEditSettings' IsDragEnabled.</summary>
    public bool GetContextMenuEnabled()
    {
      return dragEnabled;
    }

    public void SetContextMenuEnabled(bool value)
    {
      dragEnabled = value;
      AllowDrop = value;
    }

    private void SetAndRepaint<T>(ref T field, T value)
    {
      if (!Equals(field, value))
      {
        field = value;
        Invalidate();
      }
    }
  }
}
