using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Devart.Shell.Common.Utils
{
  /// <summary>
  /// The shell's per-user registry values: windows' positions and sizes, the folders that the
  /// file dialogs start in, and copying or renaming of registry branches. Key paths are relative
  /// to HKEY_CURRENT_USER.
  /// </summary>
  public static class RegUtils
  {
    private const string FoldersKey = "Folders";
    private const string DefaultFileDirectoryValue = "DefaultFileDirectory";
    private const string DocumentDirectoryValue = "DocumentDirectory";

    /// <summary>
    /// The folder that the open and save dialogs start in: the one last used, else the program's
    /// documents folder.
    /// </summary>
    public static string DefaultFileDirectory
    {
      get { return GetDirectoryFromRegistry(GetApplicationDocumentsDirectory(false), DefaultFileDirectoryValue, false); }
      set { SetDirectoryToRegistry(value, DefaultFileDirectoryValue); }
    }

    /// <summary>
    /// "My Documents\&lt;product name&gt;"; <paramref name="create"/> makes the folder when it is
    /// missing. Without a shell, "My Documents" itself.
    /// </summary>
    public static string GetApplicationDocumentsDirectory(bool create)
    {
      string documents = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
      string name = null;
      IShell shell = ServiceManager.Shell;
      if (shell != null && shell.ProductInfo != null)
        name = shell.ProductInfo.GetString(ProductInfoString.ApplicationName);
      string directory = string.IsNullOrEmpty(name) ? documents : Path.Combine(documents, name);
      if (create && !Directory.Exists(directory))
        Directory.CreateDirectory(directory);
      return directory;
    }

    /// <summary>The folder kept for documents, else the program's documents folder.</summary>
    public static string GetDocumentDirectoryFromRegistry()
    {
      return GetDirectoryFromRegistry(GetApplicationDocumentsDirectory(false), DocumentDirectoryValue, false);
    }

    /// <summary>
    /// The folder kept under <paramref name="valueName"/>, or <paramref name="defaultDirectory"/>
    /// when none is kept or the kept one no longer exists. <paramref name="create"/> makes the
    /// answered folder when it is missing.
    /// </summary>
    public static string GetDirectoryFromRegistry(string defaultDirectory, string valueName, bool create)
    {
      string directory = null;
      string path = GetUserPath(FoldersKey);
      if (path != null)
        try
        {
          using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path, false))
            if (key != null)
              directory = key.GetValue(valueName) as string;
        }
        catch (Exception ex)
        {
          ServiceManager.TraceException(typeof(RegUtils), ex);
        }
      if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
        directory = defaultDirectory;
      if (create && !string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
        try
        {
          Directory.CreateDirectory(directory);
        }
        catch (Exception ex)
        {
          ServiceManager.TraceException(typeof(RegUtils), ex);
        }
      return directory;
    }

    /// <summary>Keeps <paramref name="directory"/> under <paramref name="valueName"/>.</summary>
    public static void SetDirectoryToRegistry(string directory, string valueName)
    {
      string path = GetUserPath(FoldersKey);
      if (path == null || string.IsNullOrEmpty(valueName))
        return;
      try
      {
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(path))
        {
          if (key == null)
            return;
          if (string.IsNullOrEmpty(directory))
            key.DeleteValue(valueName, false);
          else
            key.SetValue(valueName, directory, RegistryValueKind.String);
        }
      }
      catch (Exception ex)
      {
        ServiceManager.TraceException(typeof(RegUtils), ex);
      }
    }

    public static bool LoadRegistryWindowInfo(string keyPath, Form form, LayoutInfo layoutInfo)
    {
      return LoadRegistryWindowInfo(keyPath, form, layoutInfo, FormWindowState.Normal, 1f, null);
    }

    public static bool LoadRegistryWindowInfo(string keyPath, Form form, LayoutInfo layoutInfo, FormWindowState defaultState)
    {
      return LoadRegistryWindowInfo(keyPath, form, layoutInfo, defaultState, 1f, null);
    }

    public static bool LoadRegistryWindowInfo(string keyPath, Form form, LayoutInfo layoutInfo, FormWindowState defaultState, float scaleFactor)
    {
      return LoadRegistryWindowInfo(keyPath, form, layoutInfo, defaultState, scaleFactor, null);
    }

    /// <summary>
    /// Applies the kept position, size and state that <paramref name="layoutInfo"/> names to
    /// <paramref name="form"/>. Sizes are kept unscaled and multiplied by
    /// <paramref name="scaleFactor"/>; <paramref name="valuePrefix"/> (or null) starts the value
    /// names, so that one key can hold several windows. A window that would be off every screen
    /// is left where it is. False when nothing is kept.
    /// </summary>
    public static bool LoadRegistryWindowInfo(string keyPath, Form form, LayoutInfo layoutInfo, FormWindowState defaultState,
      float scaleFactor, string valuePrefix)
    {
      if (form == null)
        throw new ArgumentNullException("form");
      if (string.IsNullOrEmpty(keyPath))
        return false;
      string prefix = valuePrefix ?? string.Empty;
      if (scaleFactor <= 0)
        scaleFactor = 1f;
      try
      {
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath, false))
        {
          if (key == null)
            return false;
          bool found = false;
          Rectangle bounds = form.Bounds;
          int? value;
          if ((layoutInfo & LayoutInfo.Width) != 0 && (value = ReadInt(key, prefix + "Width")).HasValue)
          {
            bounds.Width = (int)Math.Round(value.Value * scaleFactor);
            found = true;
          }
          if ((layoutInfo & LayoutInfo.Height) != 0 && (value = ReadInt(key, prefix + "Height")).HasValue)
          {
            bounds.Height = (int)Math.Round(value.Value * scaleFactor);
            found = true;
          }
          int? left = ReadInt(key, prefix + "Left");
          int? top = ReadInt(key, prefix + "Top");
          bool position = (layoutInfo & LayoutInfo.Location) != 0 && left.HasValue && top.HasValue;
          if (position)
          {
            bounds.Location = new Point(left.Value, top.Value);
            found = true;
          }
          if (position && IsOnScreen(bounds))
          {
            form.StartPosition = FormStartPosition.Manual;
            form.Bounds = bounds;
          }
          else
            form.Size = bounds.Size;
          if ((layoutInfo & LayoutInfo.State) != 0)
          {
            value = ReadInt(key, prefix + "State");
            FormWindowState state = value.HasValue && Enum.IsDefined(typeof(FormWindowState), value.Value)
              ? (FormWindowState)value.Value
              : defaultState;
            // A window is never restored minimized.
            form.WindowState = state == FormWindowState.Minimized ? FormWindowState.Normal : state;
            found |= value.HasValue;
          }
          return found;
        }
      }
      catch (Exception ex)
      {
        ServiceManager.TraceException(typeof(RegUtils), ex);
        return false;
      }
    }

    public static void SaveRegistryWindowInfo(string keyPath, Form form, LayoutInfo layoutInfo)
    {
      SaveRegistryWindowInfo(keyPath, form, layoutInfo, 1f, null);
    }

    public static void SaveRegistryWindowInfo(string keyPath, Form form, LayoutInfo layoutInfo, float scaleFactor)
    {
      SaveRegistryWindowInfo(keyPath, form, layoutInfo, scaleFactor, null);
    }

    /// <summary>
    /// Keeps the position, size and state that <paramref name="layoutInfo"/> names; of a maximized
    /// window the normal bounds are kept. Sizes are divided by <paramref name="scaleFactor"/>.
    /// </summary>
    public static void SaveRegistryWindowInfo(string keyPath, Form form, LayoutInfo layoutInfo, float scaleFactor, string valuePrefix)
    {
      if (form == null)
        throw new ArgumentNullException("form");
      if (string.IsNullOrEmpty(keyPath))
        return;
      string prefix = valuePrefix ?? string.Empty;
      if (scaleFactor <= 0)
        scaleFactor = 1f;
      try
      {
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath))
        {
          if (key == null)
            return;
          Rectangle bounds = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
          if ((layoutInfo & LayoutInfo.Width) != 0)
            key.SetValue(prefix + "Width", (int)Math.Round(bounds.Width / scaleFactor), RegistryValueKind.DWord);
          if ((layoutInfo & LayoutInfo.Height) != 0)
            key.SetValue(prefix + "Height", (int)Math.Round(bounds.Height / scaleFactor), RegistryValueKind.DWord);
          if ((layoutInfo & LayoutInfo.Location) != 0)
          {
            key.SetValue(prefix + "Left", bounds.Left, RegistryValueKind.DWord);
            key.SetValue(prefix + "Top", bounds.Top, RegistryValueKind.DWord);
          }
          if ((layoutInfo & LayoutInfo.State) != 0)
            key.SetValue(prefix + "State", (int)(form.WindowState == FormWindowState.Minimized ? FormWindowState.Normal : form.WindowState),
              RegistryValueKind.DWord);
        }
      }
      catch (Exception ex)
      {
        ServiceManager.TraceException(typeof(RegUtils), ex);
      }
    }

    /// <summary>
    /// Copies the values and subkeys of <paramref name="source"/> into <paramref name="destination"/>;
    /// values that the destination already has are kept. A null key copies nothing.
    /// </summary>
    public static void CloneBranch(RegistryKey source, RegistryKey destination)
    {
      if (source == null || destination == null)
        return;
      foreach (string name in source.GetValueNames())
        if (destination.GetValue(name) == null)
          destination.SetValue(name, source.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames), source.GetValueKind(name));
      foreach (string name in source.GetSubKeyNames())
        using (RegistryKey sourceSub = source.OpenSubKey(name, false))
        using (RegistryKey destinationSub = destination.CreateSubKey(name))
          CloneBranch(sourceSub, destinationSub);
    }

    /// <summary>
    /// Moves the subkey <paramref name="oldName"/> of <paramref name="parent"/> (opened writable) to
    /// <paramref name="newName"/> and answers the new key, opened writable; null when there is no
    /// such subkey.
    /// </summary>
    public static RegistryKey RenameSubKey(RegistryKey parent, string oldName, string newName)
    {
      if (parent == null)
        throw new ArgumentNullException("parent");
      using (RegistryKey source = parent.OpenSubKey(oldName, false))
      {
        if (source == null)
          return null;
        RegistryKey destination = parent.CreateSubKey(newName);
        CloneBranch(source, destination);
        source.Close();
        parent.DeleteSubKeyTree(oldName, false);
        return destination;
      }
    }

    private static string GetUserPath(string subKey)
    {
      IShell shell = ServiceManager.Shell;
      if (shell == null)
        return null;
      string root = shell.GetRegistryRoot(RegistryHive.CurrentUser);
      if (string.IsNullOrEmpty(root))
        return null;
      if (!root.EndsWith("\\", StringComparison.Ordinal))
        root += "\\";
      return root + subKey;
    }

    private static int? ReadInt(RegistryKey key, string name)
    {
      object value = key.GetValue(name);
      if (value is int)
        return (int)value;
      int result;
      string text = value as string;
      if (text != null && int.TryParse(text, out result))
        return result;
      return null;
    }

    private static bool IsOnScreen(Rectangle bounds)
    {
      foreach (Screen screen in Screen.AllScreens)
        if (screen.WorkingArea.IntersectsWith(bounds))
          return true;
      return false;
    }
  }
}
