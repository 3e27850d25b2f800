namespace Devart.Data.Internal.Parser
{
  /// <summary>
  /// The grammar's actions under the names that one piece of the generated Sql92 parser gives
  /// them; each value is the eMethodCallback that SqlParserActions runs for it.
  /// </summary>
  internal enum ParserActionKind
  {
    BeginNested = eMethodCallback.CreateDbObjectQue,
    CreateNode = eMethodCallback.CreateDbObject,
    EndNested = eMethodCallback.CreateDbName,
    AddClause = eMethodCallback.AddStatement,
    CreateClause = eMethodCallback.CreateParm
  }
}
