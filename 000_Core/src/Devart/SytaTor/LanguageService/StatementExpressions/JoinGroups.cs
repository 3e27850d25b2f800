using System.Collections.Generic;

namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>The chains of joins of a statement's FROM list.</summary>
  public class JoinGroups : List<JoinGroup>
  {
  }
}
