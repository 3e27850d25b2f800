using System;
using System.IO;
using System.Text;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// A TextWriter that hands what a script generator writes on to its owner's output (text and single characters).
  /// </summary>
  public class DmlGeneratorTextWriter : TextWriter
  {
    private readonly Encoding encoding;
    private readonly Action<string, bool> writeText;
    private readonly Action<char> writeChar;

    /// <param name="writeText">Takes a piece of text and whether it goes through the formatter (false here: it is written as it is).</param>
    public DmlGeneratorTextWriter(Encoding encoding, Action<string, bool> writeText, Action<char> writeChar)
    {
      this.encoding = encoding;
      this.writeText = writeText;
      this.writeChar = writeChar;
    }

    public override Encoding Encoding
    {
      get { return encoding; }
    }

    public override void Write(char value)
    {
      writeChar(value);
    }

    public override void Write(string value)
    {
      if (!string.IsNullOrEmpty(value))
        writeText(value, false);
    }

    public override void Write(char[] buffer, int index, int count)
    {
      Write(new string(buffer, index, count));
    }
  }
}
