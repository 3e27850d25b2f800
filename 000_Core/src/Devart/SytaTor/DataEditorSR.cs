namespace Devart.SytaTor
{
  /// <summary>
  /// Strings of the data editor that 001's command registration reads and that 054's string table
  /// (DataEditorSR.Designer.cs, the other part of this class) lacks: each property answers its own
  /// key, the same each time.
  /// </summary>
  internal partial class DataEditorSR
  {
    internal static string CopyToNewFileText
    {
      get { return "CopyToNewFileText"; }
    }

    internal static string CopyToNewFileToolTip
    {
      get { return "CopyToNewFileToolTip"; }
    }
  }
}
