namespace Devart.Shell
{
  /// <summary>
  /// The product update window, as its view model drives it while it checks for and downloads an
  /// update.
  /// </summary>
  public interface IProductUpdate
  {
    void SetWaitCursor();

    void ResetWaitCursor();
  }
}
