using Devart.Shell;

namespace Devart.SytaTor.Utils
{
  /// <summary>
  /// A script's text held in memory.
  /// </summary>
  public class StringTextBuffer : ITextBuffer
  {
    private readonly string text;

    public StringTextBuffer(string text)
    {
      this.text = text ?? string.Empty;
    }

    public string GetText()
    {
      return text;
    }
  }
}
