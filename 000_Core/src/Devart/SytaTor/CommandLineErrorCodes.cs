using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// Exit codes of the studio's database command line providers, beside the shell's CommandLineExitCodes.
  /// </summary>
  public static class CommandLineErrorCodes
  {
    /// <summary>The run failed (script errors, a failed operation).</summary>
    public const int Unknown = Devart.Shell.CommandLineExitCodes.Failed;

    /// <summary>The server could not be connected to.</summary>
    public const int ConnectFailed = Devart.SytaTor.CommandLineExitCodes.ServerConnectionFail;
  }
}
