namespace Devart.Shell
{
  /// <summary>
  /// The outcome of a navigation: its status, a message for the user, and the path reached.
  /// </summary>
  public class NavigationResult
  {
    public NavigationResult(NavigationStatus status)
    {
      this.Status = status;
    }

    public NavigationResult(NavigationStatus status, string message)
    {
      this.Status = status;
      this.Message = message;
    }

    public NavigationStatus Status { get; set; }

    public string Message { get; set; }

    /// <summary>The path that was reached.</summary>
    public NavigationPath Path { get; set; }

    /// <summary>Whether a search on the way stopped before it looked at everything.</summary>
    public bool SearchIncomplete { get; set; }
  }
}
