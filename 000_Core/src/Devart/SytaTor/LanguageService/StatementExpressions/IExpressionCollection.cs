namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>A list of nodes of a statement (a select list, a FROM list, the operands of IN).</summary>
  public interface IExpressionCollection : System.Collections.IEnumerable
  {
    int Count { get; }

    /// <summary>Puts the new node in the old one's place (false where the list does not hold the old one).</summary>
    bool Replace(Expression oldExpression, Expression newExpression);

    Expression this[int index] { get; }
  }
}
