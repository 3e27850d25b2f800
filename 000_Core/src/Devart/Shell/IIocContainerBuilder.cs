namespace Devart.Shell
{
  /// <summary>
  /// A container handed to a module's registration, to register its components in.
  /// </summary>
  public interface IIocContainerBuilder : IIocContainer
  {
  }
}
