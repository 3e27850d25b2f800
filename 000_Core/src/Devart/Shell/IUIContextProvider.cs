using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// A window that names the UI contexts to activate while it is active.
  /// </summary>
  public interface IUIContextProvider
  {
    IEnumerable<string> Contexts { get; }
  }
}
