namespace Devart.Shell
{
  /// <summary>
  /// A parsed command line as the command line providers see it: the command that was asked for,
  /// and the options given with it.
  /// </summary>
  public interface ICommandLine
  {
    /// <summary>
    /// The command: the name of the first option that is not one of the shell's own switches
    /// ("/schemacompare ..." gives "schemacompare"), or an empty string.
    /// </summary>
    string Argument { get; }

    /// <summary>
    /// True when an option of the name was given; names are compared without regard to case.
    /// </summary>
    bool HasOption(string name);

    /// <summary>
    /// The first option of the name, or null. The empty name gives the option that holds the
    /// values written before any option (the files to open).
    /// </summary>
    ICommandLineOption GetOption(string name);
  }
}
