namespace Devart.SytaTor.Compare
{
  /// <summary>
  /// The state of a compared pair of database objects, as the schema compare (not in the tree) gives it and the
  /// source control part reads it (020's ComparisonObject: an object on one side only, changed or the same).
  /// </summary>
  public enum ComparisonState
  {
    Identical,
    Different,
    SourceOnly,
    TargetOnly
  }
}
