namespace Devart.Data.Internal.Parser
{
  /// <summary>
  /// Callback code dispatched by SqlParserActions.Execute; codes it does not list do nothing.
  /// </summary>
  internal enum eMethodCallback
  {
    CreateCmdAnalyzer,
    GetResult,
    CreateDbObjectQue,
    CreateDbObject,
    CreateDbName,
    CreateQueryExpr,
    AddStatement,
    StatementStart,
    StatementEnd,
    CreateParm,
    CreateClause,
    CreateAli,
    CreateScoping
  }
}
