/*
 * Reads and writes whole text files, retrying when an IOException occurs, such as when another
 * process briefly locks the file. Each attempt opens the file afresh; on failure it waits delay
 * milliseconds and tries again, and once the retries are used up the exception is rethrown. Other
 * exception types propagate at once.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Devart.Data
{
  internal class FileHelper
  {
    public static string ReadAllTextRetry(string path, int delay = 100, int retries = 10)
    {
      string text = null;
      while (true)
      {
        StreamReader reader = null;
        try
        {
          // FileShare.Read admits other readers but makes writers fail while the file is open; a
          // missing file raises FileNotFoundException, which is an IOException, so it is retried
          // too.
          reader = new StreamReader(File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read));
          text = reader.ReadToEnd();
          break;
        }
        catch (IOException)
        {
          // Post-decrement: retries = 10 allows 11 attempts and 10 sleeps, about one second with
          // the default delay, while retries = 0 allows a single attempt.
          if (retries-- <= 0)
            throw;
          Thread.Sleep(delay);
        }
        finally
        {
          // This also runs after the break, so the file is closed on success and on every failed
          // attempt.
          if (reader != null)
            reader.Close();
        }
      }
      return text;
    }

    public static string[] ReadAllLinesRetry(string path, int delay = 100, int retries = 10)
    {
      // The list is created outside the loop and emptied at the start of each attempt, so lines
      // read before a failed attempt are not kept.
      List<string> lines = new List<string>();
      while (true)
      {
        StreamReader reader = null;
        try
        {
          reader = new StreamReader(File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read));
          lines.Clear();
          while (!reader.EndOfStream)
            lines.Add(reader.ReadLine());
          break;
        }
        catch (IOException)
        {
          if (retries-- <= 0)
            throw;
          Thread.Sleep(delay);
        }
        finally
        {
          if (reader != null)
            reader.Close();
        }
      }
      return lines.ToArray();
    }

    public static void WriteAllTextRetry(string path, string contents, int delay = 100, int retries = 10)
    {
      while (true)
      {
        StreamWriter writer = null;
        try
        {
          // FileMode.Create creates or truncates the file and FileShare.None holds it exclusively;
          // a retry truncates again, dropping any partial write.
          writer = new StreamWriter(File.Open(path, FileMode.Create, FileAccess.Write, FileShare.None));
          writer.Write(contents);
          break;
        }
        catch (IOException)
        {
          if (retries-- <= 0)
            throw;
          Thread.Sleep(delay);
        }
        finally
        {
          if (writer != null)
            writer.Close();
        }
      }
    }

    public static void WriteAllLinesRetry(string path, string[] lines, int delay = 100, int retries = 10)
    {
      while (true)
      {
        StreamWriter writer = null;
        try
        {
          writer = new StreamWriter(File.Open(path, FileMode.Create, FileAccess.Write, FileShare.None));
          foreach (string line in lines)
            writer.WriteLine(line);
          break;
        }
        catch (IOException)
        {
          if (retries-- <= 0)
            throw;
          Thread.Sleep(delay);
        }
        finally
        {
          if (writer != null)
            writer.Close();
        }
      }
    }
  }
}
