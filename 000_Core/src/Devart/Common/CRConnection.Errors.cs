using System;

namespace Devart.Common
{
  /// <summary>
  /// The connection's error scope: its steps (connect, transaction, command, read) run inside it and
  /// tell it their errors, and the connection decides whether a step is tried again.
  /// </summary>
  internal abstract partial class CRConnection
  {
    private ExecutionScope errorContext;
    private bool raisingError;
    private readonly CommandHandle commandHandle = new CommandHandle();

    /// <summary>What the connection's commands share while one runs on it.</summary>
    internal CommandHandle GetCommandDescriptor()
    {
      return commandHandle;
    }

    internal ExecutionScope GetErrorContext()
    {
      if (errorContext == null)
        errorContext = new ExecutionScope(this);
      return errorContext;
    }

    /// <summary>Whether the connection is telling its handlers of an error now.</summary>
    internal bool IsRaisingError()
    {
      return raisingError;
    }

    protected virtual void Reopen()
    {
      Close();
      Open();
    }

    protected virtual bool IsRetryable(Exception ex)
    {
      return false;
    }

    protected virtual void HandleFailure(Exception ex)
    {
    }

    /// <summary>
    /// The verdict on an error of the outermost step: a step that may be retried is, once a failure,
    /// after the connection is reopened (outside a transaction); otherwise the handlers hear of the
    /// failure and the step is aborted.
    /// </summary>
    internal ErrorAction a(object sender, ErrorScope scope, ErrorAction verdict, Exception e, ref int attempts, bool autocommit)
    {
      if (verdict == ErrorAction.Retry && attempts == 0 && !HasTransaction() && IsRetryable(e))
      {
        attempts++;
        Reopen();
        return ErrorAction.Retry;
      }
      if (verdict == ErrorAction.Retry && !raisingError)
      {
        raisingError = true;
        try
        {
          HandleFailure(e);
        }
        finally
        {
          raisingError = false;
        }
      }
      return ErrorAction.Abort;
    }
  }
}
