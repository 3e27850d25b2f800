using Devart.Shell;
using DevExpress.XtraBars.Docking2010;

namespace RP
{
  /// <summary>
  /// The studio window service as its windows see it: the docking and document managers they
  /// live in, the active window, and the brackets around showing a window without activating it.
  /// </summary>
  internal interface IShellWindowService
  {
    IWindow ActiveWindow { get; }

    /// <summary>
    /// The dock manager that holds tool window panels.
    /// </summary>
    WindowDockManager iDe();

    /// <summary>
    /// The document manager that holds document windows.
    /// </summary>
    DocumentManager BDI();

    /// <summary>
    /// Begins a show that must not change the active window.
    /// </summary>
    void bDa();

    /// <summary>
    /// Ends what bDa began.
    /// </summary>
    void VDs();

    /// <summary>
    /// Whether the main form is closing, so windows skip building content.
    /// </summary>
    bool ODX();

    /// <summary>
    /// Refreshes the Windows menu for the active window.
    /// </summary>
    void vDM(IWindow activeWindow);
  }
}
