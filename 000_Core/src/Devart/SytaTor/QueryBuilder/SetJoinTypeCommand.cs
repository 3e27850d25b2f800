using System.Collections.Generic;
using Devart.Diagram;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>
  /// Sets (Set) or takes off the join kind of a link on the query diagram; the kinds that the provider supports
  /// bound what a set may merge into. Written from 004's join type action and transmitter.
  /// </summary>
  public class SetJoinTypeCommand : Command
  {
    public SetJoinTypeCommand(JoinType joinType, IList<JoinType> supportedJoins, bool set)
    {
      JoinType = joinType;
      SupportedJoins = supportedJoins;
      Set = set;
    }

    public JoinType JoinType { get; }
    public IList<JoinType> SupportedJoins { get; }
    public bool Set { get; }
  }
}
