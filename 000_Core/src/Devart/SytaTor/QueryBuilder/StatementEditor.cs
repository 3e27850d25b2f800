using System.Windows.Forms;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>
  /// A page of the query builder's clause editors (joins, WHERE and HAVING, GROUP BY and ORDER BY, the select and DML
  /// lists): it shows a clause of the builder's current statement and makes its changes as the builder's actions.
  /// The tabbed editor makes one a page (with the builder and the editor's kind), synchronizes the page shown and
  /// clears the others when the statement changes. Written from 004's editors and TabbedQueryEditor.
  /// </summary>
  public class StatementEditor : UserControl
  {
    protected QueryBuilderControl queryBuilder;

    protected StatementEditor(QueryBuilderControl queryBuilder, EditorType editorType)
    {
      this.queryBuilder = queryBuilder;
      EditorType = editorType;
    }

    public EditorType EditorType { get; private set; }

    /// <summary>Set where the statement changed while the page was not shown: it synchronizes when it is shown.</summary>
    public bool NeedsUpdate { get; set; }

    protected SelectStatement SelectStatement
    {
      get { return queryBuilder.CurrentSelectStatement; }
    }

    /// <summary>Shows the clause as the statement has it now.</summary>
    public virtual void Synchronize()
    {
    }

    /// <summary>Empties the page (its statement is gone or another one is current).</summary>
    public virtual void Clear()
    {
    }

    /// <summary>Applies what the page still holds (false: it may not be left now).</summary>
    public virtual bool ApplyChanges()
    {
      return true;
    }

    protected void DoAction<T>(Action<T> action)
    {
      queryBuilder.DoAction(action);
    }
  }
}
