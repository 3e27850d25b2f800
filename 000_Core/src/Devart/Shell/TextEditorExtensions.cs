using Devart.Shell.Common.Utils;

namespace Devart.Shell
{
  /// <summary>The form of ITextEditor.LoadFromFile that callers use with the file alone: read in the encoding its byte order mark tells.</summary>
  public static class TextEditorExtensions
  {
    public static bool LoadFromFile(this ITextEditor editor, string fileName)
    {
      return editor.LoadFromFile(fileName, FileUtils.GetFileEncoding(fileName));
    }
  }
}
