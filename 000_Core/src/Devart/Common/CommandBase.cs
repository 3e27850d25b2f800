using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>A provider's command on a CoreConnection (PgSqlCommand derives from it).</summary>
  internal abstract class CommandBase : DbCommand
  {
    protected abstract void OnExecuteStarted();

    protected abstract IDisposable BeginExecuteCore(bool referencable, int firstResult, int maxResults);

    protected abstract void OnExecuteFinished();

    protected abstract void OnReaderReady(DbDataReader reader);

    protected abstract DbDataReader ExecuteReaderCore(CommandBehavior behavior, IDisposable queueItem, int firstResult, int maxResults);

    protected abstract void ClearParameterState();

    protected abstract CommandHandle GetCommandHandle();

    protected abstract string BuildFunctionCallText(string text);

    protected abstract void DeriveParametersFromFunction(string text);

    protected abstract void OnReset();

    protected abstract void ResolveParameters(string text);

    protected abstract string GetCommandText();
  }
}
