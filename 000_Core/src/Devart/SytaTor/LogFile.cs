using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Devart.SytaTor
{
  /// <summary>
  /// A log of an operation written to a text file: Start opens it (a new file), Stop or Dispose closes it.
  /// </summary>
  public class LogFile : IDisposable
  {
    private readonly string fileName;
    private readonly Encoding encoding;
    private StreamWriter writer;

    public LogFile(string fileName, Encoding encoding)
    {
      this.fileName = fileName;
      this.encoding = encoding;
    }

    public string FileName
    {
      get { return fileName; }
    }

    public void Start()
    {
      string directory = Path.GetDirectoryName(Path.GetFullPath(fileName));
      if (!Directory.Exists(directory))
        Directory.CreateDirectory(directory);
      writer = new StreamWriter(fileName, false, encoding);
      writer.AutoFlush = true;
    }

    public void Write(string text)
    {
      if (writer != null)
        writer.Write(text);
    }

    public void WriteLine(string text)
    {
      if (writer != null)
        writer.WriteLine(text);
    }

    /// <summary>Writes an error line, stamped with the time it happened.</summary>
    public void WriteError(string message)
    {
      WriteLine(string.Format(CultureInfo.CurrentCulture, "[{0}] {1}", DateTime.Now, message));
    }

    public void Stop()
    {
      if (writer != null)
      {
        writer.Dispose();
        writer = null;
      }
    }

    public void Dispose()
    {
      Stop();
    }
  }
}
