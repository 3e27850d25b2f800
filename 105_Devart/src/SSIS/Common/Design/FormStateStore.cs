/*
 * Persists dialog position and size, and arbitrary named values, under a per-dialog subkey of the
 * current user's registry hive. Saving opens or creates the subkey, while loading only opens it
 * and falls back to defaults when it is absent.
 */
using Devart.SSIS;
using Microsoft.Win32;

namespace Devart.SSIS.Common.Design
{
  using System.Windows.Forms;
  using System.Xml.Serialization;
  using System.Data.SqlTypes;
  using System.Data;
  using System.Drawing;

  /// <summary>
  /// Provide common save and restore position and size of dialogs functionality.
  /// </summary>
  internal static class FormStateStore
  {
    /// <summary>
    /// Base path; each dialog or key name is appended directly, so the trailing backslash is needed
    /// to form a subkey.
    /// </summary>
    private static string dialogKeyName = @"Software\Devart\SSIS Data Flow Components\Dialogs\";
    private static string locationXName = "Location.X";
    private static string locationYName = "Location.Y";
    private static string sizeWidthName = "Size.Width";
    private static string sizeHeightName = "Size.Height";

    public static void SaveFormState(string name, Form form)
    {
      Check.NotEmpty(name, "name");
      Check.NotNull(form, "form");

      // CreateSubKey opens the key when it already exists, so saving overwrites earlier values.
      using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(FormStateStore.dialogKeyName + name))
      {
        // Coordinates and sizes are stored as ints, which LoadFormState casts back.
        regKey.SetValue(FormStateStore.locationXName, form.Location.X);
        regKey.SetValue(FormStateStore.locationYName, form.Location.Y);
        regKey.SetValue(FormStateStore.sizeWidthName, form.Size.Width);
        regKey.SetValue(FormStateStore.sizeHeightName, form.Size.Height);
      }
    }

    public static void SaveValue(string keyName, string valueName, object value)
    {
      using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(FormStateStore.dialogKeyName + keyName))
      {
        regKey.SetValue(valueName, value);
      }
    }

    /// <summary>
    /// Returns defaultValue both when the subkey is missing and, through GetValue, when the value
    /// is missing.
    /// </summary>
    public static object LoadValue(string keyName, string valueName, object defaultValue)
    {
      using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(FormStateStore.dialogKeyName + keyName))
      {
        if (regKey != null)
          return regKey.GetValue(valueName, defaultValue);
      }

      return defaultValue;
    }

    /// <summary>
    /// Returns false and leaves the form unchanged when nothing was saved for this name. Missing
    /// location values keep the current location, and the casts rely on values written as integers
    /// by SaveFormState.
    /// </summary>
    public static bool LoadFormState(string name, Form form)
    {
      Check.NotEmpty(name, "name");
      Check.NotNull(form, "form");

      using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(FormStateStore.dialogKeyName + name))
      {
        if (regKey != null)
        {
          form.Location = new System.Drawing.Point((int)regKey.GetValue(FormStateStore.locationXName, form.Location.X),
            (int)regKey.GetValue(FormStateStore.locationYName, form.Location.Y));
          int width = (int)regKey.GetValue(FormStateStore.sizeWidthName, -1);
          int height = (int)regKey.GetValue(FormStateStore.sizeHeightName, -1);
          form.Size = new System.Drawing.Size(width, height);
          return true;
        }
      }
      return false;
    }
  }
}
