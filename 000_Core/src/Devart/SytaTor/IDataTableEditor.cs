using System.Data;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// A grid editor of one table that a window hosts (the summary window's Data panel): the data
  /// view service makes it as a tool window control with its toolbar that searches its rows.
  /// </summary>
  public interface IDataTableEditor
  {
    void ViewData(DataTable table);

    void Clear();

    /// <summary>Asks to save or drop the edits not applied; throws OperationAbortedException when the user cancels.</summary>
    void CheckChanges();

    void StartRefreshData();

    void StopRefreshData();

    bool IsRefreshing { get; }

    /// <summary>The search target of the given name; the grid itself for any name.</summary>
    ITextSearchProvider GetSearchTargetByName(string targetName);

    /// <summary>Shows only the rows with a cell that holds the filter (null or empty: all rows).</summary>
    void SetSearchFilter(string filter);
  }
}
