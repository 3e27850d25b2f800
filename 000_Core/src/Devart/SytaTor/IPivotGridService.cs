using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>Makes the pivot grid view of a SQL document (the pivot table of its result data).</summary>
  public interface IPivotGridService
  {
    IDocumentViewControl CreatePivotGrid();
  }
}
