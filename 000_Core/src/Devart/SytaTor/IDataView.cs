using System.Collections.Generic;
using System.Data;

namespace Devart.SytaTor
{
  /// <summary>A document's "Data" view: it takes the executed result sets, as a grid or as text.</summary>
  public interface IDataView : IDataConsumer
  {
    bool IsTextMode { get; set; }

    /// <summary>Whether the view fetches its rows a page at a time.</summary>
    bool PaginalMode { get; }

    /// <summary>The rows of a page.</summary>
    int PageLength { get; }

    /// <summary>Set while the view waits for rows that another window fetches.</summary>
    bool WaitingForExternalData { get; set; }

    /// <summary>Whether the view is fetching its rows now.</summary>
    bool IsRefreshing { get; }

    /// <summary>Moves to the row at the location (0-based) and its column of that name.</summary>
    void NavigateTo(string columnName, int location);

    /// <summary>Shows the result sets.</summary>
    void ViewData(IList<DataTable> tables);

    /// <summary>Drops the data shown.</summary>
    void Clear();

    /// <summary>The connection whose data the view shows and edits.</summary>
    IDataConnectionSupport ConnectionSupport { get; set; }

    /// <summary>The table the view shows; null while it shows none.</summary>
    DataTable DataTable { get; }

    /// <summary>Whether the view lets the user change its page options (page length, paginal mode).</summary>
    bool CanManagePaginalOptions { get; set; }

    /// <summary>Ends the edit of the current row, so that its values reach the table.</summary>
    void EndEdit();

    /// <summary>Asks the user what to do with changes not yet saved (before the data is run again).</summary>
    void CheckChanges();
  }
}
