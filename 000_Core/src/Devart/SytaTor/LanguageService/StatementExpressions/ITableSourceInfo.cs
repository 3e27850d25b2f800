using System.Collections;
using Devart.SytaTor.QueryBuilder;

namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>
  /// A source of rows that the query builder shows as a table of the diagram: its kind, its names (the object's,
  /// the alias, the identifier the statement knows it by), the text that stands for it in the FROM list, its
  /// columns and constraints.
  /// </summary>
  public interface ITableSourceInfo
  {
    string Hint { get; }

    TableSourceType Type { get; }

    bool IsSynonym { get; }

    string ObjectName { get; }

    string AliasName { get; }

    string Identifier { get; }

    /// <summary>The source's text in the FROM list, as the generator writes it.</summary>
    string GetSourceText(SqlGenerator generator);

    string DisplayText { get; }

    ICollection Columns { get; }

    IDbObjectCollection Constraints { get; }

    /// <summary>The object the source stands for (a table, a view, a statement).</summary>
    object Source { get; }
  }
}
