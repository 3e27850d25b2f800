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
      // Only the line declaring the "PkgDefSearchPath" value is edited; every other line passes
      // through unchanged and reports no change.
      if (line.Contains("\"PkgDefSearchPath\""))
      {
        int pathIndex = line.IndexOf(Settings.InstallDir);
        if (Settings.Remove)
        {
          // A match at index 0 is not treated as found, since the path is expected after the value
          // name and the opening quote.
          if (result = pathIndex > 0)
          {
            int length = Settings.InstallDir.Length;
            // Removing the trailing ';' with the path keeps the list from gaining an empty entry,
            // e.g. "a;X;b" becomes "a;b".
            if (line[pathIndex + length] == ';')
              length++;

            line = line.Remove(pathIndex, length);
          }
        }
        else
        if (pathIndex < 0)
        {
          // The new path goes just before the closing quote, so it lands at the end of the
          // existing list.
          pathIndex = line.LastIndexOf('\"');
          if (result = pathIndex > 0)
          {
            // A ';' is added only when the list does not already end with one, so "a" and "a;"
            // both become "a;X;".
            string prefix = line[pathIndex - 1] == ';' ? String.Empty : ";";
            string newPath = prefix + Settings.InstallDir + ';';
            line = line.Insert(pathIndex, newPath);
          }
        }
      }
      return result;
    }
  }
}
