namespace Devart.SytaTor.SqlServer.Backup
{
  /// <summary>A step of a maintenance plan; the plan's step list links each step to the one before it.</summary>
  public class MaintenancePlanStep
  {
    /// <summary>The step's name, unique in its plan.</summary>
    public string Name { get; set; }

    /// <summary>Null for the first step.</summary>
    public MaintenancePlanStep PreviousStep { get; set; }
  }
}
