using System;
using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>
  /// The settings of a connection: its provider, id, connection string and named parameters.
  /// </summary>
  public interface IDataConnectionModel
  {
    Guid Provider { get; }

    Guid Id { get; }

    string ConnectionString { get; }

    bool SaveAllPasswords { get; }

    IEnumerable<IDataConnectionModelParameter> Parameters { get; }

    T GetParameter<T>(string name);

    bool TryGetParameter<T>(string name, out T value);

    bool ContainsParameter(string name);
  }
}
