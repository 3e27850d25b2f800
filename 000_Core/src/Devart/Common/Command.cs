using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// The cloud providers' command base (080 Devart.Data.CommandBase derives from it): DBCommand under the names the
  /// cloud side gives its steps. PrepareStatement prepares the statement (CreateExecutionHandle), ExecuteReaderCore
  /// runs it (CreateReader), GetStoredProcedureText/DescribeStoredProcedure build and read a procedure call,
  /// ParseParameters finds the parameters in the text, Register/UnregisterCommand and RegisterReader tell the
  /// connection; the parameter check is binding by name.
  /// </summary>
  internal abstract class Command : DBCommand
  {
    private const int DefaultCommandTimeout = 30;

    protected abstract IDisposable PrepareStatement(bool prepare, int startRecord, int maxRecords);

    protected abstract DbDataReader ExecuteReaderCore(CommandBehavior behavior, IDisposable state, int startRecord, int maxRecords);

    protected abstract string GetStoredProcedureText(string name);

    protected abstract void DescribeStoredProcedure(string name);

    protected virtual void ParseParameters(string text)
    {
    }

    protected virtual void RegisterCommand()
    {
    }

    protected virtual void UnregisterCommand()
    {
    }

    protected virtual void RegisterReader(DbDataReader reader)
    {
    }

    /// <summary>Removes the parameters the command holds (before they are found in the text again).</summary>
    protected virtual void ClearParameters()
    {
      Parameters.Clear();
    }

    /// <summary>
    /// A cloud command runs its requests on the caller's thread to the end; there is no statement running on
    /// the server that another thread could stop, so nothing is cancelled.
    /// </summary>
    public override void Cancel()
    {
    }

    public virtual void ResetCommandTimeout()
    {
      CommandTimeout = DefaultCommandTimeout;
    }

    protected virtual bool ShouldSerializeCommandTimeout()
    {
      return CommandTimeout != DefaultCommandTimeout;
    }

    public bool GetParameterCheck()
    {
      return BindByName;
    }

    public void SetParameterCheck(bool value)
    {
      BindByName = value;
    }

    public new bool IsPrepared()
    {
      return base.IsPrepared;
    }

    /// <summary>The text that is executed for the current command type.</summary>
    public string GetCommandText()
    {
      return GetExecutionText();
    }

    private bool reinitializing;

    /// <summary>True while the command is being reinitialized: its parameters are not rebuilt again meanwhile.</summary>
    public bool IsParametersLocked()
    {
      return reinitializing;
    }

    public void SetReinitializing(bool value)
    {
      reinitializing = value;
    }

    /// <summary>Forgets the prepared state: the text is parsed again on the next execution.</summary>
    protected void ResetState()
    {
      OnParametersChanged();
    }

    /// <summary>Forgets the parameters bound for the current connection (before the command moves to another).</summary>
    protected void UnprepareParameters()
    {
      OnConnectionChange();
    }

    protected sealed override IDisposable CreateExecutionHandle(bool scroll, int firstRecord, int maxRecords)
    {
      return new KeptStatement(this, PrepareStatement(scroll, firstRecord, maxRecords));
    }

    protected sealed override DbDataReader CreateReader(CommandBehavior behavior, IDisposable executor, int firstRecord, int maxRecords)
    {
      return ExecuteReaderCore(behavior, ((KeptStatement)executor).Statement, firstRecord, maxRecords);
    }

    // The executed statement whose reader may still read from it (a temp-table select's local tables); it is
    // released when the command runs again or is disposed.
    private IDisposable lastStatement;

    private void KeepStatement(IDisposable statement)
    {
      if (lastStatement != null && lastStatement != statement)
        lastStatement.Dispose();
      lastStatement = statement;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        KeepStatement(null);
      base.Dispose(disposing);
    }

    /// <summary>The handle DBCommand disposes once the reader is made: it hands the statement back to the command.</summary>
    private sealed class KeptStatement : IDisposable
    {
      private readonly Command command;

      public KeptStatement(Command command, IDisposable statement)
      {
        this.command = command;
        Statement = statement;
      }

      public IDisposable Statement { get; private set; }

      public void Dispose()
      {
        command.KeepStatement(Statement);
      }
    }

    protected sealed override string BuildStoredProcedure(string name)
    {
      return GetStoredProcedureText(name);
    }

    protected sealed override void PrepareStoredProcedure(string name)
    {
      DescribeStoredProcedure(name);
    }

    protected sealed override void ApplyCommandText(string text)
    {
      ParseParameters(text);
    }

    protected sealed override void BeginStatement()
    {
      RegisterCommand();
    }

    protected sealed override void EndStatement()
    {
      UnregisterCommand();
    }

    protected sealed override void ApplyReader(DbDataReader reader)
    {
      RegisterReader(reader);
    }
  }
}
