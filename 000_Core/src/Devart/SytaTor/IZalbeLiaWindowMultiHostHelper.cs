using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// Joins a document's code editor to the code completion's window hosts: it makes them (with the scope of the
  /// document's project, or none), removes them, and tells whether they are in place.
  /// </summary>
  public interface IZalbeLiaWindowMultiHostHelper : IDisposable
  {
    bool IsHosted { get; }

    void CreateAdapterHelpers(IScriptScopeProvider scopeProvider);

    void RemoveAdapterHelpers();
  }
}
