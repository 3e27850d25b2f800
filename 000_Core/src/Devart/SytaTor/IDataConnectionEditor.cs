using System;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// A provider's connection editor (the "DataConnectionEditor" object of its factory), hosted by the connection
  /// editor form: it loads a connection's settings, gives the connection string it builds and saves them back.
  /// </summary>
  public interface IDataConnectionEditor
  {
    object ConnectionString { get; }

    bool IsConnectionStringUsable { get; }

    string HelpKeyword { get; }

    void LoadProperties(IDataConnection connection);

    void SaveProperties(IDataConnection connection);

    void OnConnectionStringChanged();

    event EventHandler Change;
  }
}
