namespace Devart.SytaTor
{
  /// <summary>
  /// The direction of a designer's command parameter.
  /// </summary>
  public enum ParameterType
  {
    Input,
    InputOutput,
    Output,
    ReturnValue
  }
}
