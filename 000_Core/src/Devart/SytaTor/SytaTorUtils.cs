using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// The studio's helpers: the current connection, the display name of an object type, the
  /// checks and shell calls around the files that wizards write.
  /// </summary>
  public static partial class SytaTorUtils
  {
    /// <summary>
    /// The connection of the active document (or window) when it works on one; else, when
    /// useDefault is set, the connection service's default connection; else null.
    /// </summary>
    public static IDataConnection GetCurrentConnection(bool useDefault)
    {
      IWindowService windows = ServiceManager.Windows;
      if (windows != null)
      {
        foreach (IWindow window in new IWindow[] { windows.ActiveDocumentWindow, windows.ActiveWindow })
        {
          IDocumentWindow documentWindow = window as IDocumentWindow;
          IConnectable connectable = (documentWindow != null ? documentWindow.Document : (object)window) as IConnectable;
          if (connectable != null && connectable.ConnectionSupport != null)
            return connectable.ConnectionSupport.DataConnection;
        }
      }
      if (!useDefault)
        return null;
      IDataConnectionService connections = ServiceManager.GetService<IDataConnectionService>();
      return connections != null ? connections.GetDefaultConnection(Guid.Empty) : null;
    }

    /// <summary>
    /// The display name of an object type (Table, Materialized View...), in the plural when
    /// plural is set (Tables, Indexes, Properties).
    /// </summary>
    public static string GetStringResourceByType(string objectType, bool plural)
    {
      if (string.IsNullOrEmpty(objectType) || !plural)
        return objectType;
      if (objectType.EndsWith("x", StringComparison.OrdinalIgnoreCase) || objectType.EndsWith("s", StringComparison.OrdinalIgnoreCase))
        return objectType + "es";
      if (objectType.EndsWith("y", StringComparison.OrdinalIgnoreCase) && objectType.Length > 1 && "aeiou".IndexOf(char.ToLowerInvariant(objectType[objectType.Length - 2])) < 0)
        return objectType.Substring(0, objectType.Length - 1) + "ies";
      return objectType + "s";
    }

    /// <summary>Throws a MessageException when the file cannot be written (its folder is missing, or it or the folder is read-only).</summary>
    public static void CheckFileWriteAccess(string fileName)
    {
      string directory = Path.GetDirectoryName(Path.GetFullPath(fileName));
      if (!Directory.Exists(directory))
        throw new MessageException(string.Format(System.Globalization.CultureInfo.CurrentCulture, ErrorsRes.FolderNotExists, directory));
      try
      {
        if (File.Exists(fileName))
        {
          using (new FileStream(fileName, FileMode.Open, FileAccess.Write, FileShare.ReadWrite)) { }
        }
        else
        {
          using (new FileStream(fileName, FileMode.CreateNew, FileAccess.Write, FileShare.None, 1, FileOptions.DeleteOnClose)) { }
        }
      }
      catch (Exception ex)
      {
        if (ex is UnauthorizedAccessException || ex is IOException || ex is System.Security.SecurityException)
          throw new MessageException(ex.Message, ex);
        throw;
      }
    }

    /// <summary>Opens the folder in the system's file manager (selecting the first of the files, where the file manager can).</summary>
    public static void ShellOpenDirectory(string directory, IList<string> selectedFiles)
    {
      if (Environment.OSVersion.Platform == PlatformID.Win32NT && selectedFiles != null && selectedFiles.Count > 0)
        Process.Start("explorer.exe", "/select,\"" + selectedFiles[0] + "\"");
      else
        Process.Start(new ProcessStartInfo(directory) { UseShellExecute = true });
    }
  }
}
