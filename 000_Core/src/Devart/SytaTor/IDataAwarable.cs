using System.Data;

namespace Devart.SytaTor
{
  /// <summary>A view that shows a data table (the data grid, the pivot grid): the SQL document hands its result table on through it.</summary>
  public interface IDataAwarable
  {
    DataTable DataTable { get; set; }
  }
}
