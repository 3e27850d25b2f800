/*
 * Read-only view of a connection: provider and id GUIDs, the connection string, and a name-keyed
 * parameter dictionary. Typed getters cast each parameter's stored object value to the type the
 * caller asks for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor;

namespace Devart.SytaTor.Provider;

internal class DataConnectionModel : IDataConnectionModel
{
  private readonly IReadOnlyDictionary<string, IDataConnectionModelParameter> _parameters;
  private readonly Guid _provider;
  private readonly Guid _id;
  private readonly bool _saveAllPasswords;
  private readonly string _connectionString;

  public DataConnectionModel(
    Guid provider,
    Guid id,
    string connectionString,
    IReadOnlyDictionary<string, IDataConnectionModelParameter> parameters)
  {
    this._provider = provider;
    this._id = id;
    this._parameters = parameters;
    this._connectionString = connectionString;
    // Computed once at construction: true when every secured parameter has a non-null value, and
    // also true when there are no secured parameters, because All over an empty sequence is true.
    this._saveAllPasswords = this.Parameters.Where<IDataConnectionModelParameter>((Func<IDataConnectionModelParameter, bool>) (r => r.IsSecured)).All<IDataConnectionModelParameter>((Func<IDataConnectionModelParameter, bool>) (s => s.Value != null));
  }

  public Guid Provider => this._provider;

  public Guid Id => this._id;

  public bool SaveAllPasswords => this._saveAllPasswords;

  public string ConnectionString => this._connectionString;

  public IEnumerable<IDataConnectionModelParameter> Parameters => (IEnumerable<IDataConnectionModelParameter>) this._parameters.Values;

  /// <summary>
  /// An unknown name throws KeyNotFoundException, and a stored value of another type throws on the
  /// cast.
  /// </summary>
  public T GetParameter<T>(string name) => (T) this._parameters[name].Value;

  public bool TryGetParameter<T>(string name, out T value)
  {
    IDataConnectionModelParameter connectionModelParameter;
    if (this._parameters.TryGetValue(name, out connectionModelParameter))
    {
      // A found name whose value has the wrong type throws on this cast rather than returning
      // false.
      value = (T) connectionModelParameter.Value;
      return true;
    }
    value = default (T);
    return false;
  }

  public bool ContainsParameter(string name) => this._parameters.ContainsKey(name);
}
