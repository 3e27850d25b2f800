namespace Devart.SytaTor
{
  /// <summary>
  /// One command parameter of a designer's SQL source, as the studio's COM service passes it.
  /// </summary>
  public struct CommandParameterInfo
  {
    public string Name;

    public ParameterType ParameterType;

    public int DataType;

    public object Value;
  }
}
