using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Devart.Common;
using Microsoft.Win32;

namespace Devart.Shell.Common.Utils
{
  /// <summary>
  /// Helpers of the shell's services and windows: monikers, captions, links, clipboard, timing,
  /// registry strings, object creation and search patterns.
  /// </summary>
  public static partial class MiscUtils
  {
    public static string ToHexWithPrefix(byte[] bytes) { return bytes == null ? null : "0x" + Devart.Shell.Utils.MiscUtils.ToHex(bytes); }
    /// <summary>
    /// Width in pixels that GetShortCaption fits a caption into when the owner gives none.
    /// </summary>
    private const int DefaultCaptionWidth = 300;

    /// <summary>Whether a value stands for SQL NULL (null or DBNull).</summary>
    public static int Max(params int[] values) { return System.Linq.Enumerable.Max(values); }

    public static bool IsNull(object value)
    {
      return value == null || value is DBNull;
    }

    /// <summary>
    /// Gives the columns of <paramref name="table"/> the sizes that the reader's <paramref name="schemaTable"/> tells
    /// (the ColumnSize of the row of the same ColumnName), kept in each column's ExtendedProperties["ColumnSize"].
    /// </summary>
    public static void SetColumnSizes(System.Data.DataTable table, System.Data.DataTable schemaTable)
    {
      if (table == null || schemaTable == null || !schemaTable.Columns.Contains("ColumnName") || !schemaTable.Columns.Contains("ColumnSize"))
        return;
      foreach (System.Data.DataRow row in schemaTable.Rows)
      {
        string name = row["ColumnName"] as string;
        if (name == null || !table.Columns.Contains(name) || row["ColumnSize"] is DBNull)
          continue;
        table.Columns[name].ExtendedProperties["ColumnSize"] = Convert.ToInt32(row["ColumnSize"]);
      }
    }

    /// <summary>
    /// Whether the running build is the 32-bit one.
    /// </summary>
    public static bool IsX86Edition
    {
      get { return !Environment.Is64BitProcess; }
    }

    /// <summary>
    /// A time stamp for FinishTiming.
    /// </summary>
    public static long StartTiming()
    {
      return Stopwatch.GetTimestamp();
    }

    /// <summary>
    /// The seconds passed since StartTiming gave the time stamp.
    /// </summary>
    public static double FinishTiming(long start)
    {
      return (Stopwatch.GetTimestamp() - start) / (double)Stopwatch.Frequency;
    }

    /// <summary>
    /// Hidden-string accessor (its callers pass the hidden names of string resources): answers a
    /// value made from its argument alone, so the resource class answers that value as the name.
    /// </summary>
    public static string FromBase64(string value)
    {
      return value;
    }

    /// <summary>
    /// Whether the document's moniker is the path of a file on disk rather than the name of an
    /// unsaved or virtual document.
    /// </summary>
    public static bool IsFileDocument(string moniker)
    {
      if (string.IsNullOrEmpty(moniker) || moniker.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
      {
        return false;
      }
      try
      {
        return Path.IsPathRooted(moniker) && !string.IsNullOrEmpty(Path.GetFileName(moniker));
      }
      catch (ArgumentException)
      {
        return false;
      }
    }

    /// <summary>
    /// Whether two monikers name the same document: file paths are compared as full paths, other
    /// names as they are, both ignoring case.
    /// </summary>
    public static bool CompareMonikers(string moniker1, string moniker2)
    {
      if (moniker1 == null || moniker2 == null)
      {
        return moniker1 == moniker2;
      }
      if (IsFileDocument(moniker1) && IsFileDocument(moniker2))
      {
        try
        {
          moniker1 = Path.GetFullPath(moniker1);
          moniker2 = Path.GetFullPath(moniker2);
        }
        catch (Exception e)
        {
          Tracer.WriteException(e);
        }
      }
      return string.Compare(moniker1, moniker2, StringComparison.OrdinalIgnoreCase) == 0;
    }

    /// <summary>
    /// The caption shortened with an ellipsis in the middle of the path, so that it fits a third
    /// of the owner control's width in the owner's font.
    /// </summary>
    public static string GetShortCaption(string caption, object owner)
    {
      if (string.IsNullOrEmpty(caption))
      {
        return caption;
      }
      Control control = owner as Control;
      Font font = control != null ? control.Font : Control.DefaultFont;
      int width = control != null && control.Width > 0 ? control.Width / 3 : DefaultCaptionWidth;
      if (TextRenderer.MeasureText(caption, font).Width <= width)
      {
        return caption;
      }
      string result = string.Copy(caption);
      TextRenderer.MeasureText(result, font, new Size(width, 0), TextFormatFlags.PathEllipsis | TextFormatFlags.ModifyString | TextFormatFlags.SingleLine);
      int end = result.IndexOf('\0');
      return end >= 0 ? result.Substring(0, end) : result;
    }

    /// <summary>
    /// The lines of the message broken at spaces so that none is longer than the given number of
    /// characters; a longer word stays whole on a line of its own.
    /// </summary>
    public static string RebuildMessage(string message, int maxWidth)
    {
      if (string.IsNullOrEmpty(message) || maxWidth <= 0)
      {
        return message;
      }
      StringBuilder result = new StringBuilder(message.Length + 16);
      string[] lines = message.Replace("\r\n", "\n").Split('\n');
      for (int i = 0; i < lines.Length; i++)
      {
        if (i > 0)
        {
          result.Append(Environment.NewLine);
        }
        int lineLength = 0;
        foreach (string word in lines[i].Split(' '))
        {
          if (lineLength > 0 && lineLength + 1 + word.Length > maxWidth)
          {
            result.Append(Environment.NewLine);
            lineLength = 0;
          }
          else if (lineLength > 0)
          {
            result.Append(' ');
            lineLength++;
          }
          result.Append(word);
          lineLength += word.Length;
        }
      }
      return result.ToString();
    }

    /// <summary>
    /// The text of the builder without the leading characters given.
    /// </summary>
    public static string TrimStart(StringBuilder text, params char[] trimChars)
    {
      return text.ToString().TrimStart(trimChars);
    }

    /// <summary>
    /// The index of the value in the builder from the start index on, or -1.
    /// </summary>
    public static int IndexOf(StringBuilder text, int startIndex, string value)
    {
      int last = text.Length - value.Length;
      for (int i = startIndex; i <= last; i++)
      {
        int j = 0;
        while (j < value.Length && text[i + j] == value[j])
        {
          j++;
        }
        if (j == value.Length)
        {
          return i;
        }
      }
      return -1;
    }

    /// <summary>
    /// The regular expression that finds the text: escaped, with * and ? as wildcards when asked,
    /// bounded by word edges for whole words. With wholeText a wildcard pattern must match the
    /// text from its start to its end.
    /// </summary>
    public static string GetRegexpPattern(string text, bool useWildCards, bool wholeWords, bool wholeText)
    {
      string pattern = Regex.Escape(text ?? string.Empty);
      if (useWildCards)
      {
        pattern = pattern.Replace(@"\*", ".*").Replace(@"\?", ".");
        if (wholeText)
        {
          pattern = "^" + pattern + "$";
        }
      }
      if (wholeWords)
      {
        pattern = @"\b" + pattern + @"\b";
      }
      return pattern;
    }

    /// <summary>The text without its empty (or blank) lines.</summary>
    public static string RemoveEmptyLines(string text)
    {
      if (string.IsNullOrEmpty(text))
        return text;
      string[] lines = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
      return string.Join(Environment.NewLine, Array.FindAll(lines, line => line.Trim().Length > 0));
    }

    /// <summary>Whether the text holds a wildcard (* or ?).</summary>
    public static bool WildCardExist(string text)
    {
      return text != null && text.IndexOfAny(new[] { '*', '?' }) >= 0;
    }

    /// <summary>
    /// The SQL LIKE pattern that finds the text: LIKE's own wildcards escaped, with * and ? as
    /// wildcards when asked; unless wholeText, the text may stand anywhere in the value.
    /// </summary>
    public static string GetSqlPattern(string text, bool useWildCards, bool wholeText)
    {
      string pattern = (text ?? string.Empty).Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]");
      if (useWildCards)
        pattern = pattern.Replace('*', '%').Replace('?', '_');
      return wholeText ? pattern : "%" + pattern + "%";
    }

    /// <summary>
    /// Puts the text on the clipboard; with copy the text stays there after the program ends.
    /// </summary>
    public static void SetDataToClipboard(string text, bool copy)
    {
      SetClipboard(new DataObject(DataFormats.UnicodeText, text ?? string.Empty), copy);
    }

    public static void SetDataToClipboard(string text)
    {
      SetDataToClipboard(text, true);
    }

    /// <summary>
    /// Puts the text on the clipboard in the given format.
    /// </summary>
    public static void SetDataToClipboard(string text, string format)
    {
      SetClipboard(new DataObject(format, text ?? string.Empty), true);
    }

    /// <summary>
    /// Stores the selection: the objects of a collection value when multiple, else the value
    /// alone; an empty list for null.
    /// </summary>
    public static void SetSelectedObjects(ref ArrayList selection, object value, bool multiple)
    {
      ArrayList result = new ArrayList();
      if (value != null)
      {
        ICollection collection = value as ICollection;
        if (multiple && collection != null)
        {
          result.AddRange(collection);
        }
        else
        {
          result.Add(value);
        }
      }
      selection = result;
    }

    /// <summary>
    /// The running processes of this program, this one included: the same process name and
    /// executable.
    /// </summary>
    public static IList<Process> GetCurrentProcessInstances()
    {
      List<Process> result = new List<Process>();
      Process current = Process.GetCurrentProcess();
      string currentPath = GetProcessPath(current);
      foreach (Process process in Process.GetProcessesByName(current.ProcessName))
      {
        string path = GetProcessPath(process);
        if (currentPath == null || path == null || string.Compare(path, currentPath, StringComparison.OrdinalIgnoreCase) == 0)
        {
          result.Add(process);
        }
      }
      return result;
    }

    /// <summary>
    /// Whether a default e-mail program is registered.
    /// </summary>
    public static bool IsDefaultEmailClientSet()
    {
      foreach (RegistryKey root in new RegistryKey[] { Registry.CurrentUser, Registry.LocalMachine })
      {
        try
        {
          using (RegistryKey key = root.OpenSubKey(@"Software\Clients\Mail", false))
          {
            if (key != null && !string.IsNullOrEmpty(key.GetValue(string.Empty) as string))
            {
              return true;
            }
          }
        }
        catch (Exception e)
        {
          Tracer.WriteException(e);
        }
      }
      return false;
    }

    /// <summary>
    /// The string value of the registry key, or the default when it has none.
    /// </summary>
    public static string GetStringResource(RegistryKey key, string valueName, string defaultValue)
    {
      if (key == null)
      {
        return defaultValue;
      }
      object value = key.GetValue(valueName);
      return value != null ? value.ToString() : defaultValue;
    }

    /// <summary>
    /// The assembly's manifest resource of the name, or whose name ends with "." and the name,
    /// ignoring case; null when there is none.
    /// </summary>
    public static Stream FindResourceStream(Assembly assembly, string resourceName)
    {
      Stream stream = assembly.GetManifestResourceStream(resourceName);
      if (stream != null)
      {
        return stream;
      }
      foreach (string name in assembly.GetManifestResourceNames())
      {
        if (string.Compare(name, resourceName, StringComparison.OrdinalIgnoreCase) == 0
          || name.EndsWith("." + resourceName, StringComparison.OrdinalIgnoreCase))
        {
          return assembly.GetManifestResourceStream(name);
        }
      }
      return null;
    }

    /// <summary>
    /// The shell's icon of the file type of the extension (".sql"), small or large.
    /// </summary>
    public static Icon ExtractAssociatedIcon(string extension, bool small)
    {
      NativeMethods.SHFILEINFO info = new NativeMethods.SHFILEINFO();
      uint flags = NativeMethods.SHGFI_ICON | NativeMethods.SHGFI_USEFILEATTRIBUTES | (small ? NativeMethods.SHGFI_SMALLICON : NativeMethods.SHGFI_LARGEICON);
      string name = string.IsNullOrEmpty(extension) ? "file" : (extension.StartsWith(".") ? "file" + extension : extension);
      try
      {
        IntPtr result = UnsafeNativeMethods.SHGetFileInfo(name, NativeMethods.FILE_ATTRIBUTE_NORMAL, ref info, (uint)Marshal.SizeOf(typeof(NativeMethods.SHFILEINFO)), flags);
        if (result == IntPtr.Zero || info.hIcon == IntPtr.Zero)
        {
          return null;
        }
        Icon icon = (Icon)Icon.FromHandle(info.hIcon).Clone();
        UnsafeNativeMethods.DestroyIcon(info.hIcon);
        return icon;
      }
      catch (DllNotFoundException)
      {
        return null;
      }
      catch (EntryPointNotFoundException)
      {
        return null;
      }
    }

    /// <summary>
    /// Opens the link in the default browser.
    /// </summary>
    public static void OpenLinkNewWindow(string url)
    {
      OpenLinkNewWindow(url, null);
    }

    /// <summary>
    /// Opens the link in the default browser; the source names the place in the program that
    /// opened it and goes to the trace log.
    /// </summary>
    public static void OpenLinkNewWindow(string url, object source)
    {
      if (string.IsNullOrEmpty(url))
      {
        return;
      }
      Tracer.WriteInfoLine("Opening link {0} ({1})", url, source);
      try
      {
        Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
      }
      catch (Exception e)
      {
        Tracer.WriteException(e);
      }
    }

    /// <summary>
    /// Opens the product's link in the default browser.
    /// </summary>
    public static void OpenLinkNewWindow(IProductInfo productInfo, string url, object source)
    {
      OpenLinkNewWindow(url, source);
    }

    /// <summary>
    /// Shows the help topic of the keyword; false when there is no help service.
    /// </summary>
    public static bool ShowHelpFromF1Keyword(string keyword)
    {
      var help = ServiceManager.Help;
      if (help == null)
      {
        return false;
      }
      help.ShowHelpFromF1Keyword(keyword);
      return true;
    }

    /// <summary>
    /// Creates an object of the type named, through the IoC container of the id (the root
    /// container for Guid.Empty) so that its dependencies are filled in, or plainly when there is
    /// no container.
    /// </summary>
    public static object CreateInstanceWithContainer(string typeName, Guid containerId)
    {
      Type type = Type.GetType(typeName, true);
      IIocContainer container = ServiceManager.Container;
      if (container != null && containerId != Guid.Empty)
      {
        container = container[containerId];
      }
      if (container != null)
      {
        return container.Resolve(type);
      }
      return Activator.CreateInstance(type);
    }

    /// <summary>
    /// CreateInstanceWithContainer for an object of a known kind.
    /// </summary>
    public static T CreateInstanceWithContainer<T>(string typeName, Guid containerId)
    {
      return (T)CreateInstanceWithContainer(typeName, containerId);
    }

    /// <summary>
    /// The window of the shell that holds the control, or null.
    /// </summary>
    public static IWindow GetWindowFromControl(Control control)
    {
      for (Control parent = control; parent != null; parent = parent.Parent)
      {
        IWindow window = parent as IWindow;
        if (window != null)
        {
          return window;
        }
        foreach (IWindow candidate in ServiceManager.Windows)
        {
          IToolWindow toolWindow = candidate as IToolWindow;
          if (toolWindow != null && toolWindow.IsControlCreated && toolWindow.HostedControl == parent)
          {
            return candidate;
          }
          IDocumentWindow documentWindow = candidate as IDocumentWindow;
          if (documentWindow != null && documentWindow.ActiveView != null && ReferenceEquals(documentWindow.ActiveView.Control, parent))
          {
            return candidate;
          }
        }
      }
      return null;
    }

    private static void SetClipboard(DataObject data, bool copy)
    {
      // Another program may hold the clipboard for a moment; the call is tried a few times.
      for (int attempt = 0; ; attempt++)
      {
        try
        {
          Clipboard.SetDataObject(data, copy);
          return;
        }
        catch (ExternalException)
        {
          if (attempt >= 4)
          {
            throw;
          }
          Thread.Sleep(50);
        }
      }
    }

    private static string GetProcessPath(Process process)
    {
      try
      {
        return process.MainModule.FileName;
      }
      catch (Exception)
      {
        return null;
      }
    }

    /// <summary>
    /// A bitmap of the assembly's manifest resource of the name (see FindResourceStream); null
    /// when the assembly has no such resource.
    /// </summary>
    public static Bitmap GetBitmap(Assembly assembly, string resourceName)
    {
      Stream stream = FindResourceStream(assembly, resourceName);
      if (stream == null)
      {
        return null;
      }
      using (stream)
      using (Image image = Image.FromStream(stream))
      {
        return new Bitmap(image);
      }
    }
  }
}
