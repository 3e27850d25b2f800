/*
 * Wraps the WinForms open-file, save-file and folder-browser dialogs for the attribute editors.
 * Each method sets value to the chosen path and returns true only when the user confirms with OK.
 * Otherwise it returns false and leaves value null. The filter objects are joined with "|", so
 * ("SQL files", "*.sql") gives "SQL files|*.sql", and a single argument passes through unchanged.
 */
using System.IO;
using System.Windows.Forms;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor
{
  public static class CmdSettingsEditorUtils
  {
    public static bool GetOpenFileDialogValue(out object value, string fileName, params object[] parameters)
    {
      value = (object) null;
      FileDialog fileDialog = CmdSettingsEditorUtils.CreateOpenFileDialog(string.Join<object>("|", parameters));
      // Trimming first keeps surrounding spaces out of both the preset file name and the directory
      // taken from it below.
      if (!string.IsNullOrEmpty(fileName))
        fileName = fileName.Trim();
      fileDialog.FileName = fileName;
      // The dialog opens in the current file's folder. With no file name, the dialog's own default
      // applies.
      fileDialog.InitialDirectory = string.IsNullOrEmpty(fileName) ? (string) null : Path.GetDirectoryName(fileName);
      // Lets the user type a file that does not yet exist.
      fileDialog.CheckFileExists = false;
      if (fileDialog.ShowDialog() != DialogResult.OK)
        return false;
      value = (object) fileDialog.FileName;
      return true;
    }

    public static bool GetFolderBrowserDialogValue(out object value, string selectedPath)
    {
      value = (object) null;
      FolderBrowserDialogExtended folderBrowserDialogExtended = CmdSettingsEditorUtils.CreateFolderBrowserDialog();
      // Preselects the current folder in the browser.
      folderBrowserDialogExtended.DirectoryPath = selectedPath;
      if (folderBrowserDialogExtended.ShowDialog() != DialogResult.OK)
        return false;
      value = (object) folderBrowserDialogExtended.DirectoryPath;
      return true;
    }

    public static bool GetSaveFileDialogValue(out object value, string fileName, params object[] parameters)
    {
      value = (object) null;
      FileDialog fileDialog = CmdSettingsEditorUtils.CreateSaveFileDialog(string.Join<object>("|", parameters));
      if (!string.IsNullOrEmpty(fileName))
        fileName = fileName.Trim();
      fileDialog.FileName = fileName;
      fileDialog.InitialDirectory = string.IsNullOrEmpty(fileName) ? (string) null : Path.GetDirectoryName(fileName);
      if (fileDialog.ShowDialog() != DialogResult.OK)
        return false;
      value = (object) fileDialog.FileName;
      return true;
    }

    private static FileDialog CreateOpenFileDialog(string filterString)
    {
      return (FileDialog) new OpenFileDialog()
      {
        Filter = filterString
      };
    }

    private static FileDialog CreateSaveFileDialog(string filterString)
    {
      return (FileDialog) new SaveFileDialog()
      {
        Filter = filterString
      };
    }

    private static FolderBrowserDialogExtended CreateFolderBrowserDialog()
    {
      return new FolderBrowserDialogExtended();
    }
  }
}
