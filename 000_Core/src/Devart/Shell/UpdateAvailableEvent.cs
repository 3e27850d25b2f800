namespace Devart.Shell
{
  /// <summary>
  /// Published when a newer release is found, with the release as its payload.
  /// </summary>
  public class UpdateAvailableEvent : CompositePresentationEvent<UpdateInfo>
  {
  }
}
