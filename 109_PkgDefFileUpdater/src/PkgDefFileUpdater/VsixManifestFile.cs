/*
 * Prefixes file names in MefComponent assets, Icon, PreviewImage and MefComponent elements with
 * InstallDir.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace PkgDefFileUpdater
{
  class VsixManifestFile : IntegrationFile
  {
    public VsixManifestFile(Settings settings) :
      base(settings)
    {
    }

    protected override bool UpdateLine(ref string line)
    {
      // The name group allows only word characters, spaces and dots. Names holding colons or
      // slashes, such as an already combined path, do not match and stay unchanged.
      Match match = Regex.Match(line, @"<Asset\s+Type=""Microsoft.VisualStudio.MefComponent""\s+Path=""(?<fileName>[\w\s.]+)""\s*/>", RegexOptions.IgnoreCase);
      // Only the first of these three patterns that matches is used for a line.
      if (match == null || !match.Success)
        match = Regex.Match(line, @"<Icon>\s*(?<fileName>[\w\s.]+)\s*</Icon>", RegexOptions.IgnoreCase);
      if (match == null || !match.Success)
        match = Regex.Match(line, @"<PreviewImage>\s*(?<fileName>[\w\s.]+)\s*</PreviewImage>", RegexOptions.IgnoreCase);
      if (UpdateFilePath(match, ref line))
        return true;

      match = Regex.Match(line, @"<MefComponent>(?<fileName>[\w\s.]+)</MefComponent>", RegexOptions.IgnoreCase);
      if (UpdateFilePath(match, ref line))
        return true;

      return false;
    }

    /// <summary>
    /// Splices at the group's position, so whitespace around it stays. For example, with C:\P,
    /// "&lt;Icon&gt; a.png &lt;/Icon&gt;" becomes "&lt;Icon&gt; C:\P\a.png &lt;/Icon&gt;".
    /// </summary>
    private bool UpdateFilePath(Match match, ref string line)
    {
      if (match != null && match.Success)
      {
        Group group = match.Groups["fileName"];
        string newPath = Path.Combine(Settings.InstallDir, group.Value);
        line = line.Remove(group.Index, group.Length).Insert(group.Index, newPath);
        return true;
      }
      return false;
    }
  }
}
