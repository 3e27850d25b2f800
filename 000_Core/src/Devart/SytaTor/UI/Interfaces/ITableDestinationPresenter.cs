using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Devart.SytaTor.UI.Interfaces
{
  /// <summary>
  /// The presenter of a table destination control (044's TableDestinationControl): the tables and views of a database
  /// loaded in the background, found by name or object, and a new table made from a name.
  /// </summary>
  public interface ITableDestinationPresenter : IDatabaseDestinationPresenter
  {
    bool IsBusy { get; }

    string GetNewObjectName(string tableName);

    IDbObject GetDbObject(int index);

    void Cancel();

    int FindItemIndex(IDbObject dbObject);

    int FindItemIndex(string name, bool fullName);

    IDbTable СreateTable(string tableName);

    Task<object> GetDataSourceAsync(IDatabase database, Dictionary<string, int> listContentTypes, bool forceLoadObjects, Predicate<IDbObject> dataSourceFilter);

    string[] ExcludeColumnNames { get; }

    string GetColumnCaption(int index);

    string GetItemName(int index);
  }
}
