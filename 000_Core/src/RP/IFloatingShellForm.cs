using System.Windows.Forms;

namespace RP
{
  /// <summary>
  /// A floating shell form as the bar manager and window service see it: its state and its
  /// dialog mnemonic handling, which the form exposes from its protected members.
  /// </summary>
  internal interface IFloatingShellForm
  {
    bool ProcessDialogChar(char charCode);

    bool IsHandleCreated { get; }

    bool IsDisposed { get; }

    bool Visible { get; }

    FormWindowState WindowState { get; }

    void Activate();
  }
}
