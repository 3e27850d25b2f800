using VelneNo.Common;

namespace VelneNo.Editor
{
  /// <summary>
  /// The editor's style and settings parts that SyntaxEditSettings saves and restores (each one
  /// makes and takes its own snapshot): the line styles (apf), the print manager (aph), the
  /// special-character style (apl), the bookmark style (apn), the link style (apr), the spelling
  /// underline style (apv), and the render mode. Each part is made on first use, bound to this host.
  /// </summary>
  internal partial class EditorHost2
  {
    private StyleCollection lineStyles;
    private EditorPrintManager printManager;
    private StyleSettings specialChars;
    private EditorStyle bookmarkStyle;
    private LinkBehavior linkStyle;
    private LineStyle spellStyle;
    private StandardStyles renderMode = Defaults.DefaultViewMode;

    public StyleCollection apf()
    {
      if (lineStyles == null)
        lineStyles = new StyleCollection(this as SyntaxEditor);
      return lineStyles;
    }

    public EditorPrintManager aph()
    {
      if (printManager == null)
        printManager = new EditorPrintManager(this);
      return printManager;
    }

    public StyleSettings apl()
    {
      if (specialChars == null)
        specialChars = new StyleSettings(this);
      return specialChars;
    }

    public EditorStyle apn()
    {
      if (bookmarkStyle == null)
        bookmarkStyle = new EditorStyle(this);
      return bookmarkStyle;
    }

    public LinkBehavior apr()
    {
      if (linkStyle == null)
        linkStyle = new LinkBehavior(this);
      return linkStyle;
    }

    public LineStyle apv()
    {
      if (spellStyle == null)
        spellStyle = new LineStyle(this);
      return spellStyle;
    }

    /// <summary>The render mode (SyntaxEditSettings.Options; the print copy is set to Default).</summary>
    public StandardStyles ap3()
    {
      return renderMode;
    }

    public void SetRenderMode(StandardStyles value)
    {
      if (renderMode != value)
      {
        renderMode = value;
        Invalidate();
      }
    }
  }
}
