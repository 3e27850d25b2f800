using System;
using System.IO;

namespace Devart.Shell.Utils
{
  /// <summary>The checks of the file paths that wizards ask the user for.</summary>
  public static partial class FileUtils
  {
    /// <summary>
    /// Checks a file path the user gave: environment variables are expanded and a relative path is
    /// taken from baseDirectory (the current folder when null), with defaultExtension added when
    /// the name has none; path is set to the full path. With EnsurePathExists a missing folder is
    /// created.
    /// </summary>
    public static ValidatePathResult ValidatePath(ref string path, string baseDirectory, ValidatePathOptions options, string defaultExtension = null)
    {
      if (string.IsNullOrEmpty(path) || path.Trim().Length == 0)
        return ValidatePathResult.Invalid;
      string fullPath = Environment.ExpandEnvironmentVariables(path.Trim());
      if (fullPath.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || Path.GetFileName(fullPath).IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || Path.GetFileName(fullPath).Length == 0)
        return ValidatePathResult.Invalid;
      if (!Path.IsPathRooted(fullPath))
        fullPath = Path.Combine(string.IsNullOrEmpty(baseDirectory) ? Directory.GetCurrentDirectory() : baseDirectory, fullPath);
      if (!string.IsNullOrEmpty(defaultExtension) && !Path.HasExtension(fullPath))
        fullPath += defaultExtension.StartsWith(".", StringComparison.Ordinal) ? defaultExtension : "." + defaultExtension;
      fullPath = Path.GetFullPath(fullPath);
      path = fullPath;
      if (File.Exists(fullPath))
        return ValidatePathResult.Valid;
      string folder = Path.GetDirectoryName(fullPath);
      if (Directory.Exists(folder))
        return ValidatePathResult.FileNotExisting;
      if ((options & ValidatePathOptions.EnsurePathExists) == 0 || !CreateFolder(folder, false))
        return ValidatePathResult.PathNotExisting;
      return ValidatePathResult.PathToFileAccepted;
    }

    /// <summary>Creates the folder (and its parents); false when it cannot, after showing why when showError is set.</summary>
    public static bool CreateFolder(string path, bool showError)
    {
      try
      {
        Directory.CreateDirectory(path);
        return true;
      }
      catch (Exception ex)
      {
        if (!(ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException))
          throw;
        if (showError && ServiceManager.Messages != null)
          ServiceManager.Messages.ShowError(null, ex.Message);
        return false;
      }
    }
  }
}
