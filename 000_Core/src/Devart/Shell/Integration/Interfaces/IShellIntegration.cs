namespace Devart.Shell.Integration.Interfaces
{
  /// <summary>
  /// What the shell hands to a module when it attaches it (the modules' Attach); 071's
  /// ShellIntegration implements it and no caller reads a member of it.
  /// </summary>
  public interface IShellIntegration
  {
  }
}
