namespace Devart.SytaTor
{
  /// <summary>
  /// The query builder behind a SQL document's "Design" view: it parses the document's statement into
  /// a diagram and gives back the statement text when design ends.
  /// </summary>
  public interface IQueryBuilder
  {
    IDataConnectionSupport ConnectionSupport { get; set; }

    string Database { get; set; }

    bool IsEmpty { get; }

    DesignStatementType StatementType { get; }

    ISqlScriptState ScriptState { get; }

    object UndoManager { get; }

    void Clear();

    bool ParseText(string text);

    void StartDesign(bool textUnchanged);

    bool FinishDesign(bool forExecution);

    string GetStatementText(string database);
  }
}
