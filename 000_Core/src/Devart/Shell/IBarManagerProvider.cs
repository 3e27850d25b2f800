using DevExpress.XtraBars;

namespace Devart.Shell
{
  /// <summary>
  /// A form that owns the bar manager that the command bars are created in.
  /// </summary>
  public interface IBarManagerProvider
  {
    BarManager BarManager { get; }
  }
}
