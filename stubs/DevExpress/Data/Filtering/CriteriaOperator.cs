// Stand-in for the DevExpress.Data.Filtering criteria language: builds and parses filter strings such as
// "([Kind] = 1 OR [Kind] = 2) AND [Name] Like '%a%'" and evaluates them against a row's field values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace DevExpress.Data.Filtering
{
  public enum BinaryOperatorType
  {
    Equal,
    NotEqual,
    Greater,
    Less,
    LessOrEqual,
    GreaterOrEqual,
    Like
  }

  public enum GroupOperatorType
  {
    And,
    Or
  }

  public abstract class CriteriaOperator
  {
    /// <summary>Evaluates the criteria; getValue answers the value of a field of the row.</summary>
    public abstract object Evaluate(Func<string, object> getValue);

    /// <summary>Hands the operator to the visitor's Visit of its kind (the operands of a row: to IClientCriteriaVisitor).</summary>
    public abstract T Accept<T>(ICriteriaVisitor<T> visitor);

    public bool Fit(Func<string, object> getValue)
    {
      object result = Evaluate(getValue);
      return result is bool && (bool)result;
    }

    public static CriteriaOperator Parse(string criteria)
    {
      if (string.IsNullOrWhiteSpace(criteria))
        return null;
      return new CriteriaParser(criteria).ParseAll();
    }

    public static string ToString(CriteriaOperator criteria)
    {
      return ReferenceEquals(criteria, null) ? string.Empty : criteria.ToString();
    }
  }

  public class OperandProperty : CriteriaOperator
  {
    public OperandProperty(string propertyName)
    {
      PropertyName = propertyName;
    }

    public string PropertyName { get; private set; }

    public override T Accept<T>(ICriteriaVisitor<T> visitor)
    {
      return ((IClientCriteriaVisitor<T>)visitor).Visit(this);
    }

    public override object Evaluate(Func<string, object> getValue)
    {
      return getValue(PropertyName);
    }

    public override string ToString()
    {
      return "[" + PropertyName.Replace("]", "]]") + "]";
    }
  }

  public class OperandValue : CriteriaOperator
  {
    public OperandValue()
      : this(null)
    {
    }

    public OperandValue(object value)
    {
      Value = value;
    }

    public object Value { get; private set; }

    public override T Accept<T>(ICriteriaVisitor<T> visitor)
    {
      return visitor.Visit(this);
    }

    public override object Evaluate(Func<string, object> getValue)
    {
      return Value;
    }

    public override string ToString()
    {
      if (Value == null)
        return "null";
      string s = Value as string;
      if (s != null)
        return "'" + s.Replace("'", "''") + "'";
      if (Value is bool)
        return (bool)Value ? "True" : "False";
      return Convert.ToString(Value, CultureInfo.InvariantCulture);
    }
  }

  public class BinaryOperator : CriteriaOperator
  {
    public BinaryOperator(CriteriaOperator left, CriteriaOperator right, BinaryOperatorType operatorType)
    {
      LeftOperand = left;
      RightOperand = right;
      OperatorType = operatorType;
    }

    public BinaryOperator(string propertyName, object value, BinaryOperatorType operatorType)
      : this(new OperandProperty(propertyName), new OperandValue(value), operatorType)
    {
    }

    public BinaryOperator(string propertyName, object value)
      : this(propertyName, value, BinaryOperatorType.Equal)
    {
    }

    public CriteriaOperator LeftOperand { get; private set; }

    public CriteriaOperator RightOperand { get; private set; }

    public BinaryOperatorType OperatorType { get; private set; }

    public override T Accept<T>(ICriteriaVisitor<T> visitor)
    {
      return visitor.Visit(this);
    }

    public override object Evaluate(Func<string, object> getValue)
    {
      object left = LeftOperand.Evaluate(getValue);
      object right = RightOperand.Evaluate(getValue);
      if (OperatorType == BinaryOperatorType.Like)
        return left != null && right != null && LikeRegex(Convert.ToString(right, CultureInfo.InvariantCulture)).IsMatch(Convert.ToString(left, CultureInfo.InvariantCulture));
      if (left == null || left is DBNull || right == null || right is DBNull)
      {
        bool bothNull = (left == null || left is DBNull) && (right == null || right is DBNull);
        return OperatorType == BinaryOperatorType.Equal ? bothNull : OperatorType == BinaryOperatorType.NotEqual && !bothNull;
      }
      int c = Compare(left, right);
      switch (OperatorType)
      {
        case BinaryOperatorType.Equal: return c == 0;
        case BinaryOperatorType.NotEqual: return c != 0;
        case BinaryOperatorType.Greater: return c > 0;
        case BinaryOperatorType.Less: return c < 0;
        case BinaryOperatorType.LessOrEqual: return c <= 0;
        default: return c >= 0;
      }
    }

    private static int Compare(object left, object right)
    {
      if (IsNumber(left) && IsNumber(right))
        return Convert.ToDecimal(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(right, CultureInfo.InvariantCulture));
      if (left.GetType() == right.GetType() && left is IComparable)
        return ((IComparable)left).CompareTo(right);
      if (left.GetType().IsEnum || right.GetType().IsEnum)
        return Convert.ToInt64(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToInt64(right, CultureInfo.InvariantCulture));
      return string.Compare(Convert.ToString(left, CultureInfo.InvariantCulture), Convert.ToString(right, CultureInfo.InvariantCulture), StringComparison.Ordinal);
    }

    private static bool IsNumber(object value)
    {
      return value is int || value is long || value is short || value is byte || value is decimal || value is double || value is float || value is uint || value is ulong || value is ushort || value is sbyte;
    }

    /// <summary>'%' is any run, '_' any one character, and "[x]" the character x itself; case is ignored.</summary>
    private static Regex LikeRegex(string pattern)
    {
      StringBuilder sb = new StringBuilder("^");
      for (int i = 0; i < pattern.Length; i++)
      {
        char c = pattern[i];
        if (c == '[' && i + 2 < pattern.Length && pattern[i + 2] == ']')
        {
          sb.Append(Regex.Escape(pattern[i + 1].ToString()));
          i += 2;
        }
        else if (c == '%')
          sb.Append(".*");
        else if (c == '_')
          sb.Append('.');
        else
          sb.Append(Regex.Escape(c.ToString()));
      }
      sb.Append('$');
      return new Regex(sb.ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline);
    }

    public override string ToString()
    {
      string op;
      switch (OperatorType)
      {
        case BinaryOperatorType.Equal: op = "="; break;
        case BinaryOperatorType.NotEqual: op = "<>"; break;
        case BinaryOperatorType.Greater: op = ">"; break;
        case BinaryOperatorType.Less: op = "<"; break;
        case BinaryOperatorType.LessOrEqual: op = "<="; break;
        case BinaryOperatorType.GreaterOrEqual: op = ">="; break;
        default: op = "Like"; break;
      }
      return LeftOperand + " " + op + " " + RightOperand;
    }
  }

  public class UnaryNotOperator : UnaryOperator
  {
    public UnaryNotOperator(CriteriaOperator operand)
      : base(UnaryOperatorType.Not, operand)
    {
    }

    public override object Evaluate(Func<string, object> getValue)
    {
      return !Operand.Fit(getValue);
    }

    public override string ToString()
    {
      return "Not (" + Operand + ")";
    }
  }

  public class GroupOperator : CriteriaOperator
  {
    private readonly List<CriteriaOperator> operands = new List<CriteriaOperator>();

    public GroupOperator(GroupOperatorType operatorType, params CriteriaOperator[] operands)
    {
      OperatorType = operatorType;
      foreach (CriteriaOperator operand in operands)
      {
        if (!ReferenceEquals(operand, null))
          this.operands.Add(operand);
      }
    }

    public GroupOperatorType OperatorType { get; private set; }

    public override T Accept<T>(ICriteriaVisitor<T> visitor)
    {
      return visitor.Visit(this);
    }

    public List<CriteriaOperator> Operands
    {
      get { return operands; }
    }

    public override object Evaluate(Func<string, object> getValue)
    {
      if (OperatorType == GroupOperatorType.And)
        return operands.TrueForAll(o => o.Fit(getValue));
      return operands.Exists(o => o.Fit(getValue));
    }

    public override string ToString()
    {
      List<string> parts = operands.ConvertAll(o => "(" + o + ")");
      return string.Join(OperatorType == GroupOperatorType.And ? " And " : " Or ", parts);
    }
  }

  internal class CriteriaParser
  {
    private static readonly Regex Token = new Regex(@"\s*(\[(?:[^\]]|\]\])*\]|'(?:[^']|'')*'|<>|<=|>=|!=|==|[=<>()]|-?\d+(?:\.\d+)?|\w+)", RegexOptions.Compiled);
    private readonly List<string> tokens = new List<string>();
    private int position;

    public CriteriaParser(string text)
    {
      int index = 0;
      while (index < text.Length)
      {
        Match m = Token.Match(text, index);
        if (!m.Success || m.Index != index)
        {
          if (string.IsNullOrWhiteSpace(text.Substring(index)))
            break;
          throw new FormatException("Unexpected text in criteria at " + index + ": " + text);
        }
        tokens.Add(m.Groups[1].Value);
        index = m.Index + m.Length;
      }
    }

    public CriteriaOperator ParseAll()
    {
      CriteriaOperator result = ParseOr();
      if (position != tokens.Count)
        throw new FormatException("Unexpected token '" + tokens[position] + "' in criteria");
      return result;
    }

    private string Peek()
    {
      return position < tokens.Count ? tokens[position] : null;
    }

    private bool IsWord(string word)
    {
      string t = Peek();
      return t != null && string.Equals(t, word, StringComparison.OrdinalIgnoreCase);
    }

    private CriteriaOperator ParseOr()
    {
      CriteriaOperator left = ParseAnd();
      if (!IsWord("or"))
        return left;
      GroupOperator group = new GroupOperator(GroupOperatorType.Or, left);
      while (IsWord("or"))
      {
        position++;
        group.Operands.Add(ParseAnd());
      }
      return group;
    }

    private CriteriaOperator ParseAnd()
    {
      CriteriaOperator left = ParseUnary();
      if (!IsWord("and"))
        return left;
      GroupOperator group = new GroupOperator(GroupOperatorType.And, left);
      while (IsWord("and"))
      {
        position++;
        group.Operands.Add(ParseUnary());
      }
      return group;
    }

    private CriteriaOperator ParseUnary()
    {
      if (IsWord("not"))
      {
        position++;
        return new UnaryNotOperator(ParseUnary());
      }
      if (Peek() == "(")
      {
        position++;
        CriteriaOperator inner = ParseOr();
        Expect(")");
        return inner;
      }
      CriteriaOperator left = ParseOperand();
      string op = Peek();
      BinaryOperatorType type;
      switch (op == null ? string.Empty : op.ToLowerInvariant())
      {
        case "=":
        case "==": type = BinaryOperatorType.Equal; break;
        case "<>":
        case "!=": type = BinaryOperatorType.NotEqual; break;
        case ">": type = BinaryOperatorType.Greater; break;
        case "<": type = BinaryOperatorType.Less; break;
        case "<=": type = BinaryOperatorType.LessOrEqual; break;
        case ">=": type = BinaryOperatorType.GreaterOrEqual; break;
        case "like": type = BinaryOperatorType.Like; break;
        default: return left;
      }
      position++;
      return new BinaryOperator(left, ParseOperand(), type);
    }

    private CriteriaOperator ParseOperand()
    {
      string t = Peek();
      if (t == null)
        throw new FormatException("Criteria ends too early");
      position++;
      if (t.StartsWith("[", StringComparison.Ordinal))
        return new OperandProperty(t.Substring(1, t.Length - 2).Replace("]]", "]"));
      if (t.StartsWith("'", StringComparison.Ordinal))
        return new OperandValue(t.Substring(1, t.Length - 2).Replace("''", "'"));
      if (string.Equals(t, "null", StringComparison.OrdinalIgnoreCase))
        return new OperandValue(null);
      if (string.Equals(t, "true", StringComparison.OrdinalIgnoreCase))
        return new OperandValue(true);
      if (string.Equals(t, "false", StringComparison.OrdinalIgnoreCase))
        return new OperandValue(false);
      long l;
      if (long.TryParse(t, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
        return new OperandValue(l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l);
      decimal d;
      if (decimal.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
        return new OperandValue(d);
      return new OperandProperty(t);
    }

    private void Expect(string token)
    {
      if (Peek() != token)
        throw new FormatException("Expected '" + token + "' in criteria");
      position++;
    }
  }
}
