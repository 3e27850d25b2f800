namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>Checks an expression the analyzer parsed, once its references are resolved (final false) and once it is done (final true).</summary>
  public delegate void ExpressionValidationHandler(Expression expression, bool final);
}
