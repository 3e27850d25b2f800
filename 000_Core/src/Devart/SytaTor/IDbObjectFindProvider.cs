using System;
using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>A provider's search of database objects by name, source text or data ("ObjectFindProvider").</summary>
  public interface IDbObjectFindProvider
  {
    FindOptions FindOptions { get; set; }

    /// <summary>The object types that a search of the given mode looks in.</summary>
    List<string> GetSearchObjectTypes(ObjectSearchMode mode);

    /// <summary>The connection whose databases are searched.</summary>
    IDataConnectionSupport ConnectionSupport { get; set; }

    /// <summary>The text (or data) looked for.</summary>
    string FindWhat { get; set; }

    /// <summary>The object name pattern.</summary>
    string NameFilter { get; set; }

    /// <summary>The databases (owners) looked in.</summary>
    string[] OwnerObjects { get; set; }

    /// <summary>The object types looked in.</summary>
    List<string> FindTypes { get; set; }

    string[] GetAvailableDatabases();

    string GetTypeGroupName(string typeName);

    /// <summary>Starts the search in the given mode; results come through AddResultItem.</summary>
    void StartSearch(ObjectSearchMode mode, bool onlyPreview);

    void CancelOperation();

    event EventHandler OperationStart;

    event EventHandler<EventArgs<bool>> OperationStop;

    event DelegateAddItem AddResultItem;
  }
}
