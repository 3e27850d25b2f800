using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>The query builder as the SQL editors call it: it designs the query at the editor's caret, or inserts a new one.</summary>
  public interface IQueryBuilderService
  {
    /// <summary>Opens the statement at the caret (or the selection) in the query builder; the result replaces it.</summary>
    void DesignQuery(IDataConnectionSupport connectionSupport, ICodeEditor editor, bool newQuery);

    /// <summary>Builds a new query and inserts it at the caret.</summary>
    void InsertQuery(IDataConnectionSupport connectionSupport, ICodeEditor editor);
  }
}
