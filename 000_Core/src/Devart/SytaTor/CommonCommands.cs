namespace Devart.SytaTor
{
  /// <summary>
  /// Names of commands that several of the studio's diagrams register, and the zoom steps of their Zoom menus (written from 005's and 037's popup providers; the steps are the usual ones, since no file names them).
  /// </summary>
  public static class CommonCommands
  {
    public const string PlanNodeProperties = "PlanNodeProperties";

    public const string ProfilerSaveExecutionPlan = "ProfilerSaveExecutionPlan";

    /// <summary>The zoom steps in percent, each a ZoomTo{step} command.</summary>
    public static readonly int[] PredefinedScales = { 25, 50, 75, 100, 150, 200, 400 };
  }
}
