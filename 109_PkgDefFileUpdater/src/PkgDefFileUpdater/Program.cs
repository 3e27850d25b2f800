/*
 * Parses the command line into Settings. The help and IDE-check modes finish early; otherwise the
 * file kind is picked by extension and name, its lines are rewritten, and it is saved. Settings
 * then drive, in order, optional removal of the copied files and product folders, resetting
 * extension loading, and running each IDE with /setup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;

namespace PkgDefFileUpdater
{
  class Program
  {
    static void Main(string[] args)
    {
      WriteLog("Main {0}", System.Environment.CommandLine);
      WriteLog("UserName: {0}", Environment.UserName);
      WriteLog("PrincipalName: {0}", WindowsIdentity.GetCurrent().Name);
      WriteLog("AppDataLocal: {0}", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));

      Settings settings = null;
      // Any parse failure leaves settings null, which prints the help text and skips all later
      // work. For example, an unknown /idetype makes GetIdeInfo throw ArgumentException.
      try
      {
        settings = Settings.Initialize(Environment.CommandLine);
      }
      catch
      {
        Console.WriteLine(Settings.GetInfoString());
      }

      if (settings != null && settings.ShowHelp)
      {
        Console.WriteLine(Settings.GetInfoString());
        settings = null;
      }
      else
      if (settings != null && settings.CheckIdeInstalled)
      {
        // Exit code is 100 when at least one IDE was resolved, else 0. With no /idetype, Ides is
        // null and the code is 0. VS2017 with no instances never gets here, because GetIdeInfo
        // throws.
        Environment.ExitCode = (settings.Ides?.Count() ?? 0) > 0 ? 100 : 0;
        if (settings.Ides != null)
          Utils.ForEach(settings.Ides, ide => WriteLog(string.Format("CheckIdeInstalled ide: {0}", ide)));
        WriteLog(string.Format("ExitCode: {0}", Environment.ExitCode));
        settings = null;
      }

      if (settings != null)
      {
        IntegrationFile file = null;
        // .vsixmanifest goes to the manifest editor. A .pkgdef named devenv or ssms edits the
        // IDE's own search path; any other .pkgdef is a user package. Other extensions leave file
        // null.
        if (!string.IsNullOrEmpty(settings.FilePath) && File.Exists(settings.FilePath))
        {
          if (IsManifestFile(settings.FilePath))
            file = new VsixManifestFile(settings);
          else
          if (IsPkgDefFile(settings.FilePath))
          {
            if (IsSystemFile(settings.FilePath))
              file = new SystemPackageFile(settings);
            else
              file = new UserPackageFile(settings);
          }
          if (file != null)
          {
            WriteLog("Updating Content");
            bool isChanged = file.UpdateContent();
            WriteLog("Content Updated");
            // System files are overwritten in place. Other files are copied to
            // Extensions\Devart\<product> under each IDE, and only when some line changed.
            if (isChanged)
            {
              foreach (string p in GetSavePath(file))
              {
                WriteLog("Saving Content: {0}", p);
                file.SaveContent(p);
                WriteLog("Content Saved: {0}", p);
              }
            }
          }
        }

        if (settings.Remove)
        {
          // System files handle removal inside UpdateLine, so only user and manifest files, or a
          // missing file, reach the deletions. Directory.Delete is not recursive, so a non-empty
          // folder fails and only its message is logged.
          if (file == null || !file.IsSystem)
          {
            foreach (string p in GetSavePath(settings))
            {
              if (File.Exists(p))
              {
                WriteLog("Deleting File: {0}", p);
                try
                {
                  File.Delete(p);
                  WriteLog("File Deleted");
                }
                catch (Exception ex)
                {
                  WriteLog(ex.Message);
                }
              }
            }

            foreach (string p in GetExtensionFolder(settings))
            {
              if (Directory.Exists(p))
              {
                WriteLog("Deleting Folder: {0}", p);
                try
                {
                  Directory.Delete(p);
                  WriteLog("Folder Deleted");
                }
                catch (Exception ex)
                {
                  WriteLog(ex.Message);
                }
              }
            }
          }
        }

        if (settings.ResetVsix)
          ResetVsixLoading(settings);
        if (settings.RunSetup)
          SetupVisualStudio(settings);
      }
    }

    static void ResetVsixLoading(Settings settings)
    {
      if (settings.Ides == null)
        return;

      foreach (IdeInfo ide in settings.Ides)
        ide.ResetVsixLoading(settings);
    }

    static void WriteLog(string message, params object[] args)
    {
    }

    static bool IsManifestFile(string filePath)
    {
      return String.Equals(Path.GetExtension(filePath), ".vsixmanifest", StringComparison.OrdinalIgnoreCase);
    }

    static bool IsPkgDefFile(string filePath)
    {
      return String.Equals(Path.GetExtension(filePath), ".pkgdef", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Only the file name counts, case-insensitively. For example, C:\x\DevEnv.pkgdef is a system
    /// file.
    /// </summary>
    static bool IsSystemFile(string filePath)
    {
      string name = Path.GetFileNameWithoutExtension(filePath);
      return String.Equals(name, "devenv", StringComparison.OrdinalIgnoreCase) ||
        String.Equals(name, "ssms", StringComparison.OrdinalIgnoreCase);
    }

    static IEnumerable<string> GetSavePath(IntegrationFile file)
    {
      if (!file.IsSystem)
        return GetSavePath(file.Settings);

      IEnumerable<string> result = new string[] { file.Settings.FilePath };
      return result;
    }

    /// <summary>
    /// For example, /file C:\x\Pkg.pkgdef with /product Foo yields &lt;extensions
    /// folder&gt;\Devart\Foo\Pkg.pkgdef for each IDE.
    /// </summary>
    static IEnumerable<string> GetSavePath(Settings settings)
    {
      string fileName = Path.GetFileName(settings.FilePath);
      if (string.IsNullOrEmpty(fileName))
        return Enumerable.Empty<string>();

      return GetExtensionFolder(settings).Select(path => Path.Combine(path, fileName));
    }

    /// <summary>
    /// With no product name, nothing is saved or deleted. Otherwise Ides must be set, and IDEs
    /// whose extensions folder is null are skipped.
    /// </summary>
    static IEnumerable<string> GetExtensionFolder(Settings settings)
    {
      if (string.IsNullOrEmpty(settings.ProductName))
        return Enumerable.Empty<string>();

      return settings.Ides.Select(info => info.GetExtensionsFolder(settings))
        .Where(path => !string.IsNullOrEmpty(path))
        .Select(path => Path.Combine(path, "Devart", settings.ProductName));
    }

    /// <summary>
    /// IDEs run one after another; each gets up to two minutes before the loop moves on. A missing
    /// executable is skipped.
    /// </summary>
    static void SetupVisualStudio(Settings settings)
    {
      foreach (IdeInfo ide in settings.Ides)
      {
        WriteLog(string.Format("{0}", ide));
        string idePath = ide.GetIdeFilePath();
        WriteLog(string.Format("IdeFilePath: {0}", idePath));
        if (File.Exists(idePath))
        {
          WriteLog("running denev");
          int timeout = 2 * 60 * 1000;//2 minutes
          using (Process process = Process.Start(idePath, "/setup"))
            process.WaitForExit(timeout);
        }
      }
    }
  }
}
