namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// The Team Foundation Server versions whose client libraries the studio loads.
  /// </summary>
  public enum TfsServerVersion
  {
    Tfs2005,
    Tfs2008,
    Tfs2010,
    Tfs2012,
    Tfs12,
    Tfs14
  }
}
