using System.IO;
using System.Text;
using Devart.Shell;

namespace Devart.SytaTor.Utils
{
  /// <summary>
  /// A script file's text, read in the file's encoding when it is asked for (so that a folder's files are read one by one).
  /// </summary>
  public class FileBuffer : ITextBuffer
  {
    private readonly string fileName;
    private readonly Encoding encoding;

    public FileBuffer(string fileName, Encoding encoding)
    {
      this.fileName = fileName;
      this.encoding = encoding;
    }

    public string GetText()
    {
      return encoding == null ? File.ReadAllText(fileName) : File.ReadAllText(fileName, encoding);
    }
  }
}
