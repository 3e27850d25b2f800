namespace Devart.Shell
{
  /// <summary>
  /// Ids of the shell's own images in the image repository that callers pass as int (see
  /// Devart.Shell.Resources.ShellImages for the first ones of the shell's strip 1): the images of
  /// the document categories page, of the text and XML documents, and the information sign.
  /// </summary>
  public static class ImageIndex
  {
    public const int NewCategory = 105;

    public const int Drop = 106;

    public const int Preview = 107;

    public const int TextFile = 108;

    public const int TextFormatFile = 109;

    public const int XmlFile = 110;

    /// <summary>The information sign of the error list's messages (070's ErrorListControl).</summary>
    public const int InformationTriangle2Messages = 22;
  }
}
