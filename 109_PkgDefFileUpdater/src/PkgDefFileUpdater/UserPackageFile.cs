/*
 * Prefixes the quoted value of each "CodeBase" line with InstallDir. Every such line counts as
 * changed, so a file that has one is always saved.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PkgDefFileUpdater
{
  class UserPackageFile : IntegrationFile
  {
    public UserPackageFile(Settings settings) :
      base(settings)
    {
    }

    protected override bool UpdateLine(ref string line)
    {
      int codeBaseIndex = line.IndexOf("\"CodeBase\"");
      if (codeBaseIndex >= 0)
      {
        int pathIndex = line.IndexOf('=', codeBaseIndex) + 1;
        pathIndex = line.IndexOf('"', pathIndex) + 1;
        int pathEnd = line.IndexOf('"', pathIndex);

        string path = line.Substring(pathIndex, pathEnd - pathIndex);
        // For example, C:\P plus "Foo.dll" gives "C:\P\Foo.dll". Path.Combine keeps an already
        // rooted value as it is.
        string newPath = Path.Combine(Settings.InstallDir, path);

        line = line.Remove(pathIndex, pathEnd - pathIndex).Insert(pathIndex, newPath);
        return true;
      }
      return false;
    }
  }
}
