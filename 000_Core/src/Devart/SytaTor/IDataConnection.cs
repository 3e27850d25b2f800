using System;
using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// One saved connection of the database explorer: its name, provider, category and settings, and the
  /// provider object (ConnectionSupport) that holds the live connection. It is its own explorer node.
  /// </summary>
  public interface IDataConnection : INode, ICloneable
  {
    string ServerVersion { get; }

    bool SavePassword { get; set; }

    IDictionary<string, string> SecurityInfo { get; }

    Guid Provider { get; }

    /// <summary>The connection's own id, kept with it.</summary>
    Guid Id { get; }

    string Name { get; set; }

    string DisplayConnectionString { get; set; }

    Guid CategoryId { get; set; }

    string CategoryName { get; }

    IDataConnectionSupport ConnectionSupport { get; }

    bool IsConnectionSupportCreated { get; }

    bool InTransaction { get; }

    bool IsOpen { get; }

    bool IsValid { get; }

    bool ShowAllObjects { get; set; }

    bool GroupObjects { get; set; }

    bool SuppressConnectForm { get; set; }

    void AssignConnectionSupport(IDataConnectionSupport connectionSupport);

    void LoadOptions(IObjectStorage storage);

    void SaveOptions(IObjectStorage storage);

    void UpdateCategory(Guid categoryId);

    void Open();

    void Close();

    event EventHandler StateChanged;

    event EventHandler CategoryChanged;
  }
}
