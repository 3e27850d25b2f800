namespace Devart.SytaTor.Wizards.SqlServer
{
  /// <summary>
  /// Jobs that stand or fall together: once one of them fails, the executor skips the others.
  /// </summary>
  public interface IJobGroup
  {
    bool IsFailed { get; set; }
  }
}
