using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>
  /// A container handed to a module's registration, to register its components in.
  /// </summary>
  [Guid("52D0A153-73D7-493F-AE25-F6681988915F")]
  public interface IIocContainerBuilder : IIocContainer
  {
  }
}
