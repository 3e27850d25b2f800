namespace Devart.SytaTor
{
  /// <summary>Asks the user for a new password of the connection's login (when the server demands one) and sets it.</summary>
  public interface ILoginChangePassword
  {
    /// <summary>True when the password was changed.</summary>
    bool ChangePrompt(IDataConnectionSupport connectionSupport);
  }
}
