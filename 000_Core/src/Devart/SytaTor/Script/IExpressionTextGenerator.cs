namespace Devart.SytaTor.Script
{
  /// <summary>Writes an expression back as SQL text.</summary>
  public interface IExpressionTextGenerator
  {
    string Generate(IExpression expression, bool format);
  }
}
