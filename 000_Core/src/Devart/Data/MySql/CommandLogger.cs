using System.IO;

namespace Devart.Data.MySql
{
  /// <summary>
  /// Where a connection's commands write the text they run (DbCommandBase.GetLogger): nowhere
  /// until a writer is set.
  /// </summary>
  internal class CommandLogger
  {
    private TextWriter writer;

    public void SetWriter(TextWriter value)
    {
      writer = value;
    }

    public void Log(string text)
    {
      TextWriter current = writer;
      if (current != null)
        current.WriteLine(text);
    }
  }
}
