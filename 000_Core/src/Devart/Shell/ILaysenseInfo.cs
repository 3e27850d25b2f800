namespace Devart.Shell
{
  /// <summary>
  /// The older licence state of a product info: a status code read from the product's licence data.
  /// Callers compare <see cref="LaysenseStatus"/> with the constants of the
  /// <see cref="Devart.Shell.LaysenseStatus"/> class; a product info that does not implement this
  /// interface has no such licence data.
  /// </summary>
  public interface ILaysenseInfo
  {
    /// <summary>The status code: one of the LaysenseStatus constants, or a code of the licence source.</summary>
    int LaysenseStatus { get; }

    /// <summary>Checks the licence; <paramref name="timeout"/> is the number of days the user is warned ahead.</summary>
    void ValidateLaysense(int timeout);
  }
}
