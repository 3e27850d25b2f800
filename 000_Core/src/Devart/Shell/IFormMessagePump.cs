using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// A top-level form that the host's message loop drives: it is shown, activated and asked to
  /// handle dialog characters (mnemonics).
  /// </summary>
  public interface IFormMessagePump
  {
    bool IsHandleCreated { get; }

    bool IsDisposed { get; }

    bool Visible { get; }

    FormWindowState WindowState { get; }

    void Activate();

    /// <summary>Handles a dialog character; true when it was used.</summary>
    bool ProcessDialogChar(char charCode);
  }
}
