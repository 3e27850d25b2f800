namespace Devart.Shell
{
  /// <summary>
  /// A module's registration of its components in the shell's container, found and called when
  /// the container is built.
  /// </summary>
  public interface IIocModuleRegistration
  {
    void Register(IIocContainerBuilder builder);
  }
}
