namespace Devart.Shell
{
  /// <summary>
  /// A search target that finds as the user types (Ctrl+I): the find/replace controller hands it
  /// the parameters and the direction, and whether to start from the beginning of the text.
  /// </summary>
  public interface IIncrementalSearchProvider
  {
    void StartIncrementalSearch(IFindReplaceParameters parameters, bool backward, bool restart);
  }
}
