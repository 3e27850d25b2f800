/*
 * Shared string constants for the profiler: .NET custom numeric format strings, titles of the plan
 * views, and names for plan grid columns.
 */
namespace Devart.SytaTor.SqlServer.Profiler
{
  internal static class ProfilerElementNames
  {
    /// <summary>
    /// No group separators and at least one fraction digit, with trailing zeros past it dropped: 3
    /// gives "3.0" and 1234.5678 gives "1234.5678".
    /// </summary>
    public const string DoubleFormat = "###0.0##############";
    /// <summary>
    /// No decimal point, so values round to whole numbers: 12.6 gives "13".
    /// </summary>
    public const string DoubleCeilFormat = "###0";
    /// <summary>
    /// The spaces are literals, always emitted while digits fill from the right, so small values
    /// carry leading spaces and 1234567 ends in "1 234 567".
    /// </summary>
    public const string IntegralFormat = "### ### ### ### ### ### ### ### ##0";
    /// <summary>
    /// The % multiplies by 100 and the space is literal: 0.256 gives "25.6 %".
    /// </summary>
    public const string PercentFormat = "#0.0 %";

    public const string PlanTree = "Plan Tree";
    public const string XmlPlan = "Plan XML";
    public const string Diagram = "Diagram";
    public const string TableIO = "TableIO";
    public const string TopOperations = "Top Operations";

    public const string ColImageName = "Image";
    public const string ColStatementName = "Statement";
    public const string ColObjectName = "Object";
    public const string ColModelName = "Model";
    public const string ColEstCostName = "EstCost";
    public const string ColEstSubtreeCostName = "EstSubtreeCost";
    public const string ColEstCPUCostName = "EstCPUCost";
    public const string ColEstIOCostName = "EstIOCost";
    public const string ColActualRowsName = "ActualRows";
    public const string ColEstRowsName = "EstRows";
    public const string ColActualExecutionsName = "ActualExecutions";
    public const string ColEstExecutionsName = "EstExecutions";
    public const string ColActualDataSizeName = "ActualDataSize";
    public const string ColEstDataSizeName = "EstDataSize";
    public const string ColParallelName = "Parallel";
    public const string ColOrderedName = "Ordered";
    public const string ColEstRebindsName = "EstRebinds";
    public const string ColEstRewindsName = "EstRewinds";
    public const string ColActualRebindsName = "ActualRebinds";
    public const string ColActualRewindsName = "ActualRewinds";
    public const string ColPartitionedName = "Partitioned";
    public const string ColEstTotalCostName = "EstTotalCost";
  }
}
