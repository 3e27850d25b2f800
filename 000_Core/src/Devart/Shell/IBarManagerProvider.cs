namespace Devart.Shell
{
  /// <summary>
  /// A form that owns the bar manager that the command bars are created in. The manager is given
  /// as an object (a DevExpress.XtraBars.BarManager) so the main forms can give the same object
  /// for IMainForm.BarManager; callers cast it.
  /// </summary>
  public interface IBarManagerProvider
  {
    object BarManager { get; }
  }
}
