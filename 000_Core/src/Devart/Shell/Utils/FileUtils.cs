using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Devart.Shell.Common.Utils;
using Ionic.Zip;

namespace Devart.Shell.Utils
{
  /// <summary>
  /// FileUtils under the namespace that the files of the shell's other version name it by;
  /// each member is that of Devart.Shell.Common.Utils.FileUtils.
  /// </summary>
  public static partial class FileUtils
  {
    public static bool ArePathsEqual(string path1, string path2)
    {
      return Devart.Shell.Common.Utils.FileUtils.ArePathsEqual(path1, path2);
    }

    public static void ClearReadOnlyAttribute(string fileName)
    {
      Devart.Shell.Common.Utils.FileUtils.ClearReadOnlyAttribute(fileName);
    }

    public static void CompressFile(string archiveFileName, string[] fileNames)
    {
      Devart.Shell.Common.Utils.FileUtils.CompressFile(archiveFileName, fileNames);
    }

    public static void DecomposePath(string fullPath, ref string folder, ref string fileName)
    {
      Devart.Shell.Common.Utils.FileUtils.DecomposePath(fullPath, ref folder, ref fileName);
    }

    public static string DuplicateMnemonicChar(string text)
    {
      return Devart.Shell.Common.Utils.FileUtils.DuplicateMnemonicChar(text);
    }

    public static Encoding GetFileEncoding(string fileName)
    {
      return Devart.Shell.Common.Utils.FileUtils.GetFileEncoding(fileName);
    }

    public static int GetFileLength(string fileName)
    {
      return Devart.Shell.Common.Utils.FileUtils.GetFileLength(fileName);
    }

    public static string[] GetFiles(string directory, string filter, bool recursive)
    {
      return Devart.Shell.Common.Utils.FileUtils.GetFiles(directory, filter, recursive);
    }

    public static char[] GetInvalidFileChars()
    {
      return Devart.Shell.Common.Utils.FileUtils.GetInvalidFileChars();
    }

    public static string GetInvalidCharsString(bool includeControlChars)
    {
      return Devart.Shell.Common.Utils.FileUtils.GetInvalidCharsString(includeControlChars);
    }

    public static string GetPath(KnownFolder folder)
    {
      return Devart.Shell.Common.Utils.FileUtils.GetPath(folder);
    }

    public static string GetShortPath(string path)
    {
      return Devart.Shell.Common.Utils.FileUtils.GetShortPath(path);
    }

    public static string GetShortPath(string path, int maxLength)
    {
      return Devart.Shell.Common.Utils.FileUtils.GetShortPath(path, maxLength);
    }

    public static string GetTempFolderPath(bool create)
    {
      return Devart.Shell.Common.Utils.FileUtils.GetTempFolderPath(create);
    }

    public static string GetTempFilePath(string fileName)
    {
      return Devart.Shell.Common.Utils.FileUtils.GetTempFilePath(fileName);
    }

    public static bool IsSytaTorXmlFile(string fileName)
    {
      return Devart.Shell.Common.Utils.FileUtils.IsSytaTorXmlFile(fileName);
    }

    public static string GenerateTempDirectoryPath()
    {
      return Devart.Shell.Common.Utils.FileUtils.GenerateTempDirectoryPath();
    }

    public static void DeleteTemporaryDirectory(string path)
    {
      Devart.Shell.Common.Utils.FileUtils.DeleteTemporaryDirectory(path);
    }

    public static EncodingInfo[] GetSystemEncodings(bool sorted)
    {
      return Devart.Shell.Common.Utils.FileUtils.GetSystemEncodings(sorted);
    }
  }
}
