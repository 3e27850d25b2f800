namespace Devart.SytaTor
{
  /// <summary>
  /// The kinds of elements a query profiler result holds and shows (plans, statistics, properties, history).
  /// </summary>
  public enum ProfilerElementType
  {
    None,
    Profile,
    RawProfile,
    ServerProfile,
    Properties,
    Props,
    ProfilerProperties,
    ServerProperties,
    ProfilerRoot,
    ProfilingInfo,
    Status,
    StatusVarChanges,
    SessionStatistics,
    QueryStats,
    TableIO,
    ShowProfiles,
    Plan,
    PlanTree,
    PlanXml,
    QueryPlan,
    QueryPlanOld,
    ExecutePlan,
    ExecutionPlan,
    Explain,
    ExplainData,
    ExplainExtendedData,
    TopOperation,
    TopOperations,
    Diagram,
    History,
    HistoryElement,
    RequestStatement
  }
}
