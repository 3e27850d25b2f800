namespace Devart.SytaTor.PivotGrid
{
  /// <summary>
  /// UI context names of the pivot grid view; a document's view is named by the context its commands
  /// are shown in, as the other views of the SQL document are ("Query", "Data").
  /// </summary>
  public static class PivotGridUIConsts
  {
    public const string UIContextPivotGrid = "PivotGrid";
  }
}
