/*
 * String helpers for file-system paths: they trim whitespace, add or strip trailing separators,
 * lowercase for comparison, resolve or compute relative paths by splitting into segments, and test
 * containment through System.Uri. Several methods map null to an empty string through
 * NormalizePath or GetCanonicalPath instead of throwing. DirectoryExists also calls Win32 through
 * the native wrappers to check that a reparse-point directory can be listed.
 */
using System;
using System.IO;
using Microsoft.Win32.SafeHandles;
using System.Runtime.CompilerServices;

namespace Devart.Common
{
  public static class PathHelper
  {
    /// <summary>
    /// The DirectoryInfo constructor throws for malformed paths, and those exceptions become false;
    /// null also becomes false, because ArgumentNullException derives from ArgumentException. A
    /// well-formed path must also be rooted.
    /// </summary>
    [ MethodImpl( MethodImplOptions.NoInlining )]
    public static Boolean IsValidRootDirectory(String path)
    {
      try
      {
        new DirectoryInfo(path);
        return Path.IsPathRooted(path);
      }
      catch (ArgumentException)
      {
      }
      catch (PathTooLongException)
      {
      }
      catch (NotSupportedException)
      {
      }

      return false;
    }

    /// <summary>
    /// Gets the full path to a file by it's directory path and relative path.
    /// </summary>
    /// <returns>path to specified file</returns>
    [ MethodImpl( MethodImplOptions.NoInlining )]
    public static String GetFilePath(String directoryPath, String relativePath)
    {
      NormalizePath(ref directoryPath);
      NormalizePath(ref relativePath);
      if (Path.IsPathRooted(relativePath))
        return relativePath;

      // Example: C:\a\b and ..\c\d.txt give root C:\, directory parts [a, b] and relative parts
      // [.., c, d.txt].
      String directoryRoot = directoryPath.Length > 0 ? Path.GetPathRoot(directoryPath) : String.Empty;
      directoryPath = directoryPath.TrimEnd(Path.DirectorySeparatorChar);
      directoryPath = directoryPath.Substring(Math.Min(directoryRoot.Length, directoryPath.Length)).TrimStart(Path.DirectorySeparatorChar);
      relativePath = relativePath.Trim(Path.DirectorySeparatorChar);

      Char[] separators = new Char[] { '\\', '/' };
      String[] directoryParts = directoryPath.Split(separators, StringSplitOptions.RemoveEmptyEntries);
      String[] relativeParts = relativePath.Split(separators, StringSplitOptions.RemoveEmptyEntries);

      // The root loses its trailing separator because every appended part is prefixed with one.
      directoryRoot = directoryRoot.TrimEnd(Path.DirectorySeparatorChar);
      Int32 partsToCopy = directoryParts.Length;
      Int32 partsToSkip = 0;

      // Each leading ".." drops one directory part, and a "." is skipped but stops the scan. In
      // the example one ".." leaves [a] and skips one part, giving C:\a\c\d.txt. More ".."
      // segments than directory parts make partsToCopy negative, so the first loop copies nothing.
      foreach (String relativePart in relativeParts)
      {
        if (relativePart == ".")
        {
          partsToSkip++;
          break;
        }
        else if (relativePart == "..")
        {
          partsToCopy--;
          partsToSkip++;
        }
        else
          break;
      }

      for (Int32 i = 0; i < partsToCopy; i++)
        directoryRoot = directoryRoot + Path.DirectorySeparatorChar + directoryParts[i];
      for (Int32 i = partsToSkip; i < relativeParts.Length; i++)
        directoryRoot = directoryRoot + Path.DirectorySeparatorChar + relativeParts[i];

      return directoryRoot;
    }

    [ MethodImpl( MethodImplOptions.NoInlining )]
    public static bool IsPathInDirectory(string filePath, string directory)
    {
      if (String.IsNullOrEmpty(filePath))
        return false;
      Uri baseUri;
      Uri givenUri;
      // TryGetUris fails on empty or unparsable input, and IsBaseOf then tests containment on the
      // two URIs.
      return TryGetUris(directory, filePath, out baseUri, out givenUri) && baseUri.IsBaseOf(givenUri);
    }

    [ MethodImpl( MethodImplOptions.NoInlining )]
    public static Boolean IsInTempDirectory(String path)
    {
      String tempPath = Path.GetTempPath();
      // Both sides are lowercased, and the temp path ends with a separator, so a sibling folder
      // whose name only begins with the temp folder name does not match.
      path = GetCanonicalFilePath(path, true);
      tempPath = GetCanonicalDirectoryPath(tempPath, true);

      if (String.IsNullOrEmpty(path) || String.IsNullOrEmpty(tempPath))
        return false;
      return path.StartsWith(tempPath);
    }

    [ MethodImpl( MethodImplOptions.NoInlining )]
    public static bool IsEmptyDirectory(string directoryPath)
    {
      return FastDirectoryEnumerator.IsDirectoryEmpty(directoryPath);
    }

    [ MethodImpl( MethodImplOptions.NoInlining )]
    public static String GetCanonicalFilePath(String path)
    {
      return GetCanonicalPath(path, false, false);
    }
    
    [ MethodImpl( MethodImplOptions.NoInlining )]
    public static String GetCanonicalFilePath(String path, Boolean toLowerCase)
    {
      return GetCanonicalPath(path, false, toLowerCase);
    }

    [ MethodImpl( MethodImplOptions.NoInlining )]
    public static String GetCanonicalDirectoryPath(String path)
    {
      return GetCanonicalPath(path, true, false);
    }

    [ MethodImpl( MethodImplOptions.NoInlining )]
    public static String GetCanonicalDirectoryPath(String path, Boolean toLowerCase)
    {
      return GetCanonicalPath(path, true, toLowerCase);
    }

    [ MethodImpl( MethodImplOptions.NoInlining )]
    public static String TrimPath(String path)
    {
      if(path == null)
        return null;
      return path.Trim(new Char[] { ' ', '\t', '\r', '\n' });
    }

    [ MethodImpl( MethodImplOptions.NoInlining )]
    public static String GetRelativePath(String directoryPath, String filePath)
    {
      NormalizePath(ref directoryPath);
      NormalizePath(ref filePath);

      char separator = Path.DirectorySeparatorChar;
      // UNC paths, which start with two backslashes, are returned unchanged.
      if (filePath.Length > 2 && filePath.Substring(0, 2) == @"\\")
        return filePath;
      directoryPath = directoryPath.Trim(separator);
      filePath = filePath.Trim(separator);

      string[] pathDirectories = directoryPath.Split(separator);
      string[] pathFiles = filePath.Split(separator);

      int wereEqualDirectories = 0;
      var catalogCount = Math.Min(pathDirectories.Length, pathFiles.Length);

      // Counts the leading segments that are equal ignoring case, the drive letter included.
      for (var i = 0; i < catalogCount; ++i)
      {
        if (pathDirectories[i].ToLower() != pathFiles[i].ToLower())
          break;

        ++wereEqualDirectories;
      }

      // With no common first segment, as with different drives, the trimmed file path is returned
      // as is.
      if (wereEqualDirectories == 0)
        return filePath;

      string result = String.Empty;

      // Adds one ".." for each remaining directory segment and then the remaining file segments.
      // Example: C:\a\b and C:\a\c\f.txt share 2 segments and give ..\c\f.txt.
      for (int i = wereEqualDirectories; i < pathDirectories.Length; ++i)
      {
        if (i > wereEqualDirectories)
          result += separator;
        result += "..";
      }

      for (int i = wereEqualDirectories; i < pathFiles.Length; ++i)
      {
        if (result.Length > 0)
          result += separator;
        result += pathFiles[i];
      }

      return result;
    }

    [ MethodImpl( MethodImplOptions.NoInlining )]
    public static String GetLastPart(String path)
    {
      if (path == null)
        return String.Empty;
      // Trailing separators are dropped first, so C:\a\b\ yields b, and a path with no separator
      // comes back trimmed.
      String lastPart = TrimPath(path).TrimEnd(Path.DirectorySeparatorChar);
      Int32 index = lastPart.LastIndexOf(Path.DirectorySeparatorChar);
      if (index >= 0)
        lastPart = lastPart.Substring(index + 1, lastPart.Length - index - 1);

      return lastPart;
    }
    
    [ MethodImpl( MethodImplOptions.NoInlining )]
    public static String GetFullPath(String fileName, String pathVariable)
    {
      // A name found relative to the current directory is returned as a full path. Otherwise each
      // non-empty entry of the semicolon-separated list is tried in order, and the first existing
      // combination is returned, or null if none exists.
      if (File.Exists(fileName))
        return Path.GetFullPath(fileName);
      else
      {
        if (!String.IsNullOrEmpty(pathVariable))
        {
          String[] paths = pathVariable.Split(';');
          foreach (String value in paths)
          {
            String trimmedValue = TrimPath(value);
            if (trimmedValue.Length > 0)
            {
              String path = Path.Combine(trimmedValue, fileName);
              if (File.Exists(path))
                return path;
            }
          }
        }
      }
      return null;
    }

    [ MethodImpl( MethodImplOptions.NoInlining )]
    public static Boolean PathsAreEqual(String path1, String path2)
    {
      // The comparison ignores case, surrounding whitespace, one leading .\ and one trailing
      // separator, so .\Dir\ equals dir.
      return GetComparablePath(path1) == GetComparablePath(path2);
    }

    [ MethodImpl( MethodImplOptions.NoInlining )]
    public static void SetCanonicalFolderPath(ref String folderPath)
    {
      if (String.IsNullOrEmpty(folderPath))
        return;
      // Only one trailing backslash is removed.
      if (folderPath[folderPath.Length - 1] == '\\')
        folderPath = folderPath.Substring(0, folderPath.Length - 1);
    }

    [ MethodImpl( MethodImplOptions.NoInlining )]
    private static String GetCanonicalPath(String path, Boolean isDirectory, Boolean toLowerCase)
    {
      if (path == null)
        return String.Empty;
      path = TrimPath(path);
      // An empty path stays empty rather than becoming a lone separator.
      if (isDirectory && path.Length > 0 && path[path.Length - 1] != Path.DirectorySeparatorChar)
        path = path + Path.DirectorySeparatorChar;
      if (toLowerCase)
        return path.ToLowerInvariant();

      return path;
    }

    [ MethodImpl( MethodImplOptions.NoInlining )]
    private static String GetComparablePath(String path)
    {
      if (String.IsNullOrEmpty(path))
        path = String.Empty;
      else
      {
        path = TrimPath(path).ToLowerInvariant();
        // The .\ prefix is matched with a literal backslash, whatever Path.DirectorySeparatorChar
        // is.
        if (path.IndexOf(@".\") == 0)
          path = path.Substring(2);

        if (path.Length > 0 && path[path.Length - 1] == Path.DirectorySeparatorChar)
          path = path.Substring(0, path.Length - 1);
      }
      return path;
    }

    [ MethodImpl( MethodImplOptions.NoInlining ) ]
    static Boolean TryGetUris(String directory, String file, out Uri directoryUri, out Uri entryUri)
    {
      directoryUri = null;
      entryUri = null;
      if (String.IsNullOrEmpty(directory) || String.IsNullOrEmpty(file))
        return false;

      file = TrimPath(file);
      // A bare drive such as C: gets a separator, so Uri reads it as the drive root.
      if (file.Length > 0 && file[file.Length - 1] == Path.VolumeSeparatorChar)
        file = file + Path.DirectorySeparatorChar;
      // A directory that contains separators cannot hold a file given without any, so this case
      // fails early.
      if (directory.IndexOf(Path.DirectorySeparatorChar) >= 0 && file.IndexOf(Path.DirectorySeparatorChar) < 0)
        return false;

      try
      {
        // The trailing separator makes Uri treat the last segment as a folder, so C:\a is not
        // taken as the base of C:\ab\x.
        directory = GetCanonicalDirectoryPath(directory);
        directoryUri = new Uri(directory);
        entryUri = new Uri(file);
        return true;
      }
      catch (UriFormatException)
      {
        // Relative or malformed text makes the Uri constructor throw, and both outputs are reset.
        directoryUri = null;
        entryUri = null;
      }
      return false;
    }

    [ MethodImpl( MethodImplOptions.NoInlining )]
    private static void NormalizePath(ref String path)
    {
      if (path == null)
      {
        path = String.Empty;
        return;
      }

      path = TrimPath(path);
    }

    [ MethodImpl( MethodImplOptions.NoInlining )]
    public static bool DirectoryExists(string path)
    {
      if (!Directory.Exists(path))
        return false;

      NativeMethods.BY_HANDLE_FILE_INFORMATION handleFileInfo = default(NativeMethods.BY_HANDLE_FILE_INFORMATION);
      NativeMethods.WIN32_FIND_DATA findData = default(NativeMethods.WIN32_FIND_DATA);
      using (SafeFileHandle handle = UnsafeNativeMethods.CreateFile(path, 0x80000000u, NativeConsts.FILE_SHAREREAD | NativeConsts.FILE_SHAREWRITE | NativeConsts.FILE_SHAREDELETE,
        IntPtr.Zero, NativeConsts.OPENEXISTING, NativeConsts.FILEFLAGBACKUPSEMANTICS | 0x00200000u, IntPtr.Zero))
      {
        // If the handle cannot be opened, the Directory.Exists result stands.
        if (!handle.IsInvalid)
        {
          UnsafeNativeMethods.GetFileInformationByHandle(handle, ref handleFileInfo);
          // For a reparse point, the directory counts only if FindFirstFile can open its contents,
          // and the -1 failure handle means false.
          if ((handleFileInfo.FileAttributes & NativeConsts.REPARSEPOINT) > 0)
          {
            IntPtr id = UnsafeNativeMethods.FindFirstFile(Path.Combine(path, "*.*"), ref findData);
            if (id == new IntPtr(-1))
              return false;

            // The search handle only serves as a probe and is closed at once.
            UnsafeNativeMethods.FindClose(id);
          }
        }
      }
      return true;
    }
  }
}
