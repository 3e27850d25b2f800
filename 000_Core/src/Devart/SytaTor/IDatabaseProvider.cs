using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// A database provider the studio knows: its id, display name, module, and the objects it makes by name
  /// (its "Factory", its services).
  /// </summary>
  public interface IDatabaseProvider
  {
    Guid Guid { get; }

    string DisplayName { get; }

    Guid ModuleId { get; }

    object CreateObject(string objectType);

    event EventHandler Initialized;
  }
}
