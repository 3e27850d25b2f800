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

    private static readonly string[] aggregates = { "COUNT", "SUM", "AVG", "MIN", "MAX" };

    /// <summary>The categories the operand editor filters the functions by (SQL's aggregates; a provider lists more).</summary>
    public virtual IEnumerable<string> GetCategories(SelectClauseType clause)
    {
      return new[] { "Aggregate" };
    }

    /// <summary>The functions of the category (any category the language does not hold: all of them), each with one argument.</summary>
    public virtual IList<Devart.SytaTor.Repository.Obsolete.FunctionDeclaration> GetFunctions(string category)
    {
      var functions = new List<Devart.SytaTor.Repository.Obsolete.FunctionDeclaration>();
      foreach (string name in aggregates)
        functions.Add(new Devart.SytaTor.Repository.Obsolete.FunctionDeclaration(name, name, null,
          new[] { new Devart.SytaTor.Repository.Obsolete.Declaration("expression", "expression", null) }, false, false));
      return functions;
    }
  }
}
