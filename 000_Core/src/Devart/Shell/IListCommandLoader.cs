using System.Threading;

namespace Devart.Shell
{
  /// <summary>
  /// A list command that loads its items by running its load action.
  /// </summary>
  public interface IListCommandLoader
  {
    /// <summary>
    /// Runs the load action and takes the items it gives; the token tells the action that the
    /// load is cancelled.
    /// </summary>
    void LoadItems(CancellationToken cancellationToken);
  }
}
