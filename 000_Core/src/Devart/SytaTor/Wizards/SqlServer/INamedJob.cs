namespace Devart.SytaTor.Wizards.SqlServer
{
  /// <summary>
  /// A job that the restore wizard's executor runs in the background and reports back by its name.
  /// </summary>
  public interface INamedJob
  {
    string Name { get; }

    JobState State { get; set; }

    /// <summary>The group the job belongs to, or null.</summary>
    IJobGroup Group { get; }
  }
}
