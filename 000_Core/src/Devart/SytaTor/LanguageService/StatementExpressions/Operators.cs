using System;
using System.Collections.Generic;

namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>
  /// A language's operators by name ("And", "Equality"...): their SQL text and how tightly they bind.
  /// "None" binds least and stands for no operator.
  /// </summary>
  public class Operators
  {
    private readonly Dictionary<string, string> texts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, int> priorities = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
    private readonly HashSet<string> associative = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    public Operators()
    {
      Add("None", "", 0);
      Add("Or", "OR", 1, true);
      Add("And", "AND", 2, true);
      Add("Not", "NOT", 3);
      foreach (string[] op in new[] { new[] { "Equality", "=" }, new[] { "Inequality", "<>" }, new[] { "Less", "<" }, new[] { "Greater", ">" },
        new[] { "LessOrEqual", "<=" }, new[] { "GreaterOrEqual", ">=" }, new[] { "Like", "LIKE" }, new[] { "In", "IN" }, new[] { "Is", "IS" } })
        Add(op[0], op[1], 4);
      // The criteria editors' clause kinds (the filter's names): their SQL text, or the words a LIKE pattern is shown by.
      foreach (string[] op in new[] { new[] { "Equal", "=" }, new[] { "NotEqual", "<>" }, new[] { "NotLike", "NOT LIKE" }, new[] { "AnyOf", "IN" },
        new[] { "NoneOf", "NOT IN" }, new[] { "Between", "BETWEEN" }, new[] { "NotBetween", "NOT BETWEEN" }, new[] { "IsNull", "IS NULL" },
        new[] { "IsNotNull", "IS NOT NULL" }, new[] { "Contains", "contains" }, new[] { "DoesNotContain", "does not contain" },
        new[] { "BeginsWith", "begins with" }, new[] { "EndsWith", "ends with" } })
        Add(op[0], op[1], 4);
      Add("Addition", "+", 5, true);
      Add("Subtraction", "-", 5);
      Add("Multiply", "*", 6, true);
      Add("Division", "/", 6);
    }

    /// <summary>Adds or replaces an operator of the language.</summary>
    protected void Add(string name, string text, int priority, bool isAssociative = false)
    {
      texts[name] = text;
      priorities[name] = priority;
      if (isAssociative)
        associative.Add(name);
      else
        associative.Remove(name);
    }

    /// <summary>The operators an operand editor offers between the parts of an expression: the arithmetic ones' texts.</summary>
    public IList<string> ExpressionOperators
    {
      get
      {
        List<string> result = new List<string>();
        foreach (KeyValuePair<string, string> op in texts)
          if (priorities[op.Key] >= 5)
            result.Add(op.Value);
        return result;
      }
    }

    public string ConstToString(string name)
    {
      string text;
      if (!texts.TryGetValue(name, out text))
        throw new ArgumentException("Unknown operator: " + name, "name");
      return text;
    }

    public int GetPriority(string name)
    {
      int priority;
      if (!priorities.TryGetValue(name, out priority))
        throw new ArgumentException("Unknown operator: " + name, "name");
      return priority;
    }

    /// <summary>Whether one node may join any number of operands by the operator (a AND b AND c).</summary>
    public bool IsCombinedOperator(string name)
    {
      return associative.Contains(name);
    }

    /// <summary>Whether the operator compares its two operands (=, &lt;&gt;, &lt;, &gt;, &lt;=, &gt;=).</summary>
    public bool IsComparisonOperator(string name)
    {
      return Array.IndexOf(new[] { "Equality", "Inequality", "Less", "Greater", "LessOrEqual", "GreaterOrEqual" }, name) >= 0;
    }

    public bool IsAssociativeOperator(string name)
    {
      return associative.Contains(name);
    }

    /// <summary>The text the criteria editor's menu shows for an operator: its SQL text, else its name.</summary>
    public string GetMenuStringByType(string name)
    {
      string text;
      return texts.TryGetValue(name, out text) && text.Length > 0 ? text : name;
    }

    /// <summary>The operator between the second and third operand of a three-operand operator (BETWEEN a AND b); else None.</summary>
    public string GetNextTernaryOperator(string name)
    {
      return name == "Between" || name == "NotBetween" ? "And" : "None";
    }
  }
}
