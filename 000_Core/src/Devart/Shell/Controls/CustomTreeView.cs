using Crownwood.DotNetMagic.Controls;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// The studio's tree control (outlines, profiler history, file lists): the Crownwood tree in the studio's look.
  /// </summary>
  public class CustomTreeView : TreeControl
  {
  }
}
