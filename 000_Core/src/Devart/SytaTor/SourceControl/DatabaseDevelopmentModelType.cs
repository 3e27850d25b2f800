namespace Devart.SytaTor.SourceControl
{
  /// <summary>
  /// How a team works on a linked database (020's link wizard and source control panel): each developer on
  /// a database of their own (dedicated) or all on one (shared). The other names are as 020's callers give
  /// them; only DatabaseDedicated is plainly a second name of Dedicated.
  /// </summary>
  public enum DatabaseDevelopmentModelType
  {
    Dedicated,
    Shared,
    SourceCodeFirst,
    DatabaseFolderBased,
    Development,
    Model,
    DevOps,
    DatabaseDedicated = Dedicated
  }
}
