using System;
using System.Collections.Generic;
using System.Drawing;

namespace Devart.SytaTor
{
  /// <summary>
  /// The document the completion engine works for: its object factory, its own scope (the script) and the
  /// scopes its names may be found in, its connection, and the script's state and default owners at a position.
  /// </summary>
  public interface IZalbeLiaEnvironmentDescriptor
  {
    Guid FactoryId { get; }

    string ActiveScope { get; }

    IList<string> LegalScopes { get; }

    IDataConnectionSupport ConnectionSupport { get; }

    IDefaultNameMap GetDefaultOwners(Point position);

    ISqlScriptState GetScriptState(Point position);
  }
}
