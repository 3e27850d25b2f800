namespace Devart.Shell
{
  /// <summary>
  /// One option of a parsed command line, or one attribute of an option: a name and its value.
  /// </summary>
  public interface ICommandLineOption
  {
    string Name { get; }

    string Value { get; }
  }
}
