/*
 * Edits the PkgDefSearchPath line of an IDE's own pkgdef, a quoted list separated by semicolons.
 * Adding appends InstallDir only when it is not already a whole entry. Removing deletes the entry
 * and one following semicolon. All other lines stay unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PkgDefFileUpdater
{
  class SystemPackageFile : IntegrationFile
  {
    public SystemPackageFile(Settings settings) :
      base(settings)
    {
    }

    public override bool IsSystem
    {
      get { return true; }
    }

    protected override bool UpdateLine(ref string line)
    {
      bool result = false;
      if (line.Contains("\"PkgDefSearchPath\""))
      {
        int length;
        // Adding C:\P to "A;B" gives "A;B;C:\P;". Removing it from there deletes "C:\P;", leaving
        // "A;B;".
        int pathIndex = FindPath(line, Settings.InstallDir, out length);
        if (Settings.Remove)
        {
          // FindPath never returns 0, because a match needs a preceding quote or semicolon.
          if (result = pathIndex > 0)
          {
            if (line[pathIndex + length] == ';')
              length++;

            line = line.Remove(pathIndex, length);
          }
        }
        else
        if (pathIndex < 0)
        {
          pathIndex = line.LastIndexOf('\"');
          if (result = pathIndex > 0)
          {
            // Skips the extra semicolon when the list already ends with one, so no empty entry is
            // made.
            string prefix = line[pathIndex - 1] == ';' ? String.Empty : ";";
            string newPath = prefix + Settings.InstallDir + ';';
            line = line.Insert(pathIndex, newPath);
          }
        }
      }
      return result;
    }

    // Returns the index of the path only where it forms a whole entry of the list, with or without
    // a trailing slash, or -1; length is that of the entry.
    private static int FindPath(string line, string path, out int length)
    {
      int index = line.IndexOf(path);
      while (index >= 0)
      {
        int end = index + path.Length;
        if (end < line.Length && (line[end] == '\\' || line[end] == '/'))
          end++;
        if (index > 0 && (line[index - 1] == ';' || line[index - 1] == '\"') &&
            end < line.Length && (line[end] == ';' || line[end] == '\"'))
        {
          length = end - index;
          return index;
        }
        // Continues from the next character, so a prefix hit such as C:\P inside C:\Pro is
        // rejected and the search moves on.
        index = line.IndexOf(path, index + 1);
      }
      length = 0;
      return -1;
    }
  }
}
