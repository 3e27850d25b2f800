namespace Devart.SytaTor
{
  /// <summary>
  /// How the data editor first shows a result (the DataEditor option group's InitialEditorMode, or one table's own
  /// through its DataTableInfo).
  /// </summary>
  public enum DataEditorInitialMode
  {
    Grid,
    GridAndForm,
    Edit,
    ViewData
  }
}
