namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>A join between two items of a statement's FROM list, with its condition.</summary>
  public class JoinItem : Expression
  {
    public JoinItem()
    {
      ExpressionType = ExpressionType.Join;
    }

    public FromListItem LeftJoinItem { get; set; }

    public FromListItem RightJoinItem { get; set; }

    public JoinType JoinType { get; set; }

    public Expression Condition { get; set; }

    public string PreOptions { get; set; }

    public string PostOptions { get; set; }
  }
}
