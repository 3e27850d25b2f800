// Stand-in for the rest of the DevExpress.Data.Filtering criteria language that the filter editors walk: the visitors
// (ICriteriaVisitor for operators, IClientCriteriaVisitor for the operands of a row) and the unary, IN, BETWEEN,
// function, aggregate and join operators, evaluated against a row's field values as the others are.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Data.Filtering
{
  public interface ICriteriaVisitor<T>
  {
    T Visit(BetweenOperator theOperator);
    T Visit(BinaryOperator theOperator);
    T Visit(UnaryOperator theOperator);
    T Visit(InOperator theOperator);
    T Visit(GroupOperator theOperator);
    T Visit(OperandValue theOperand);
    T Visit(FunctionOperator theOperator);
  }

  public interface IClientCriteriaVisitor<T>
  {
    T Visit(OperandProperty theOperand);
    T Visit(AggregateOperand theOperand);
    T Visit(JoinOperand theOperand);
  }

  public enum UnaryOperatorType
  {
    Not,
    IsNull,
    Minus,
    Plus
  }

  public enum FunctionOperatorType
  {
    Iif,
    IsNull,
    Concat,
    Upper,
    Lower,
    Len,
    Trim
  }

  public enum Aggregate
  {
    Exists,
    Count,
    Max,
    Min,
    Avg,
    Sum
  }

  public class UnaryOperator : CriteriaOperator
  {
    public UnaryOperator(UnaryOperatorType operatorType, CriteriaOperator operand)
    {
      OperatorType = operatorType;
      Operand = operand;
    }

    public UnaryOperatorType OperatorType { get; private set; }

    public CriteriaOperator Operand { get; private set; }

    public override object Evaluate(Func<string, object> getValue)
    {
      switch (OperatorType)
      {
        case UnaryOperatorType.Not:
          return !Operand.Fit(getValue);
        case UnaryOperatorType.IsNull:
          object value = Operand.Evaluate(getValue);
          return value == null || value is DBNull;
        case UnaryOperatorType.Minus:
          return -Convert.ToDecimal(Operand.Evaluate(getValue));
        default:
          return Operand.Evaluate(getValue);
      }
    }

    public override T Accept<T>(ICriteriaVisitor<T> visitor)
    {
      return visitor.Visit(this);
    }

    public override string ToString()
    {
      switch (OperatorType)
      {
        case UnaryOperatorType.Not: return "Not (" + Operand + ")";
        case UnaryOperatorType.IsNull: return Operand + " Is Null";
        case UnaryOperatorType.Minus: return "-" + Operand;
        default: return "+" + Operand;
      }
    }
  }

  /// <summary>True where the left operand's value equals one of the operands' values.</summary>
  public class InOperator : CriteriaOperator
  {
    private readonly List<CriteriaOperator> operands;

    public InOperator(CriteriaOperator leftOperand, params CriteriaOperator[] operands)
    {
      LeftOperand = leftOperand;
      this.operands = new List<CriteriaOperator>(operands);
    }

    public CriteriaOperator LeftOperand { get; private set; }

    public List<CriteriaOperator> Operands
    {
      get { return operands; }
    }

    public override object Evaluate(Func<string, object> getValue)
    {
      object left = LeftOperand.Evaluate(getValue);
      return operands.Any(o => Equals(Convert.ToString(left), Convert.ToString(o.Evaluate(getValue))));
    }

    public override T Accept<T>(ICriteriaVisitor<T> visitor)
    {
      return visitor.Visit(this);
    }

    public override string ToString()
    {
      return LeftOperand + " In (" + string.Join(", ", operands) + ")";
    }
  }

  /// <summary>True where the tested value lies between the two bounds, both included.</summary>
  public class BetweenOperator : CriteriaOperator
  {
    public BetweenOperator(CriteriaOperator testExpression, CriteriaOperator beginExpression, CriteriaOperator endExpression)
    {
      TestExpression = testExpression;
      BeginExpression = beginExpression;
      EndExpression = endExpression;
    }

    public CriteriaOperator TestExpression { get; private set; }

    public CriteriaOperator BeginExpression { get; private set; }

    public CriteriaOperator EndExpression { get; private set; }

    public override object Evaluate(Func<string, object> getValue)
    {
      var test = TestExpression.Evaluate(getValue) as IComparable;
      object begin = BeginExpression.Evaluate(getValue), end = EndExpression.Evaluate(getValue);
      if (test == null || begin == null || end == null)
        return false;
      return test.CompareTo(Convert.ChangeType(begin, test.GetType())) >= 0 && test.CompareTo(Convert.ChangeType(end, test.GetType())) <= 0;
    }

    public override T Accept<T>(ICriteriaVisitor<T> visitor)
    {
      return visitor.Visit(this);
    }

    public override string ToString()
    {
      return TestExpression + " Between(" + BeginExpression + ", " + EndExpression + ")";
    }
  }

  public class FunctionOperator : CriteriaOperator
  {
    private readonly List<CriteriaOperator> operands;

    public FunctionOperator(FunctionOperatorType operatorType, params CriteriaOperator[] operands)
    {
      OperatorType = operatorType;
      this.operands = new List<CriteriaOperator>(operands);
    }

    public FunctionOperatorType OperatorType { get; private set; }

    public List<CriteriaOperator> Operands
    {
      get { return operands; }
    }

    public override object Evaluate(Func<string, object> getValue)
    {
      object[] values = operands.Select(o => o.Evaluate(getValue)).ToArray();
      switch (OperatorType)
      {
        case FunctionOperatorType.Iif: return operands[0].Fit(getValue) ? values[1] : values[2];
        case FunctionOperatorType.IsNull: return values.FirstOrDefault(v => v != null && !(v is DBNull));
        case FunctionOperatorType.Concat: return string.Concat(values);
        case FunctionOperatorType.Upper: return Convert.ToString(values[0]).ToUpperInvariant();
        case FunctionOperatorType.Lower: return Convert.ToString(values[0]).ToLowerInvariant();
        case FunctionOperatorType.Len: return Convert.ToString(values[0]).Length;
        default: return Convert.ToString(values[0]).Trim();
      }
    }

    public override T Accept<T>(ICriteriaVisitor<T> visitor)
    {
      return visitor.Visit(this);
    }

    public override string ToString()
    {
      return OperatorType + "(" + string.Join(", ", operands) + ")";
    }
  }

  /// <summary>An aggregate over a collection property of the row; the stand-in's rows hold no collections.</summary>
  public class AggregateOperand : CriteriaOperator
  {
    public AggregateOperand(OperandProperty collectionProperty, CriteriaOperator condition, Aggregate aggregateType)
    {
      CollectionProperty = collectionProperty;
      Condition = condition;
      AggregateType = aggregateType;
    }

    public OperandProperty CollectionProperty { get; private set; }

    public CriteriaOperator Condition { get; private set; }

    public Aggregate AggregateType { get; private set; }

    public override object Evaluate(Func<string, object> getValue)
    {
      throw new NotSupportedException("A row holds no collection to aggregate: " + CollectionProperty);
    }

    public override T Accept<T>(ICriteriaVisitor<T> visitor)
    {
      return ((IClientCriteriaVisitor<T>)visitor).Visit(this);
    }

    public override string ToString()
    {
      return CollectionProperty + "[" + Condition + "]." + AggregateType + "()";
    }
  }

  /// <summary>A condition over the rows of another type joined to the row; the stand-in's rows are not joined.</summary>
  public class JoinOperand : CriteriaOperator
  {
    public JoinOperand(string joinTypeName, CriteriaOperator condition)
    {
      JoinTypeName = joinTypeName;
      Condition = condition;
    }

    public string JoinTypeName { get; private set; }

    public CriteriaOperator Condition { get; private set; }

    public override object Evaluate(Func<string, object> getValue)
    {
      throw new NotSupportedException("A row is joined to no other rows: " + JoinTypeName);
    }

    public override T Accept<T>(ICriteriaVisitor<T> visitor)
    {
      return ((IClientCriteriaVisitor<T>)visitor).Visit(this);
    }

    public override string ToString()
    {
      return "[<" + JoinTypeName + ">][" + Condition + "]";
    }
  }
}
