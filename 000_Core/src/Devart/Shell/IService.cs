namespace Devart.Shell
{
  /// <summary>
  /// A shell service, created when it is first asked for and unloaded when the shell closes.
  /// </summary>
  public interface IService
  {
    /// <summary>Releases what the service holds; called when the shell closes.</summary>
    void Unload();
  }
}
