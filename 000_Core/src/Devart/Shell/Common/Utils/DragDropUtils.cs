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
    /// <summary>Sets the Copy effect for a drag of files, else None.</summary>
    public static void CheckFileDrag(DragEventArgs e)
    {
      if (e == null)
        throw new ArgumentNullException("e");
      e.Effect = IsFileDrag(e.Data) && (e.AllowedEffect & DragDropEffects.Copy) != 0 ? DragDropEffects.Copy : DragDropEffects.None;
    }

    /// <summary>True when the data holds files from the file manager.</summary>
    public static bool IsFileDrag(IDataObject data)
    {
      return data != null && data.GetDataPresent(DataFormats.FileDrop);
    }

    /// <summary>Opens each dropped file (a project, else in its editor); a file that fails is reported and the rest still open.</summary>
    public static void DragDropFile(DragEventArgs e)
    {
      if (e == null)
        throw new ArgumentNullException("e");
      string[] files = IsFileDrag(e.Data) ? e.Data.GetData(DataFormats.FileDrop) as string[] : null;
      if (files == null || files.Length == 0)
        return;
      IUIShell shell = ServiceManager.UIShell;
      if (shell == null)
        return;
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
    }
  }
}
