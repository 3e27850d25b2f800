namespace Devart.Shell
{
  /// <summary>
  /// The owner of errors in the error list (a document, an executor...): it creates them
  /// and navigates to them.
  /// </summary>
  public interface IErrorProvider
  {
    IError AddError(ErrorCategory category, string description, string moniker, object value);

    bool CanNavigate(IError error);

    void NavigateToError(IError error);

    void OnRemoveError(IError error);
  }
}
