using System;

namespace Devart.Shell.Vs
{
  /// <summary>
  /// The step 078's Visual Studio error list takes for each error it drops (no file held it): the
  /// error is disposed where it can be, as the other version of the list does (its TryDisposeError).
  /// </summary>
  partial class ErrorListService
  {
    private static void DetachError(IError error)
    {
      IDisposable disposable = error as IDisposable;
      if (disposable != null)
        disposable.Dispose();
    }
  }
}
