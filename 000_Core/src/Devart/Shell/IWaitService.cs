using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// Shows the wait cursor while the program is busy. Calls nest: the cursor comes back when each
  /// Start has its Stop.
  /// </summary>
  public interface IWaitService
  {
    Cursor DefaultWaitCursor { get; }

    void Start();

    void Start(Cursor waitCursor);

    void Stop();
  }
}
