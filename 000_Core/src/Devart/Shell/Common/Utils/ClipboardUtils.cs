using System.Windows.Forms;

namespace Devart.Shell.Common.Utils
{
  /// <summary>
  /// Puts data of the hierarchy windows (data objects, texts, lists of ids) on the clipboard.
  /// </summary>
  public static class ClipboardUtils
  {
    /// <summary>Puts the data on the clipboard under a format.</summary>
    public static void SetDataToClipboard(object data, string format)
    {
      Clipboard.SetDataObject(new DataObject(format, data), true);
    }

    /// <summary>Puts a data object as it is, other data as text; with copy it stays after the program ends.</summary>
    public static void SetDataToClipboard(object data, bool copy)
    {
      IDataObject dataObject = data as IDataObject ?? new DataObject(DataFormats.UnicodeText, data == null ? string.Empty : data.ToString());
      Clipboard.SetDataObject(dataObject, copy);
    }
  }
}
