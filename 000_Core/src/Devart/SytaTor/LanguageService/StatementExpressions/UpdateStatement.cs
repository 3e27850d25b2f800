using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>An UPDATE: the target table, its SET pairs (column = value) and its WHERE.</summary>
  public class UpdateStatement : DmlStatement
  {
    public UpdateStatement()
    {
      ValuesList = Own(new ValuesPairCollection());
    }

    public ValuesPairCollection ValuesList { get; private set; }

    public override DesignStatementType StatementType
    {
      get { return DesignStatementType.Update; }
    }

    public override Expression this[SelectClauseType clause]
    {
      get { return clause == SelectClauseType.ValuesList ? ValuesList : base[clause]; }
    }

    public override IEnumerable<Expression> GetParts()
    {
      return base.GetParts().Concat(new Expression[] { ValuesList });
    }
  }
}
