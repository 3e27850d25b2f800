using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using Devart.Shell.Forms;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// The shell's open and save file dialog that also asks for the text encoding of the file. The
  /// standard open or save dialog (by FileDialogType) is shown first; once the user has chosen a
  /// file, and when AllowChangeEncoding is set, the encoding dialog follows with the file's path,
  /// preset to Encoding. A null Encoding stands for automatic detection.
  /// While the dialog is shown, FileName, FileNames and FilterIndex are those of the standard
  /// dialog, so a FileOk handler (whose sender is this object) reads and changes the chosen name.
  /// </summary>
  public class FileDialogWithEncoding : Component
  {
    private FileDialog activeDialog;
    private string fileName = string.Empty;
    private string[] fileNames = new string[0];
    private int filterIndex = 1;

    public FileDialogWithEncoding()
    {
      FileDialogType = FileDialogType.Save;
      AllowChangeEncoding = true;
      AddExtension = true;
      OverwritePrompt = true;
      CheckFileExists = true;
      Filter = string.Empty;
      DefaultExt = string.Empty;
      InitialDirectory = string.Empty;
      Title = string.Empty;
    }

    public event CancelEventHandler FileOk;

    public FileDialogType FileDialogType { get; set; }

    /// <summary>Whether the encoding dialog follows the choice of the file.</summary>
    public bool AllowChangeEncoding { get; set; }

    /// <summary>The chosen encoding; null for automatic detection.</summary>
    public Encoding Encoding { get; set; }

    public string Filter { get; set; }

    public string DefaultExt { get; set; }

    public string InitialDirectory { get; set; }

    public string Title { get; set; }

    public bool AddExtension { get; set; }

    public bool RestoreDirectory { get; set; }

    /// <summary>Save dialog only: asks before an existing file is replaced.</summary>
    public bool OverwritePrompt { get; set; }

    /// <summary>Open dialog only: several files can be chosen.</summary>
    public bool Multiselect { get; set; }

    /// <summary>Open dialog only: the chosen file must exist.</summary>
    public bool CheckFileExists { get; set; }

    public string FileName
    {
      get { return activeDialog != null ? activeDialog.FileName : fileName; }
      set
      {
        string name = value ?? string.Empty;
        if (activeDialog != null)
          activeDialog.FileName = name;
        fileName = name;
        fileNames = name.Length == 0 ? new string[0] : new string[] { name };
      }
    }

    public string[] FileNames
    {
      get { return activeDialog != null ? activeDialog.FileNames : (string[])fileNames.Clone(); }
    }

    /// <summary>The one-based index of the chosen filter.</summary>
    public int FilterIndex
    {
      get { return activeDialog != null ? activeDialog.FilterIndex : filterIndex; }
      set
      {
        if (activeDialog != null)
          activeDialog.FilterIndex = value;
        filterIndex = value;
      }
    }

    public DialogResult ShowDialog()
    {
      return ShowDialog(null);
    }

    public DialogResult ShowDialog(IWin32Window owner)
    {
      using (FileDialog dialog = CreateDialog())
      {
        dialog.Filter = Filter;
        dialog.FilterIndex = filterIndex;
        dialog.FileName = fileName;
        dialog.DefaultExt = DefaultExt;
        dialog.InitialDirectory = InitialDirectory;
        dialog.AddExtension = AddExtension;
        dialog.RestoreDirectory = RestoreDirectory;
        if (!string.IsNullOrEmpty(Title))
          dialog.Title = Title;
        dialog.FileOk += OnDialogFileOk;

        DialogResult result;
        activeDialog = dialog;
        try
        {
          result = owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog();
        }
        finally
        {
          activeDialog = null;
          dialog.FileOk -= OnDialogFileOk;
        }
        if (result != DialogResult.OK)
          return result;

        fileName = dialog.FileName;
        fileNames = dialog.FileNames;
        filterIndex = dialog.FilterIndex;
      }

      if (AllowChangeEncoding)
      {
        using (ChooseFileEncodingDialog encodingDialog = new ChooseFileEncodingDialog())
        {
          encodingDialog.Path = fileName;
          encodingDialog.Encoding = Encoding;
          DialogResult result = owner != null ? encodingDialog.ShowDialog(owner) : encodingDialog.ShowDialog();
          if (result != DialogResult.OK)
            return result;
          Encoding = encodingDialog.Encoding;
        }
      }
      return DialogResult.OK;
    }

    private FileDialog CreateDialog()
    {
      if (FileDialogType == FileDialogType.Open)
      {
        OpenFileDialog open = new OpenFileDialog();
        open.Multiselect = Multiselect;
        open.CheckFileExists = CheckFileExists;
        return open;
      }
      SaveFileDialog save = new SaveFileDialog();
      save.OverwritePrompt = OverwritePrompt;
      return save;
    }

    private void OnDialogFileOk(object sender, CancelEventArgs e)
    {
      CancelEventHandler handler = FileOk;
      if (handler != null)
        handler(this, e);
    }
  }
}
