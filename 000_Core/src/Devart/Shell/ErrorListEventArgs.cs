using System;
using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// The errors that were added to, changed in, removed from or selected in the error list.
  /// </summary>
  public class ErrorListEventArgs : EventArgs
  {
    private readonly IList<IError> errors;

    public ErrorListEventArgs(IList<IError> errors)
    {
      this.errors = errors ?? new IError[0];
    }

    public IList<IError> Errors
    {
      get { return errors; }
    }
  }
}
