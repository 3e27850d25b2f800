namespace Devart.Shell
{
  /// <summary>
  /// The thread a subscriber of an event is called on.
  /// </summary>
  public enum ThreadOption
  {
    /// <summary>The thread that publishes the event.</summary>
    PublisherThread,
    /// <summary>The UI thread (the thread that subscribed).</summary>
    UIThread,
    /// <summary>A thread of the thread pool.</summary>
    BackgroundThread
  }
}
