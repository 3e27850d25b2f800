namespace Devart.Shell.Vs
{
  /// <summary>
  /// The name of the shell's global variable that holds the host's service provider: 078's VsShell
  /// stores it there, and its window manager and options navigator read it back under the other
  /// two names. No file held the class.
  /// </summary>
  internal static class CommandSet
  {
    public const string ExternalServiceProviderGlobalVariable = "ExternalServiceProvider";
    public const string ServiceProviderKey = ExternalServiceProviderGlobalVariable;
    public const string GlobalServices = ExternalServiceProviderGlobalVariable;
  }
}
