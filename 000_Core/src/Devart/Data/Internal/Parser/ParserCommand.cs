namespace Devart.Data.Internal.Parser
{
  /// <summary>
  /// The grammar's statement actions under the names that one piece of the generated Sql92 parser
  /// gives them; each value is the eMethodCallback that SqlParserActions runs for it.
  /// </summary>
  internal enum ParserCommand
  {
    BeginStatement = eMethodCallback.CreateCmdAnalyzer,
    Result = eMethodCallback.GetResult,
    AddClause = eMethodCallback.AddStatement,
    SetModifier = eMethodCallback.CreateClause
  }
}
