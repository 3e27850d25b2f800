namespace Devart.Shell.Vs
{
  /// <summary>
  /// The name of the shell's global variable that holds the host's service provider: 078's VsShell
  /// stores it there, and its window manager, options navigator, solution project service and the
  /// package's provider registry read it back under the same name. No file held the class.
  /// </summary>
  internal static class CommandSet
  {
    public const string ExternalServiceProviderGlobalVariable = "ServiceProvider";
    public const string ServiceProviderKey = ExternalServiceProviderGlobalVariable;
    public const string GlobalServices = ExternalServiceProviderGlobalVariable;
    public const string VS_SERVICE_PROVIDER = ExternalServiceProviderGlobalVariable;

    /// <summary>The global variable in which the delete command leaves the count of the solution's selected items.</summary>
    public const string SelectedItems = "SelectedItems";

    /// <summary>
    /// The global variable that keeps the moniker of the last debugged document, in its own casing
    /// (078's DebuggerServiceWrapper stores it and gives it back for a moniker that differs only in
    /// case; 078's VsDebuggerService keeps it under this name).
    /// </summary>
    public const string co = "LastDebugDocumentMoniker";

    /// <summary>
    /// The command (group and id) with which VsProjUtil asks each project of the solution for the
    /// hierarchy item of a node. No file of the tree answers it, so a project answers "unknown
    /// group" and gives no item.
    /// </summary>
    public static readonly System.Guid SpecialCommandGroup = new System.Guid("AE4763B8-87A1-4473-A988-8A6085DC56CA");
    public const uint CmdIdSpecial1 = 1;
  }
}
