using System.Collections.Generic;
using DevExpress.XtraEditors.Repository;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>
  /// The value editors of a criteria editor's operands (no file held it; written from WhereEditorControl, which fills
  /// the HAVING editor's aggregates from the select list). Built with 004.
  /// </summary>
  public class CriteriaRepositoryCollection
  {
    /// <summary>The select list's expressions as SQL text, offered as a HAVING operand's values; null until set.</summary>
    public RepositoryItemComboBox Aggregates { get; private set; }

    public void SetAggregateRepositories(SelectItemCollection selectList, SqlGenerator generator)
    {
      var items = new List<string>();
      if (selectList != null && generator != null)
        foreach (SelectListItem item in selectList)
          items.Add(generator.Generate(item, false));
      Aggregates = new RepositoryItemComboBox();
      foreach (string text in items)
        Aggregates.Items.Add(text);
    }
  }
}
