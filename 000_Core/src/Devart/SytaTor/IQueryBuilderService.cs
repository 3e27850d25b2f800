using System.Runtime.InteropServices;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// The query builder as the SQL editors and documents call it: it designs the query at the
  /// editor's caret, inserts a new one, or makes the query builder view of a SQL document.
  /// </summary>
  [Guid("3e0c6f52-9b1d-4a7e-8f45-2c6d0b9a1e73")]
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
