using System.Runtime.InteropServices;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>Makes the pivot grid view of a SQL document (the pivot table of its result data).</summary>
  [Guid("bca0d51e-62d5-4445-a4a1-348923282aed")]
  public interface IPivotGridService
  {
    IDocumentViewControl CreatePivotGrid();
  }
}
