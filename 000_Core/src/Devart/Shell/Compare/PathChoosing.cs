namespace Devart.Shell.Compare
{
  /// <summary>Called by a BrowseControl with the path the user has chosen (typed, picked from the list or from a dialog).</summary>
  public delegate void PathChoosing(object sender, string path);
}
