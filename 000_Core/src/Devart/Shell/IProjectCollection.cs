using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// The projects open in the shell.
  /// </summary>
  public interface IProjectCollection : IList<IProject>
  {
    /// <summary>The project of the moniker (its file path); null when none is open.</summary>
    IProject this[string moniker] { get; }
  }
}
