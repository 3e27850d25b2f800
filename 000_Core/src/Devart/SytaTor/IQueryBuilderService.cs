using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// The query builder as the SQL editors and documents call it: it designs the query at the
  /// editor's caret, inserts a new one, or makes the query builder view of a SQL document.
  /// </summary>
  public interface IQueryBuilderService
  {
    /// <summary>Opens the statement at the caret (or the selection) in the query builder; the result replaces it.</summary>
    void DesignQuery(IDataConnectionSupport connectionSupport, ICodeEditor editor, bool newQuery);

    /// <summary>Builds a new query and inserts it at the caret.</summary>
    void InsertQuery(IDataConnectionSupport connectionSupport, ICodeEditor editor);

    /// <summary>Makes the query builder view (the visual designer) of a SQL document, bound to the given document view.</summary>
    IQueryBuilder CreateQueryBuilder(IDocumentView view);
  }
}
