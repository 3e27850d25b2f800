/*
 * Reports failed operations: each exception is traced, then either added to the shared error list
 * or passed to the service manager's general exception handling. Errors added here carry no text
 * position and cannot be navigated to.
 */
using System;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Compare;

namespace ixfq
{
  internal class OperationFailedProvider : IOperationFailedProvider, IErrorProvider
  {
    public IError AddError(ErrorCategory category, string message, string fileName, object tag)
    {
      // The error gets TextSpan.Empty, and the tag argument is not stored.
      var error = new Error(this, category, message, fileName, TextSpan.Empty);
      ServiceManager.ErrorList.Add(error);
      return error;
    }

    public bool CanNavigate(IError error)
    {
      // Always false, which is why NavigateToError can stay empty.
      return false;
    }

    public void NavigateToError(IError error)
    {
    }

    public void OnRemoveError(IError error)
    {
      ServiceManager.ErrorList.RemoveError(error);
    }

    public void ShowError(OperationFailedEventArgs args)
    {
      ShowError(args.Exception);
      // Marks the event handled once the exception has been routed here.
      args.Handled = true;
    }

    public void ShowError(Exception exception)
    {
      ShowError(string.Empty, exception);
    }

    public void ShowError(string message, Exception exception)
    {
      Tracer.WriteException(exception);
      // Only exceptions the report service classes as messages go to the error list, with the supplied
      // message before the exception message.
      if (ServiceManager.GetService<IErrorReportService>().IsMessageException(this, exception))
      {
        AddError(ErrorCategory.Error, message + exception.Message, null, null);
        return;
      }
      ServiceManager.HandleException(this, exception);
    }
  }
}
