using System.Data;

namespace Devart.SytaTor.Data
{
  /// <summary>A row of a studio data view that stands for a data table's row (the profiler reads a plan row through it).</summary>
  public interface IDbDataRowView
  {
    DataRow Row { get; }
  }
}
