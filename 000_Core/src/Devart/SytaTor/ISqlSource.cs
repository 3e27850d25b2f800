namespace Devart.SytaTor
{
  /// <summary>
  /// A designer's SQL source with its command parameters, read and written by index; the studio
  /// closes it when no document keeps it.
  /// </summary>
  public interface ISqlSource : ISqlSourceBase
  {
    void GetParameter(int index, out CommandParameterInfo info);

    void SetParameter(int index, CommandParameterInfo info);

    void Close();
  }
}
