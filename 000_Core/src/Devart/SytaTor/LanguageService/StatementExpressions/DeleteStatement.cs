namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>A DELETE: the target table and the WHERE that picks its rows.</summary>
  public class DeleteStatement : DmlStatement
  {
    public override DesignStatementType StatementType
    {
      get { return DesignStatementType.Delete; }
    }
  }
}
