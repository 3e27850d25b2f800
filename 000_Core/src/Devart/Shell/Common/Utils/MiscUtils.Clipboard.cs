using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Devart.Shell.Common.Utils
{
  /// <summary>Reading the clipboard.</summary>
  public static partial class MiscUtils
  {
    /// <summary>The clipboard's data object; null where the clipboard is held by another program or cannot be read.</summary>
    public static IDataObject GetDataFromClipboard()
    {
      try
      {
        return Clipboard.GetDataObject();
      }
      catch (ExternalException)
      {
        return null;
      }
    }
  }
}
