using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// The main window of the shell, as the services see it: its state, its dock, document and bar
  /// managers, and its caption.
  /// </summary>
  [Guid("CC970D74-6CC6-4F33-B9AA-A69DFDAFCA9F")]
  public interface IMainForm
  {
    IntPtr Handle { get; }

    bool IsHandleCreated { get; }

    bool IsDisposed { get; }

    bool Visible { get; }

    FormWindowState WindowState { get; }

    /// <summary>The dock manager of the tool windows.</summary>
    object DockManager { get; }

    /// <summary>The document manager of the document windows.</summary>
    object DocumentManager { get; }

    /// <summary>The bar manager of the menus and toolbars.</summary>
    object BarManager { get; }

    ToolTip ToolTip { get; }

    void Activate();

    /// <summary>Builds the caption again from the active document, the layout and the product.</summary>
    void UpdateCaption();
  }
}
