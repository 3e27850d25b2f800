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
    ProfilerRoot,
    ProfilingInfo,
    Status,
    StatusVarChanges,
    SessionStatistics,
    TableIO,
    ShowProfiles,
    Plan,
    PlanTree,
    PlanXml,
    QueryPlan,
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
    RequestStatement,
    // The MySQL profiler's names of the kinds its control shows: the status changes, the SHOW PROFILE states
    // and the EXPLAIN rows.
    ServerProperties = Status,
    QueryStats = Profile,
    QueryPlanOld = ExecutionPlan
  }
}
