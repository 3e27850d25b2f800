using System;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace Devart.Shell.Utils
{
  /// <summary>
  /// The helpers that the studio's wizards and script generators call: their header images and
  /// window icons from the assembly's resources, a new project's path.
  /// </summary>
  public static partial class MiscUtils
  {
    /// <summary>The image of the assembly's manifest resource of the name; null when there is none.</summary>
    public static Image GetImage(Assembly assembly, string resourceName)
    {
      return GetBitmap(assembly, resourceName);
    }

    /// <summary>The icon of the assembly's manifest resource of the name; null when there is none.</summary>
    public static Icon GetIcon(Assembly assembly, string resourceName)
    {
      Stream stream = FindResourceStream(assembly, resourceName);
      if (stream == null)
        return null;
      using (stream)
        return new Icon(stream);
    }

    /// <summary>
    /// The path of a new project that does not exist yet: baseName with the first free number
    /// (NewProject1, NewProject2...), in its own folder of the same name when createFolder is set.
    /// </summary>
    public static string GenerateProjectPath(string baseName, string extension, string directory, bool createFolder)
    {
      for (int number = 1; ; number++)
      {
        string name = baseName + number.ToString(System.Globalization.CultureInfo.InvariantCulture);
        string folder = createFolder ? Path.Combine(directory, name) : directory;
        string path = Path.Combine(folder, name + extension);
        if (!File.Exists(path) && !(createFolder && Directory.Exists(folder)))
          return path;
      }
    }
  }
}
