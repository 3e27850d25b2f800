using Devart.Shell;

namespace RP
{
  /// <summary>
  /// A control on a command bar of the studio; the item Tag of bar items points back at it.
  /// </summary>
  internal interface IStudioBarControl : ICommandBarControl
  {
  }
}
