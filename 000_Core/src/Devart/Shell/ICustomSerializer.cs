namespace Devart.Shell
{
  /// <summary>
  /// Writes an object to a file in the format of the serializer a provider registers under a name (the command line
  /// editor's settings under "CommandLineGenerator").
  /// </summary>
  public interface ICustomSerializer
  {
    void Serialize(string fileName, object value);
  }
}
