using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// Carries out one command of the console mode ("/schemacompare", "/execute", ...). The command
  /// line service creates the provider registered for the command that the command line asks for.
  /// </summary>
  public interface ICommandLineProvider
  {
    /// <summary>
    /// Checks the options of the command line before the work starts; a wrong option throws
    /// CommandLineUsageException or CommandLineException.
    /// </summary>
    void ValidateCommamdLine(ICommandLine commandLine);

    /// <summary>
    /// Does the work that the command line asks for, and answers the exit code of the process.
    /// </summary>
    int DoWork(ICommandLine commandLine);

    /// <summary>
    /// Asks the running work to stop (Ctrl+C). A provider that cannot stop throws
    /// NotImplementedException.
    /// </summary>
    void CancelAsync();

    /// <summary>
    /// The commands of the provider and their descriptions, for the help of the console mode.
    /// </summary>
    IDictionary<string, string> GetArgumentsDescription();

    /// <summary>
    /// The options of a command and their descriptions, in the given form.
    /// </summary>
    IDictionary<string, string> GetOptionsDescription(string argument, CommandLineOutputFormatType formatType);
  }
}
