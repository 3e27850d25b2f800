using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>
  /// Knows the commands of the console mode and the providers that carry them out. The map of
  /// commands to providers is built from the exported providers and kept in the UI cache.
  /// </summary>
  [Guid("E60775AC-D0DB-4BB9-B224-4EC30B5C7523")]
  public interface ICommandLineService : IService, ICacheable, IDisposable
  {
    /// <summary>
    /// The commands that a provider is registered for.
    /// </summary>
    IEnumerable<string> Arguments { get; }

    void Load();

    /// <summary>
    /// Creates the provider of the command; null for an empty command. An unknown command throws
    /// CommandLineUsageException.
    /// </summary>
    ICommandLineProvider GetCommandLineProvider(string argument);
  }
}
