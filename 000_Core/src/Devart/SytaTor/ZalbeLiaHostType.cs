namespace Devart.SytaTor
{
  /// <summary>
  /// The kind of window that hosts the code-insight engine.
  /// </summary>
  public enum ZalbeLiaHostType
  {
    Text,
    TextEditor,
    Grid,
    Native,
    NetBeans,
    Olap,
    SSMS,
    VS,
    VisualStudio,
    Wpf
  }
}
