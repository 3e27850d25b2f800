using System;
using System.Text;
using System.Windows.Forms;

namespace Devart.Shell.Common.Utils
{
  /// <summary>
  /// Files dragged from the file manager onto the shell's windows: they are accepted as a copy
  /// and opened as documents when dropped.
  /// </summary>
  public static class DragDropUtils
  {
    /// <summary>Sets the Copy effect for a drag of files, else None; answers whether the drag holds files (the editor handles other drags itself).</summary>
    public static bool CheckFileDrag(DragEventArgs e)
    {
      if (e == null)
        throw new ArgumentNullException("e");
      bool fileDrag = IsFileDrag(e.Data);
      e.Effect = fileDrag && (e.AllowedEffect & DragDropEffects.Copy) != 0 ? DragDropEffects.Copy : DragDropEffects.None;
      return fileDrag;
    }

    /// <summary>True when the data holds files from the file manager.</summary>
    public static bool IsFileDrag(IDataObject data)
    {
      return data != null && data.GetDataPresent(DataFormats.FileDrop);
    }

    /// <summary>Opens each dropped file (a project, else in its editor); a file that fails is reported and the rest still open. Answers whether the drop held files.</summary>
    public static bool DragDropFile(DragEventArgs e)
    {
      if (e == null)
        throw new ArgumentNullException("e");
      string[] files = IsFileDrag(e.Data) ? e.Data.GetData(DataFormats.FileDrop) as string[] : null;
      if (files == null || files.Length == 0)
        return false;
      IUIShell shell = ServiceManager.UIShell;
      if (shell == null)
        return true;
      foreach (string file in files)
      {
        try
        {
          shell.OpenFile(file, (Encoding)null);
        }
        catch (Exception ex)
        {
          ServiceManager.HandleException(typeof(DragDropUtils), ex);
        }
      }
      return true;
    }
  }
}
