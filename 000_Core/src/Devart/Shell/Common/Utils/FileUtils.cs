using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Ionic.Zip;

namespace Devart.Shell.Common.Utils
{
  /// <summary>
  /// Helpers over files and paths: comparing and shortening paths, file names, encodings, sizes,
  /// known folders, temporary files and compressing.
  /// </summary>
  public static class FileUtils
  {
    /// <summary>
    /// The path of <paramref name="path"/> relative to the folder <paramref name="root"/> (with
    /// ".." where it lies outside); the path itself when the two are on different roots.
    /// </summary>
    public static string EvaluateRelativePath(string root, string path)
    {
      string folder = Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
      var folderUri = new Uri(folder);
      var pathUri = new Uri(Path.GetFullPath(path));
      if (folderUri.Scheme != pathUri.Scheme)
        return path;
      string relative = Uri.UnescapeDataString(folderUri.MakeRelativeUri(pathUri).ToString());
      return relative.Replace('/', Path.DirectorySeparatorChar);
    }

    /// <summary>A path in the temporary folder that no file holds yet (the file is not made).</summary>
    public static string GetUniqueTempFileName()
    {
      return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".tmp");
    }

    /// <summary>The name with the characters a file name may not hold replaced (FileUtils of Devart.Shell.Utils).</summary>
    public static string ValidateDocumentName(string name)
    {
      return Devart.Shell.Utils.FileUtils.ValidateDocumentName(name);
    }

    /// <summary>
    /// Length in characters that GetShortPath shortens a path to when none is given.
    /// </summary>
    private const int DefaultShortPathLength = 60;

    private const string Ellipsis = "...";

    /// <summary>
    /// Whether two paths name the same file or folder: full paths compared ignoring case and a
    /// trailing separator.
    /// </summary>
    public static bool ArePathsEqual(string path1, string path2)
    {
      if (string.IsNullOrEmpty(path1) || string.IsNullOrEmpty(path2))
      {
        return string.IsNullOrEmpty(path1) && string.IsNullOrEmpty(path2);
      }
      return string.Compare(NormalizePath(path1), NormalizePath(path2), StringComparison.OrdinalIgnoreCase) == 0;
    }

    public static void ClearReadOnlyAttribute(string fileName)
    {
      if (!File.Exists(fileName))
      {
        return;
      }
      FileAttributes attributes = File.GetAttributes(fileName);
      if ((attributes & FileAttributes.ReadOnly) != 0)
      {
        File.SetAttributes(fileName, attributes & ~FileAttributes.ReadOnly);
      }
    }

    /// <summary>
    /// Writes the files that exist into a new zip archive of the name, each at the archive's root.
    /// </summary>
    public static void CompressFile(string archiveFileName, string[] fileNames)
    {
      using (ZipFile zip = new ZipFile())
      {
        foreach (string fileName in fileNames)
        {
          if (File.Exists(fileName))
          {
            zip.AddFile(fileName, string.Empty);
          }
        }
        zip.Save(archiveFileName);
      }
    }

    /// <summary>
    /// Splits the full file name into its folder and its file name.
    /// </summary>
    public static void DecomposePath(string fullPath, ref string folder, ref string fileName)
    {
      folder = Path.GetDirectoryName(fullPath);
      fileName = Path.GetFileName(fullPath);
    }

    /// <summary>
    /// The text with each '&amp;' doubled, so that a menu or label shows it instead of taking it
    /// for the mnemonic mark.
    /// </summary>
    public static string DuplicateMnemonicChar(string text)
    {
      return text == null ? null : text.Replace("&", "&&");
    }

    /// <summary>
    /// The encoding of the file's byte order mark; the system's default encoding when it has
    /// none or cannot be read.
    /// </summary>
    public static Encoding GetFileEncoding(string fileName)
    {
      try
      {
        using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
          byte[] bom = new byte[4];
          int count = stream.Read(bom, 0, 4);
          if (count >= 3 && bom[0] == 0xEF && bom[1] == 0xBB && bom[2] == 0xBF)
          {
            return Encoding.UTF8;
          }
          if (count >= 4 && bom[0] == 0xFF && bom[1] == 0xFE && bom[2] == 0 && bom[3] == 0)
          {
            return Encoding.UTF32;
          }
          if (count >= 2 && bom[0] == 0xFF && bom[1] == 0xFE)
          {
            return Encoding.Unicode;
          }
          if (count >= 2 && bom[0] == 0xFE && bom[1] == 0xFF)
          {
            return Encoding.BigEndianUnicode;
          }
        }
      }
      catch (IOException e)
      {
        Tracer.WriteException(e);
      }
      catch (UnauthorizedAccessException e)
      {
        Tracer.WriteException(e);
      }
      return Encoding.Default;
    }

    /// <summary>
    /// The encoding whose byte order mark starts <paramref name="preamble"/> (the first bytes of a text); the
    /// system's default encoding when they hold none.
    /// </summary>
    public static Encoding GetEncoding(byte[] preamble)
    {
      int count = preamble == null ? 0 : preamble.Length;
      if (count >= 3 && preamble[0] == 0xEF && preamble[1] == 0xBB && preamble[2] == 0xBF)
        return Encoding.UTF8;
      if (count >= 4 && preamble[0] == 0xFF && preamble[1] == 0xFE && preamble[2] == 0 && preamble[3] == 0)
        return Encoding.UTF32;
      if (count >= 2 && preamble[0] == 0xFF && preamble[1] == 0xFE)
        return Encoding.Unicode;
      if (count >= 2 && preamble[0] == 0xFE && preamble[1] == 0xFF)
        return Encoding.BigEndianUnicode;
      return Encoding.Default;
    }

    /// <summary>
    /// Checks a path that the user gave: environment variables are expanded and a relative path is taken from
    /// <paramref name="basePath"/> (the current directory when null); the full path is put back in <paramref name="path"/>.
    /// With CheckExists the result tells whether the file exists.
    /// </summary>
    public static ValidatePathResult ValidatePath(ref string path, string basePath, ValidatePathOptions options)
    {
      if (string.IsNullOrEmpty(path) || path.Trim().Length == 0)
        return ValidatePathResult.PathNotValid;
      try
      {
        string expanded = Environment.ExpandEnvironmentVariables(path.Trim());
        if (expanded.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
          return ValidatePathResult.PathNotValid;
        if (!Path.IsPathRooted(expanded) && !string.IsNullOrEmpty(basePath))
          expanded = Path.Combine(basePath, expanded);
        path = Path.GetFullPath(expanded);
      }
      catch (ArgumentException)
      {
        return ValidatePathResult.PathNotValid;
      }
      catch (NotSupportedException)
      {
        return ValidatePathResult.PathNotValid;
      }
      catch (PathTooLongException)
      {
        return ValidatePathResult.PathNotValid;
      }
      if ((options & ValidatePathOptions.CheckExists) != 0)
        return File.Exists(path) ? ValidatePathResult.Exists : ValidatePathResult.NotExists;
      return ValidatePathResult.Valid;
    }

    /// <summary>
    /// The file's size in whole megabytes; 0 for a file of less than one.
    /// </summary>
    public static int GetFileLength(string fileName)
    {
      return (int)(new FileInfo(fileName).Length >> 20);
    }

    /// <summary>
    /// The files of the folder matching the filter, which may hold several patterns separated by
    /// ';' ("*.sql;*.txt"), and of its subfolders when recursive.
    /// </summary>
    public static string[] GetFiles(string directory, string filter, bool recursive)
    {
      List<string> result = new List<string>();
      if (!Directory.Exists(directory))
      {
        return result.ToArray();
      }
      SearchOption option = recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
      string[] patterns = string.IsNullOrEmpty(filter) ? new string[] { "*" } : filter.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
      foreach (string pattern in patterns)
      {
        foreach (string file in Directory.GetFiles(directory, pattern.Trim(), option))
        {
          if (!result.Contains(file))
          {
            result.Add(file);
          }
        }
      }
      return result.ToArray();
    }

    /// <summary>
    /// The characters that a file name cannot hold.
    /// </summary>
    public static char[] GetInvalidFileChars()
    {
      return Path.GetInvalidFileNameChars();
    }

    /// <summary>
    /// The characters that a file name cannot hold, separated by spaces, for a message; the
    /// control characters only when asked.
    /// </summary>
    public static string GetInvalidCharsString(bool includeControlChars)
    {
      StringBuilder result = new StringBuilder();
      foreach (char c in GetInvalidFileChars())
      {
        if (char.IsControl(c) && !includeControlChars)
        {
          continue;
        }
        if (result.Length > 0)
        {
          result.Append(' ');
        }
        result.Append(char.IsControl(c) ? string.Format("\\x{0:X2}", (int)c) : c.ToString());
      }
      return result.ToString();
    }

    /// <summary>
    /// The path of the user's known folder.
    /// </summary>
    public static string GetPath(KnownFolder folder)
    {
      switch (folder)
      {
        case KnownFolder.Desktop:
          return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        case KnownFolder.Documents:
          return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        case KnownFolder.Favorites:
          return Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
        case KnownFolder.Music:
          return Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
        case KnownFolder.Pictures:
          return Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
        case KnownFolder.Videos:
          return Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
        case KnownFolder.Contacts:
          return GetKnownFolderPath(new Guid("56784854-C6CB-462B-8169-88E350ACB882"), "Contacts");
        case KnownFolder.Downloads:
          return GetKnownFolderPath(new Guid("374DE290-123F-4565-9164-39C4925E467B"), "Downloads");
        case KnownFolder.Links:
          return GetKnownFolderPath(new Guid("BFB9D5E0-C6A9-404C-B2B2-AE6DB6AF4968"), "Links");
        case KnownFolder.SavedGames:
          return GetKnownFolderPath(new Guid("4C5C32FF-BB9D-43B0-B5B4-2D72E54EAAA4"), "Saved Games");
        case KnownFolder.SavedSearches:
          return GetKnownFolderPath(new Guid("7D1D3A04-DEBB-4115-95CF-2F29DA2920DA"), "Searches");
        default:
          throw new ArgumentOutOfRangeException("folder");
      }
    }

    public static string GetShortPath(string path)
    {
      return GetShortPath(path, DefaultShortPathLength);
    }

    /// <summary>
    /// The path shortened to the length by putting "..." in place of its middle folders, keeping
    /// its root and its file name ("C:\...\Scripts\query.sql"); a file name alone that is too long
    /// keeps its start and end.
    /// </summary>
    public static string GetShortPath(string path, int maxLength)
    {
      if (string.IsNullOrEmpty(path) || path.Length <= maxLength)
      {
        return path;
      }
      char separator = Path.DirectorySeparatorChar;
      int lastSeparator = path.LastIndexOfAny(new char[] { '\\', '/' });
      if (lastSeparator < 0)
      {
        int head = (maxLength - Ellipsis.Length + 1) / 2;
        int tail = Math.Max(0, maxLength - Ellipsis.Length - head);
        return path.Substring(0, Math.Max(0, head)) + Ellipsis + path.Substring(path.Length - tail);
      }
      separator = path[lastSeparator];
      string fileName = path.Substring(lastSeparator + 1);
      string folder = path.Substring(0, lastSeparator);
      int available = maxLength - fileName.Length - Ellipsis.Length - 2;
      if (available <= 0)
      {
        return Ellipsis + separator + fileName;
      }
      int firstSeparator = folder.IndexOfAny(new char[] { '\\', '/' }, folder.StartsWith(@"\\") ? 2 : 0);
      string root = firstSeparator >= 0 ? folder.Substring(0, firstSeparator) : folder;
      string rest = folder.Substring(root.Length);
      while (rest.Length > 0 && root.Length + rest.Length > available)
      {
        int next = rest.IndexOfAny(new char[] { '\\', '/' }, 1);
        rest = next >= 0 ? rest.Substring(next) : string.Empty;
      }
      return root + separator + Ellipsis + rest + separator + fileName;
    }

    /// <summary>
    /// The temporary folder of the user; created when asked and missing.
    /// </summary>
    public static string GetTempFolderPath(bool create)
    {
      string path = Path.GetTempPath();
      if (create && !Directory.Exists(path))
      {
        Directory.CreateDirectory(path);
      }
      return path;
    }

    /// <summary>
    /// The path of the file name in the temporary folder.
    /// </summary>
    public static string GetTempFilePath(string fileName)
    {
      return Path.Combine(GetTempFolderPath(true), Path.GetFileName(fileName));
    }

    /// <summary>
    /// Whether the file is opened as an XML document: it has the .xml extension, or it starts
    /// with an XML declaration.
    /// </summary>
    public static bool IsSytaTorXmlFile(string fileName)
    {
      if (string.IsNullOrEmpty(fileName))
      {
        return false;
      }
      if (string.Compare(Path.GetExtension(fileName), ".xml", StringComparison.OrdinalIgnoreCase) == 0)
      {
        return true;
      }
      if (!File.Exists(fileName))
      {
        return false;
      }
      try
      {
        using (StreamReader reader = new StreamReader(new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), true))
        {
          char[] buffer = new char[64];
          int count = reader.Read(buffer, 0, buffer.Length);
          return new string(buffer, 0, count).TrimStart().StartsWith("<?xml", StringComparison.Ordinal);
        }
      }
      catch (IOException)
      {
        return false;
      }
      catch (UnauthorizedAccessException)
      {
        return false;
      }
    }

    private static string NormalizePath(string path)
    {
      try
      {
        path = Path.GetFullPath(path);
      }
      catch (Exception e)
      {
        Tracer.WriteException(e);
      }
      return path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
    }

    private static string GetKnownFolderPath(Guid folderId, string defaultName)
    {
      IntPtr pathPointer = IntPtr.Zero;
      try
      {
        if (SHGetKnownFolderPath(ref folderId, 0, IntPtr.Zero, out pathPointer) == 0)
        {
          return Marshal.PtrToStringUni(pathPointer);
        }
      }
      catch (DllNotFoundException)
      {
      }
      catch (EntryPointNotFoundException)
      {
      }
      finally
      {
        if (pathPointer != IntPtr.Zero)
        {
          Marshal.FreeCoTaskMem(pathPointer);
        }
      }
      return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), defaultName);
    }

    [DllImport("shell32.dll")]
    private static extern int SHGetKnownFolderPath(ref Guid rfid, uint dwFlags, IntPtr hToken, out IntPtr ppszPath);

    /// <summary>
    /// A new folder path of its own in the temporary folder (not created); the shell keeps its
    /// temporary files there for one run.
    /// </summary>
    public static string GenerateTempDirectoryPath()
    {
      string path;
      do
      {
        path = Path.Combine(GetTempFolderPath(true), Guid.NewGuid().ToString("N"));
      }
      while (Directory.Exists(path) || File.Exists(path));
      return path;
    }

    /// <summary>
    /// Deletes a temporary folder with all it holds; files still in use are left and the rest is
    /// deleted.
    /// </summary>
    public static void DeleteTemporaryDirectory(string path)
    {
      if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
      {
        return;
      }
      try
      {
        Directory.Delete(path, true);
      }
      catch (IOException)
      {
        DeleteTemporaryDirectoryContents(path);
      }
      catch (UnauthorizedAccessException)
      {
        DeleteTemporaryDirectoryContents(path);
      }
    }

    private static void DeleteTemporaryDirectoryContents(string path)
    {
      foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
      {
        try
        {
          File.SetAttributes(file, FileAttributes.Normal);
          File.Delete(file);
        }
        catch (IOException)
        {
        }
        catch (UnauthorizedAccessException)
        {
        }
      }
      try
      {
        Directory.Delete(path, true);
      }
      catch (IOException)
      {
      }
      catch (UnauthorizedAccessException)
      {
      }
    }

    /// <summary>
    /// The encodings the system knows, for the encoding pickers; sorted by their display names
    /// when asked.
    /// </summary>
    public static EncodingInfo[] GetSystemEncodings(bool sorted)
    {
      EncodingInfo[] encodings = Encoding.GetEncodings();
      if (sorted)
      {
        Array.Sort(encodings, (x, y) => string.Compare(x.DisplayName, y.DisplayName, StringComparison.CurrentCultureIgnoreCase));
      }
      return encodings;
    }

    /// <summary>A name of a file that does not exist yet: the base name with the extension, numbered when that exists.</summary>
    public static string GetUniqueFileName(string baseName, string extension)
    {
      string fileName = baseName + extension;
      for (int i = 1; File.Exists(fileName) || Directory.Exists(fileName); i++)
        fileName = baseName + i.ToString(System.Globalization.CultureInfo.InvariantCulture) + extension;
      return fileName;
    }
    /// <summary>A size in megabytes as text ("12.50 MB", "1.25 GB"); an empty text for a negative (unknown) size.</summary>
    public static string GetSizeString(double megabytes, IFormatProvider provider)
    {
      if (megabytes < 0)
        return string.Empty;
      return megabytes >= 1024
        ? (megabytes / 1024).ToString("0.00", provider) + " GB"
        : megabytes.ToString("0.00", provider) + " MB";
    }
  }
}
