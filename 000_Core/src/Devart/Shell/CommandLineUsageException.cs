namespace Devart.Shell
{
  /// <summary>
  /// The exit code of a wrong command line, for the shell that stops on it (the class itself
  /// stands in 109_PkgDefFileUpdater/src/Devart/Shell/CommandLineOption.cs, which both programs
  /// build).
  /// </summary>
  public partial class CommandLineUsageException
  {
    public int ExitCode
    {
      get { return CommandLineExitCodes.UsageError; }
    }
  }
}
