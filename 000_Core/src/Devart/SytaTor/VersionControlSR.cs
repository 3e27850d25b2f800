namespace Devart.SytaTor
{
  /// <summary>
  /// Strings of version control that no resource file holds: each property answers its own key, the same each time.
  /// </summary>
  public static partial class VersionControlSR
  {
    public static string SelectDatabaseToLink
    {
      get { return "SelectDatabaseToLink"; }
    }

    public static string CannotConnectTo
    {
      get { return "CannotConnectTo"; }
    }

    public static string CertificateProblem
    {
      get { return "CertificateProblem"; }
    }

    public static string CommandLineError
    {
      get { return "CommandLineError"; }
    }

    public static string ConfirmDeleteRepositories
    {
      get { return "ConfirmDeleteRepositories"; }
    }

    public static string ConfirmDeleteRepository
    {
      get { return "ConfirmDeleteRepository"; }
    }

    public static string DatabaseFolderNotExist
    {
      get { return "DatabaseFolderNotExist"; }
    }

    public static string DepotNotExists
    {
      get { return "DepotNotExists"; }
    }

    public static string EmptyFileName
    {
      get { return "EmptyFileName"; }
    }

    public static string EmptyFolderName
    {
      get { return "EmptyFolderName"; }
    }

    public static string GitRepositoryNotFound
    {
      get { return "GitRepositoryNotFound"; }
    }

    public static string NothingToCommit
    {
      get { return "NothingToCommit"; }
    }

    public static string SharpSvnNotFound
    {
      get { return "SharpSvnNotFound"; }
    }

    public static string SslCertificateAcceptMessage
    {
      get { return "SslCertificateAcceptMessage"; }
    }

    public static string TrustFingerprintBtnText
    {
      get { return "TrustFingerprintBtnText"; }
    }

    public static string WorkspaceNotExists
    {
      get { return "WorkspaceNotExists"; }
    }

    public static string WorkspaceOnStreamDepotNotSupported
    {
      get { return "WorkspaceOnStreamDepotNotSupported"; }
    }
  }
}
