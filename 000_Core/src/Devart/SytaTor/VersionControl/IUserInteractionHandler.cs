namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// Puts a version control question to the user; the answer is written back into the arguments.
  /// </summary>
  public interface IUserInteractionHandler
  {
    void Ask<T>(InteractionHandlerArgs<T> args);
  }
}
