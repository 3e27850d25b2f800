using System.Collections;
using System.Threading;

namespace Devart.Shell
{
  /// <summary>
  /// What a list command's load action fills in when the items are loaded in the background: the
  /// items and the one to select. The token tells the action that the load was cancelled.
  /// </summary>
  public interface IListCommandLoadParams
  {
    CancellationToken CancellationToken { get; }

    IEnumerable Items { get; set; }

    object SelectedItem { get; set; }
  }
}
