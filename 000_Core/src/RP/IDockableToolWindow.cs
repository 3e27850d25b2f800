using Devart.Shell;
using DevExpress.XtraBars.Docking;

namespace RP
{
  /// <summary>
  /// A studio tool window as UI contexts and the dock manager handle it: its panel, its
  /// visibility, and a lock that keeps its stored visibility while the context changes it.
  /// </summary>
  internal interface IDockableToolWindow : IToolWindow
  {
    DockPanel DockPanel { get; }

    new bool Visible { get; set; }

    new WindowVisibility Visibility { get; set; }

    /// <summary>
    /// Locks (true) or unlocks (false) the stored visibility around a change made by a UI
    /// context.
    /// </summary>
    void T2a(bool locked);
  }
}
