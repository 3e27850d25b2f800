using System;
using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// One exported part found by the MEF service: the type that implements it, the container of
  /// the plug-in it came from, and the metadata of the export.
  /// </summary>
  public interface IExportDefinition
  {
    /// <summary>The assembly-qualified name of the exported type.</summary>
    string Type { get; }

    /// <summary>The id of the IoC container of the plug-in the export came from.</summary>
    Guid ContainerId { get; }

    /// <summary>The metadata of the export by name.</summary>
    IDictionary<string, object> Properties { get; }

    /// <summary>A metadata value of the export; default(TValue) when it has none of that name.</summary>
    TValue GetProperty<TValue>(string name);
  }
}
