// Stand-in for the licence-server client library (which no served package holds): it accepts no key,
// so the product is never licensed and the evaluation counts as expired.
using System;
using System.IO;

namespace Devart.SytaTor.Trial
{
  public static class PathsInfo
  {
    /// <summary>Where the licence file is kept: the user's application data folder.</summary>
    public static string GetLicenseFilePath()
    {
      return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Devart", "License.key");
    }
  }
}
