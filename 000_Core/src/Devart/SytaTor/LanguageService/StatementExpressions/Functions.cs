using System;
using System.Collections.Generic;

namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>A language's functions: those that take a subquery (EXISTS, ANY...) bring no parentheses of their own.</summary>
  public class Functions
  {
    private readonly HashSet<string> subqueryFunctions = new HashSet<string>(new[] { "EXISTS", "ANY", "ALL", "SOME" }, StringComparer.OrdinalIgnoreCase);

    public bool IsSubqueryFunction(string name)
    {
      return subqueryFunctions.Contains(name);
    }
  }
}
