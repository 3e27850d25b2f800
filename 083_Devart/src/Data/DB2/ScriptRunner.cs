/*
 * Runs a script step for a DB2 command. If the command was prepared when the runner was built, and
 * is now a stored procedure or no longer prepared, its parameters are cleared and pending state
 * applied. DB2 errors are rethrown through Db2BulkException.Wrap.
 */
using IBM.Data.DB2;

namespace Devart.Data.DB2
{
  internal class ScriptRunner : ScriptRunnerBase
  {
    private bool prepareCommand = false;

    public ScriptRunner(Db2Command command)
      : base(command)
    {
      this.prepareCommand = command.IsPrepared;
    }

    protected override void ExecuteScript()
    {
      try
      {
        if (this.prepareCommand)
        {
          // DB2CommandBuilder2.PrepareCommand's body (its file is out: it needs QueryCommandBuilder and DB2DataAdapter).
          Db2Command command = GetCommand();
          if (command.CommandType == System.Data.CommandType.StoredProcedure || !command.IsPrepared)
          {
            command.GetParameterCollection().Clear();
            command.ApplyPendingState();
          }
        }
      }
      catch (DB2Exception ex)
      {
        throw Db2BulkException.Wrap(ex);
      }
    }
  }
}
