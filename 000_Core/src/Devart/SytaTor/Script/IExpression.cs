namespace Devart.SytaTor.Script
{
  /// <summary>A parsed SQL expression: its text as written.</summary>
  public interface IExpression
  {
    string Text { get; }
  }
}
