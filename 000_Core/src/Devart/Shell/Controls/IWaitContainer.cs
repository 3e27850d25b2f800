namespace Devart.Shell.Controls
{
  /// <summary>
  /// A control that is disabled while it waits for a background operation and shows a wait
  /// control over itself meanwhile.
  /// </summary>
  public interface IWaitContainer
  {
    bool Enabled { get; set; }

    /// <summary>The wait control shown over the container while it waits.</summary>
    WaitControl WaitControl { get; }
  }
}
