namespace Devart.Shell
{
  /// <summary>
  /// A command service that can take many commands at once: between BeginUpdate and the last
  /// EndUpdate, added and removed commands are queued and applied together.
  /// </summary>
  public interface ILazyCommandService : ICommandService
  {
    void BeginUpdate();

    void EndUpdate();
  }
}
