using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>
  /// An INSERT of the model: the target table with its values (column = value pairs), or the SELECT whose rows it
  /// inserts (then designed as a TargetSelect). ValidateValuesCount: whether the statement's rows must hold as many
  /// values as its column list (the insert highlighter turns it off while it reads a statement being typed).
  /// </summary>
  public class InsertStatement : DmlStatement
  {
    public static bool ValidateValuesCount { get; set; } = true;

    private SelectStatement subQuery;

    public InsertStatement()
    {
      ValuesList = Own(new ValuesPairCollection());
    }

    public ValuesPairCollection ValuesList { get; private set; }

    public SelectStatement SubQuery
    {
      get { return subQuery; }
      set { subQuery = Own(value); }
    }

    public override DesignStatementType StatementType
    {
      get { return SubQuery != null ? DesignStatementType.TargetSelect : DesignStatementType.Insert; }
    }

    public override bool IsEmpty
    {
      get { return base.IsEmpty && (SubQuery == null || SubQuery.IsEmpty); }
    }

    public override Expression this[SelectClauseType clause]
    {
      get { return clause == SelectClauseType.ValuesList ? ValuesList : base[clause]; }
    }

    public override IEnumerable<Expression> GetParts()
    {
      return base.GetParts().Concat(new Expression[] { ValuesList, SubQuery });
    }
  }
}
