using System.Windows;

namespace Devart.SytaTor
{
  /// <summary>
  /// An editor host that stands in a WPF element; the WPF messages provider follows that element's
  /// focus, mouse and window events.
  /// </summary>
  public interface IWpfHost
  {
    FrameworkElement HostElement { get; }
  }
}
