using System;
using System.IO;
using System.Linq;

namespace Devart.Shell.Utils
{
  /// <summary>
  /// The checks of document, folder and path names that the studio's project files make.
  /// </summary>
  public static partial class FileUtils
  {
    /// <summary>The name without the characters a file name cannot hold, trimmed.</summary>
    public static string ValidateDocumentName(string name)
    {
      if (string.IsNullOrEmpty(name))
        return name;
      char[] invalid = Path.GetInvalidFileNameChars();
      return new string(name.Where(c => Array.IndexOf(invalid, c) < 0).ToArray()).Trim();
    }

    /// <summary>Whether a folder name is valid; when it is not and throwOnError is set, a MessageException with the message.</summary>
    public static bool IsDirectoryNameValid(string name, bool throwOnError, string message)
    {
      bool valid = !string.IsNullOrEmpty(name) && name.Trim().Length == name.Length && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
        && name != "." && name != "..";
      if (!valid && throwOnError)
        throw new MessageException(message);
      return valid;
    }

    /// <summary>Whether a path is well formed (and, with mustExist, names an existing folder); when it is not and throwOnError is set, a MessageException.</summary>
    public static bool IsPathValid(string path, bool throwOnError, bool mustExist)
    {
      bool valid = !string.IsNullOrEmpty(path) && path.IndexOfAny(Path.GetInvalidPathChars()) < 0;
      if (valid)
      {
        try
        {
          Path.GetFullPath(path);
        }
        catch (Exception)
        {
          valid = false;
        }
      }
      if (valid && mustExist)
        valid = Directory.Exists(path);
      if (!valid && throwOnError)
        throw new MessageException(path);
      return valid;
    }

    /// <summary>Whether a folder name is valid (not empty, no characters a file name cannot hold, not . or ..).</summary>
    public static bool IsFolderNameValid(string name)
    {
      return IsDirectoryNameValid(name, false, null);
    }

    /// <summary>Moves a folder with its content to a new path.</summary>
    public static void MoveDirectory(string sourcePath, string destinationPath)
    {
      Directory.Move(sourcePath, destinationPath);
    }

    /// <summary>The path made absolute against the base folder; an absolute path is kept.</summary>
    public static string EvaluateAbsolutePath(string baseDirectory, string path)
    {
      if (string.IsNullOrEmpty(path) || Path.IsPathRooted(path))
        return path;
      return Path.GetFullPath(Path.Combine(baseDirectory ?? string.Empty, path));
    }
  }
}
