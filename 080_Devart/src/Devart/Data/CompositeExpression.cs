/*
 * Expression node made of a head expression and an ordered list of operands, with optional column
 * names, aliases and three independent flags. The operand list is created by the constructor and
 * can be changed in place, but it cannot be replaced from outside. ColumnNames and Aliases stay
 * null until set.
 */
using System.Collections.Generic;

namespace Devart.Data
{
  internal sealed class CompositeExpression : ExpressionBase
  {

    internal CompositeExpression(ExpressionBase objectExtractor)
    {
      Head = objectExtractor;
      Operands = new List<ExpressionBase>();
    }

    /// <summary>
    /// Same as the one-argument form, with baseReader as the first operand.
    /// </summary>
    internal CompositeExpression(ExpressionBase objectExtractor, ExpressionBase baseReader)
      : this(objectExtractor)
    {
      Operands.Add(baseReader);
    }

    public ExpressionBase Head
    {
      get { return head; }
      private set { head = value; }
    }

    public List<ExpressionBase> Operands
    {
      get { return operands; }
      private set { operands = value; }
    }

    public string[] ColumnNames
    {
      get { return columnNames; }
      set { columnNames = value; }
    }

    public string[] Aliases
    {
      get { return aliases; }
      set { aliases = value; }
    }

    public bool IsNegated
    {
      get { return isNegated; }
      set { isNegated = value; }
    }

    public bool IsOuter
    {
      get { return isOuter; }
      set { isOuter = value; }
    }

    public bool IsStrict
    {
      get { return isStrict; }
      set { isStrict = value; }
    }

    private ExpressionBase head;
    private List<ExpressionBase> operands;
    private string[] columnNames;
    private string[] aliases;
    private bool isNegated;
    private bool isOuter;
    private bool isStrict;
  }
}
