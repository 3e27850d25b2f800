using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Globalization;
using System.Text;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// Helpers of the studio's database features: the current connection, names of object types, script headers.
  /// </summary>
  public static partial class SytaTorUtils
  {
    /// <summary>Writes the object and the SQL run for it to the SQL log pane.</summary>
    public static void AddSqlToOutput(IDataConnectionSupport connectionSupport, IDbObject dbObject, string sql, bool activatePane)
    {
      string text = dbObject != null ? dbObject.ObjectType + " " + dbObject.FullName : string.Empty;
      if (!string.IsNullOrEmpty(sql))
        text = text.Length > 0 ? text + ":" + Environment.NewLine + sql : sql;
      QueryHelper.OutputTextToSqlLog(OutputMessageType.Info, text, activatePane, connectionSupport != null ? connectionSupport.ServerInformation : null);
    }

    /// <summary>
    /// True when the category service knows the connection category (its provider's categories are
    /// registered with it); false for Guid.Empty, an unknown id or no category service.
    /// </summary>
    public static bool IsCategoryExists(Guid providerId, Guid categoryId)
    {
      ICategoryService categories = ServiceManager.TryGetService<ICategoryService>();
      if (categories == null || categoryId == Guid.Empty)
        return false;
      try
      {
        return categories.GetCategory(categoryId) != null;
      }
      catch (ArgumentException)
      {
        return false;
      }
    }

    /// <summary>
    /// The connection of the active document; when it has none and <paramref name="orFirst"/> is
    /// true, the first connection of the connection list.
    /// </summary>
    public static IDataConnection GetCurrentConnection(bool orFirst = false)
    {
      IDocumentService documents = ServiceManager.Documents;
      IConnectable connectable = documents == null ? null : documents.ActiveDocument as IConnectable;
      if (connectable != null && connectable.ConnectionSupport != null && connectable.ConnectionSupport.DataConnection != null)
        return connectable.ConnectionSupport.DataConnection;
      if (!orFirst)
        return null;
      IDataConnectionService connections = ServiceManager.GetService<IDataConnectionService>();
      return connections == null || connections.Count == 0 ? null : connections[0];
    }

    /// <summary>
    /// The connectable window the user works in: the active document, or with <paramref name="toolWindows"/> the
    /// active window when it is a connectable tool window; null when it is not connectable.
    /// </summary>
    public static IConnectable GetConnectable(bool toolWindows = false)
    {
      if (toolWindows && ServiceManager.Windows != null)
      {
        IToolWindow toolWindow = ServiceManager.Windows.ActiveWindow as IToolWindow;
        if (toolWindow != null)
          return toolWindow.HostedControl as IConnectable;
      }
      IDocumentService documents = ServiceManager.Documents;
      return documents == null ? null : documents.ActiveDocument as IConnectable;
    }

    /// <summary>
    /// What the About box tells of a document's connection: its name, database and server version, one a line;
    /// empty without a connection.
    /// </summary>
    public static string GetConnectionAboutInfo(IDataConnectionSupport connectionSupport)
    {
      if (connectionSupport == null || connectionSupport.DataConnection == null)
        return string.Empty;
      StringBuilder info = new StringBuilder();
      info.AppendLine(connectionSupport.DataConnection.Name);
      if (!string.IsNullOrEmpty(connectionSupport.Database))
        info.AppendLine(connectionSupport.Database);
      if (connectionSupport.IsOpen && connectionSupport.ServerInformation != null)
        info.AppendLine(connectionSupport.ServerInformation.ServerVersion);
      return info.ToString();
    }

    /// <summary>
    /// Shows result tables in the shell's data window instead of the document's Data view; false when the shell
    /// has no data window, so that the document shows them itself.
    /// </summary>
    public static bool OutputToDataWindow(IList<DataTable> tables, IDataConnectionSupport connectionSupport, bool keepFocus, bool autoOpen)
    {
      IDataViewService service = ServiceManager.TryGetService<IDataViewService>();
      IDataView view = service == null ? null : service.DefaultDataView;
      if (view == null || (!autoOpen && !((System.Windows.Forms.Control)view).Visible))
        return false;
      IConnectable connectable = view as IConnectable;
      if (connectable != null)
        connectable.ConnectionSupport = connectionSupport;
      view.ViewData(tables);
      if (!keepFocus)
        ((System.Windows.Forms.Control)view).Focus();
      return true;
    }

    /// <summary>
    /// The name of an object type as the user reads it: "ForeignKey" gives "foreign key", or
    /// "foreign keys" when <paramref name="plural"/> is true.
    /// </summary>
    public static string GetStringResourceByType(string objectType, bool plural = false)
    {
      if (string.IsNullOrEmpty(objectType))
        return objectType;
      StringBuilder name = new StringBuilder(objectType.Length + 4);
      for (int i = 0; i < objectType.Length; i++)
      {
        char c = objectType[i];
        if (char.IsUpper(c) && i > 0 && !char.IsUpper(objectType[i - 1]))
          name.Append(' ');
        name.Append(c);
      }
      string text = name.ToString().ToLower(CultureInfo.CurrentCulture);
      if (!plural)
        return text;
      if (text.EndsWith("s", StringComparison.Ordinal) || text.EndsWith("x", StringComparison.Ordinal))
        return text + "es";
      if (text.EndsWith("y", StringComparison.Ordinal) && text.Length > 1 && "aeiou".IndexOf(text[text.Length - 2]) < 0)
        return text.Substring(0, text.Length - 1) + "ies";
      return text + "s";
    }

    /// <summary>An object name for a one-line comment: line breaks become spaces, outer blanks go.</summary>
    public static string TrimObjectName(string objectName)
    {
      if (objectName == null)
        return null;
      return objectName.Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ').Trim();
    }

    /// <summary>
    /// The comment block a generated script starts with: the date, the server's version and the
    /// database; with <paramref name="withConnectionName"/> also the connection's name.
    /// </summary>
    public static string GenerateScriptHeader(IDataConnectionSupport connectionSupport, bool withConnectionName)
    {
      StringBuilder header = new StringBuilder();
      header.AppendLine("--");
      header.AppendLine(string.Format(CultureInfo.CurrentCulture, "-- Script date {0}", DateTime.Now));
      if (connectionSupport != null)
      {
        if (connectionSupport.ServerInformation != null)
          header.AppendLine(string.Format(CultureInfo.CurrentCulture, "-- Server version: {0}", connectionSupport.ServerInformation));
        if (!string.IsNullOrEmpty(connectionSupport.Database))
          header.AppendLine(string.Format(CultureInfo.CurrentCulture, "-- Database: {0}", connectionSupport.Database));
        if (withConnectionName && !string.IsNullOrEmpty(connectionSupport.Name))
          header.AppendLine(string.Format(CultureInfo.CurrentCulture, "-- Connection: {0}", connectionSupport.Name));
      }
      header.AppendLine("--");
      return header.ToString();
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

    /// <summary>Comes to a connection for the connection string (see the 8-argument form).</summary>
    public static IDataConnection CreateConnection(Guid providerId, Guid categoryId, string fileName, string connectionString, string name, ConnectionCreationOptions options)
    {
      return CreateConnection(providerId, categoryId, fileName, null, connectionString, name, options, false);
    }

    /// <summary>
    /// Comes to a connection of the connection list for the connection string: an existing one of that string and name
    /// unless the options ask for a new one. Without a name the file's name (a template, a backup, a document) names it;
    /// a category other than Guid.Empty is set on it; with open the connection is opened.
    /// </summary>
    public static IDataConnection CreateConnection(Guid providerId, Guid categoryId, string fileName, System.Windows.Forms.IWin32Window owner, string connectionString, string name, ConnectionCreationOptions options, bool open)
    {
      if ((options & ConnectionCreationOptions.CheckConnectionStringCapability) != 0)
      {
        if (string.IsNullOrEmpty(connectionString))
          throw new ArgumentException("The connection string is empty.", "connectionString");
        new System.Data.Common.DbConnectionStringBuilder().ConnectionString = connectionString;
      }
      if (string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(fileName))
        name = Path.GetFileNameWithoutExtension(fileName);
      IDataConnectionService connections = ServiceManager.GetService<IDataConnectionService>();
      bool find = (options & ConnectionCreationOptions.CreateNew) == 0;
      IDataConnection connection = connections.CreateConnection(providerId, connectionString, name, find);
      if (connection == null)
        return null;
      if (categoryId != Guid.Empty && connection.CategoryId != categoryId)
        connection.UpdateCategory(categoryId);
      if ((options & ConnectionCreationOptions.StorePassword) != 0)
        connection.SavePassword = true;
      if ((options & ConnectionCreationOptions.ShowOptionsDialog) != 0)
        connections.ModifyConnection(connection, owner);
      if (open && !connection.IsOpen)
        connection.Open();
      return connection;
    }

    /// <summary>The keys of the command's shortcut in the active scheme's table of that name ("Ctrl+S", or two keys
    /// joined by "+"); null where the table or the command has none.</summary>
    public static string GetShortcut(string tableName, ICommand command)
    {
      IShortcutManager manager = ServiceManager.Shortcuts;
      IShortcutScheme scheme = manager == null ? null : manager.ActiveScheme;
      IShortcutTable table = scheme == null ? null : scheme.ShortcutTables[tableName];
      IShortcutTableEntry entry = table == null || command == null ? null : table.FindEntry(command);
      if (entry == null)
        return null;
      return entry.FirstKey.ToString() + (entry.SecondKey == 0 ? string.Empty : "+" + entry.SecondKey.ToString());
    }
  }
}
