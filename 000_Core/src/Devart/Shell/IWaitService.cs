using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// Shows the wait cursor while the program is busy. Calls nest: the cursor comes back when each
  /// Start has its Stop.
  /// </summary>
  [Guid("45447927-8A88-44B1-A26F-9B5C3BB5D9F6")]
  public interface IWaitService
  {
    Cursor DefaultWaitCursor { get; }

    void Start();

    void Start(Cursor waitCursor);

    void Stop();
  }
}
