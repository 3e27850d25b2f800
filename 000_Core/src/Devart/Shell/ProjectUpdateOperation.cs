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
    Deploy,
    /// <summary>Removes the project's build output (the Visual Studio host's clean).</summary>
    Clean,
    /// <summary>Cleans and builds the project (the Visual Studio host's rebuild).</summary>
    Rebuild,
    /// <summary>No operation of the project's own (a solution-wide update event).</summary>
    None
  }
}
