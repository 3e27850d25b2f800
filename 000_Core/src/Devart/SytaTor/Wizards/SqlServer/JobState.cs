namespace Devart.SytaTor.Wizards.SqlServer
{
  /// <summary>Where a named job of the restore wizard stands in its executor's queue.</summary>
  public enum JobState
  {
    Waiting,
    Done,
    Failed
  }
}
