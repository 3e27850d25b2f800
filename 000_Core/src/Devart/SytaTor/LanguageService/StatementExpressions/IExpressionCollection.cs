namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>A list of nodes of a statement (a select list, a FROM list, the operands of IN).</summary>
  public interface IExpressionCollection
  {
    Expression this[int index] { get; }
  }
}
