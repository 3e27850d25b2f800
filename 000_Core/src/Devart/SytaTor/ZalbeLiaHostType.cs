namespace Devart.SytaTor
{
  /// <summary>
  /// The kind of window that hosts the code-insight engine.
  /// </summary>
  public enum ZalbeLiaHostType
  {
    Text,
    /// <summary>The studio's own (Windows Forms) editor, 022's name for the Text host.</summary>
    Native = Text,
    TextEditor,
    Grid,
    NetBeans,
    Olap,
    SSMS,
    VS,
    VisualStudio,
    Wpf
  }
}
