namespace Devart.Shell
{
  /// <summary>
  /// Published when an announced update no longer applies; the payload is not used.
  /// </summary>
  public class UpdateResetEvent : CompositePresentationEvent<object>
  {
  }
}
