/*
 * Reads the whole file named by Settings.FilePath into memory when constructed. A subclass then
 * rewrites lines one at a time through UpdateLine, and SaveContent writes the result to any number
 * of paths. UpdateContent must run before SaveContent for the edits to be saved.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PkgDefFileUpdater
{
  abstract class IntegrationFile
  {
    public IntegrationFile(Settings settings)
    {
      this.settings = settings;
      fileLines = File.ReadLines(settings.FilePath).ToList();
    }

    public Settings Settings
    {
      get { return settings; }
    }

    public virtual bool IsSystem
    {
      get { return false; }
    }

    public void SaveContent(string path)
    {
      if (fileLines != null && !string.IsNullOrEmpty(path))
      {
        string dir = Path.GetDirectoryName(path);
        if (!Directory.Exists(dir))
          Directory.CreateDirectory(dir);
        File.WriteAllLines(path, fileLines);
      }
    }

    /// <summary>
    /// The |= operator does not short-circuit, so every line is still visited after the first
    /// change. The result is true if any line changed.
    /// </summary>
    public bool UpdateContent()
    {
      bool isChanged = false;
      for (int i = 0; i < fileLines.Count; i++)
      {
        string line = fileLines[i];
        isChanged |= UpdateLine(ref line);
        fileLines[i] = line;
      }
      return isChanged;
    }

    protected abstract bool UpdateLine(ref string line);

    private Settings settings;
    private List<string> fileLines;
  }
}
