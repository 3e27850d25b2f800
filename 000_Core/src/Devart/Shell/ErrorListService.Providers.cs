namespace Devart.Shell
{
  /// <summary>
  /// The other half of 071_DevartShell/src/ErrorListService.cs: telling an error's provider that
  /// its error leaves the list.
  /// </summary>
  internal partial class ErrorListService
  {
    /// <summary>Calls the error's provider's OnRemoveError; an error without provider tells no one.</summary>
    private static void NotifyProviderOfErrorRemoval(IError error)
    {
      if (error == null)
        return;
      IErrorProvider provider = error.ErrorProvider;
      if (provider != null)
        provider.OnRemoveError(error);
    }
  }
}
