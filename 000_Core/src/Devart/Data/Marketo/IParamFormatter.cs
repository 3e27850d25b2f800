namespace Devart.Data
{
  /// <summary>
  /// Text that renders with a command's parameter values spliced in (093's ValueFormatterBase and ParameterRowSet
  /// implement it; no file declares it).
  /// </summary>
  internal interface IParamFormatter
  {
    object Render(IParameterCollection parameters);
  }
}
