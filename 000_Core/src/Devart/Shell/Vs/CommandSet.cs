namespace Devart.Shell.Vs
{
  /// <summary>
  /// The name of the shell's global variable that holds the host's service provider (078's VsShell
  /// stores it there for the package's command code); no file held the class.
  /// </summary>
  internal static class CommandSet
  {
    public const string ExternalServiceProviderGlobalVariable = "ExternalServiceProvider";
  }
}
