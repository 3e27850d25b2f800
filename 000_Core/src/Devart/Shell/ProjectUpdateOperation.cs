namespace Devart.Shell
{
  /// <summary>What a project update does with the project's scripts and its database.</summary>
  public enum ProjectUpdateOperation
  {
    /// <summary>Brings the project's scripts up to date with the database (synchronize).</summary>
    Update,
    /// <summary>Builds the project's scripts into its output.</summary>
    Build,
    /// <summary>Builds the project and runs its output against the database.</summary>
    Deploy
  }
}
