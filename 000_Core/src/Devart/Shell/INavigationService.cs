using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>
  /// Keeps the navigation targets that modules register (documents, editors...) and, for a
  /// navigation path, gives those that can show it, in registration order.
  /// </summary>
  [Guid("EA74A4A6-268C-4A72-8C44-87EAEF08C9B5")]
  public interface INavigationService
  {
    void RegisterNavigable(INavigable navigable);

    /// <summary>The registered targets that support the path; an empty list when none does.</summary>
    IList<INavigable> GetNavigables(NavigationPath path);
  }
}
