using System.Collections.Generic;

namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>A chain of joins: each join's left item is an item that an earlier join of the chain holds.</summary>
  public class JoinGroup : List<JoinItem>
  {
  }
}
