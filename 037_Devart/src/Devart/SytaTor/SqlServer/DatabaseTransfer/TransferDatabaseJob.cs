/*
 * Creates a SQL Server Agent job in msdb from a list of steps, runs it, and collects the job's and
 * each step's outcome and history message. Create builds one T-SQL script that adds the job
 * category if it is missing, then adds the job, each step, the start step and the job server
 * inside a transaction that rolls back on the first error or nonzero return code. Delete drops the
 * job by name. Start needs a successful Create. It records the job's previous last-run stamp,
 * starts the job, and polls sp_help_job until the job is idle with a new stamp or is suspended. It
 * then reads the step outcomes and the sysjobhistory rows from that run. Results are reported
 * through the status properties and the ExecutionProgress event, and Start resets the properties
 * first on every call.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Devart.Data.SqlServer;
using Devart.SytaTor.Data;
using Devart.Shell;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
    /// <summary>
    /// Each instance owns one agent job, and Create, Start and Delete all find that job by Name
    /// rather than by job id.
    /// </summary>
    internal sealed class TransferDatabaseJob
    {
        private IDataConnectionSupport connectionSupport;
        private IIocDependency<ISchemaObjectNameConverter> nameConverter;

        public TransferDatabaseJob(IDataConnectionSupport connectionSupport)
        {
            Guard.ArgumentNotNull(connectionSupport, "connectionSupport");
            this.connectionSupport = connectionSupport;
            // Only the data source part of the connection string is kept. The create script
            // registers the job on N'(local)' and does not use this value.
            ServerName = (new SqlConnectionStringBuilder(connectionSupport.ConnectionString)).DataSource;
            // The converter escapes the job name, step names, commands and proxy names before they
            // are placed inside quoted SQL literals.
            nameConverter = ServiceManager.GetContainer(connectionSupport.Provider).CreateDependency<ISchemaObjectNameConverter>();
            Steps = new JobStepCollection();

            // The new GUID gives every instance its own job name, so jobs created from different
            // instances do not collide in msdb.
            Name = string.Format("sytaTor Studio for SQL Server {0}", Guid.NewGuid());
            RunStatus = JobRunStatus.Unknown;
            ExecutionStatus = JobExecutionStatus.Idle;
        }

        public string Name { get; private set; }
        public string ServerName { get; private set; }
        public JobRunStatus RunStatus { get; private set; }
        public JobExecutionStatus ExecutionStatus { get; private set; }
        public string HistoryMessage { get; private set; }

        public JobStepCollection Steps { get; private set; }

        /// <summary>
        /// Set only after the create script runs without an exception. While it is false, Delete
        /// does nothing and Start throws.
        /// </summary>
        public bool Created { get; private set; }

        public event EventHandler<JobExecutionProgressEventArgs> ExecutionProgress;

        public void Create()
        {
            var scriptSqlText = new StringBuilder();
            // GO is a batch separator for tools and is not T-SQL, so the text is run through
            // CreateScript rather than as a single command.
            scriptSqlText.AppendLine(@"USE [msdb]
GO

BEGIN TRANSACTION
DECLARE @ReturnCode INT
SELECT @ReturnCode = 0

IF NOT EXISTS (SELECT name FROM msdb.dbo.syscategories WHERE name=N'[Uncategorized (Local)]' AND category_class=1)
BEGIN
  EXEC @ReturnCode = msdb.dbo.sp_add_category @class=N'JOB', @type=N'LOCAL', @name=N'[Uncategorized (Local)]'
  IF (@@ERROR <> 0 OR @ReturnCode <> 0) GOTO QuitWithRollback
END");
            // @jobId receives the new job's id. Every later sp_add_jobstep, sp_update_job and
            // sp_add_jobserver call uses it, which works because they all sit in the same batch
            // before the final GO.
            scriptSqlText.AppendFormat(@"DECLARE @jobId BINARY(16)
EXEC @ReturnCode =  msdb.dbo.sp_add_job @job_name=N'{0}', 
		@enabled=1, 
		@notify_level_eventlog=0, 
		@notify_level_email=0, 
		@notify_level_netsend=0, 
		@notify_level_page=0, 
		@delete_level=0, 
		@description=N'No description available.', 
		@category_name=N'[Uncategorized (Local)]', 
		@job_id = @jobId OUTPUT
IF (@@ERROR <> 0 OR @ReturnCode <> 0) GOTO QuitWithRollback", nameConverter.Value.DoubleStringQuote(Name));
            scriptSqlText.AppendLine();
            // Steps are added in collection order, and each step uses its own Identifier as its
            // step_id.
            for (int i = 0; i < Steps.Count; i++)
            {
                var step = Steps[i];
                // The target ids stay 0 unless the action is GoToStep, and in that case
                // OnSuccessStep or OnFailStep must be set. For example, a success action of
                // GoToStep pointing at step 3 emits the enum's int value and
                // @on_success_step_id=3.
                int onSuccessStepId = 0;
                if (step.SuccessAction == JobStepActions.GoToStep)
                    onSuccessStepId = step.OnSuccessStep.Identifier;
                int onFailStepId = 0;
                if (step.FailAction == JobStepActions.GoToStep)
                    onFailStepId = step.OnFailStep.Identifier;

                // SuccessAction and FailAction are cast straight to int, so their enum values must
                // equal msdb's action codes. step.Type is inserted as the subsystem name without
                // escaping.
                scriptSqlText.AppendFormat(
@"EXEC @ReturnCode = msdb.dbo.sp_add_jobstep @job_id=@jobId, @step_name=N'{0}', 
		@step_id={1}, 
		@cmdexec_success_code=0, 
		@on_success_action={2}, 
		@on_success_step_id={3}, 
		@on_fail_action={4}, 
		@on_fail_step_id={5}, 
		@retry_attempts=0, 
		@retry_interval=0, 
		@os_run_priority=0, 
    @subsystem=N'{6}', 
		@command=N'{7}',
		@flags=0",
                 nameConverter.Value.DoubleStringQuote(step.Name), step.Identifier, (int)step.SuccessAction, onSuccessStepId, (int)step.FailAction, onFailStepId, step.Type, nameConverter.Value.DoubleStringQuote(step.Command));

                // The proxy clause starts with a comma so that it extends the argument list of the
                // same sp_add_jobstep call.
                if (!string.IsNullOrEmpty(step.ProxyName))
                {
                    scriptSqlText
                        .Append(',')
                        .AppendLine().Append(@"@proxy_name=N'")
                        .Append(nameConverter.Value.DoubleStringQuote(step.ProxyName))
                        .Append('\'').AppendLine();
                }

                scriptSqlText.AppendFormat(@"IF (@@ERROR <> 0 OR @ReturnCode <> 0) GOTO QuitWithRollback");
                scriptSqlText.AppendLine();
            }

            // The job starts at the first step in the collection. Steps.First throws on an empty
            // collection, so Create needs at least one step. The QuitWithRollback label rolls back
            // only when a transaction is still open.
            scriptSqlText.AppendFormat(@"IF (@@ERROR <> 0 OR @ReturnCode <> 0) GOTO QuitWithRollback
EXEC @ReturnCode = msdb.dbo.sp_update_job @job_id = @jobId, @start_step_id = {0}
IF (@@ERROR <> 0 OR @ReturnCode <> 0) GOTO QuitWithRollback
EXEC @ReturnCode = msdb.dbo.sp_add_jobserver @job_id = @jobId, @server_name = N'(local)'
IF (@@ERROR <> 0 OR @ReturnCode <> 0) GOTO QuitWithRollback
COMMIT TRANSACTION
GOTO EndSave
QuitWithRollback:
    IF (@@TRANCOUNT > 0) ROLLBACK TRANSACTION
EndSave:

GO", Steps.First().Identifier);
            IDbConnectionExtension connection = null;
            try
            {
                connectionSupport.Open();
                var script = connectionSupport.CreateScript(scriptSqlText.ToString());
                // The connection is assigned to the local variable in the same statement, so the
                // finally block unlocks it only if it was actually obtained.
                script.Connection = connection = connectionSupport.LockIDbConnection(null);
                script.Execute();
            }
            catch (DbException ex)
            {
                // HistoryMessage is filled in before the rethrow so callers can read it. Created
                // stays false.
                HistoryMessage = new StringBuilder()
                    .AppendLine("An error occurred while creating this job.").Append(ex.Message)
                    .ToString();
                // Only a DbException is wrapped in a JobException. Any other exception propagates
                // unchanged.
                throw new JobException(ex.Message, ex);
            }
            finally
            {
                if (connection != null)
                    connectionSupport.UnlockIDbConnection(connection);
            }
            Created = true;
        }

        public void Delete()
        {
            // Calling Delete before Create, or a second time after a successful Delete, does
            // nothing.
            if (!Created)
                return;

            string scriptSqlAsMask = @"USE [msdb]
GO
EXEC sp_delete_job @job_name = N'{0}'
GO";
            IDbConnectionExtension connection = null;
            try
            {
                connectionSupport.Open();
                var script = connectionSupport.CreateScript(string.Format(scriptSqlAsMask, nameConverter.Value.DoubleStringQuote(Name)));
                script.Connection = connection = connectionSupport.LockIDbConnection(null);
                script.Execute();
                // If the script throws, the exception propagates and Created stays true, so Delete
                // can be called again.
                Created = false;
            }
            finally
            {
                if (connection != null)
                    connectionSupport.UnlockIDbConnection(connection);
            }
        }

        public void Start(string stepName = null)
        {
            if (!Created)
                throw new InvalidOperationException("The job was not created. Call 'Create' method.");

            // Step names are matched with an ordinal, case-sensitive comparison, both here and
            // when events report the chosen step.
            if (stepName != null && Steps.FirstOrDefault(s => s.Name.Equals(stepName, StringComparison.Ordinal)) == null)
                throw new InvalidOperationException(string.Format("The step with name '{0}' does't exist in this job.", stepName));

            // These resets mean that values left over from an earlier Start never mix with the
            // results of this run.
            RunStatus = JobRunStatus.Unknown;
            ExecutionStatus = JobExecutionStatus.Idle;
            HistoryMessage = null;
            // The cast to SqlConnection is required for the InfoMessage subscription below.
            var connection = (SqlConnection)connectionSupport.LockIDbConnection(null);
            try
            {
                // If the connection fails to open, the lock is released, StartFailed is reported
                // through the event, and the method returns without throwing.
                connection.Open();
            }
            catch (DbException ex)
            {
                connectionSupport.UnlockIDbConnection(connection);
                RunStatus = JobRunStatus.StartFailed;
                ExecutionStatus = JobExecutionStatus.Idle;
                OnExecutionProgress(new JobExecutionProgressEventArgs(JobRunStatus.StartFailed, stepName == null ? null : Steps.First(s => s.Name.Equals(stepName, StringComparison.Ordinal)), ex));
                return;
            }
            try
            {
                // sp_help_job with @job_aspect JOB returns one row describing the job. The same
                // command is reused for polling and later switched to STEPS.
                var command = connectionSupport.CreateCommand("msdb.dbo.sp_help_job");
                command.CommandType = CommandType.StoredProcedure;
                command.Connection = connection;
                var parameter = command.CreateParameter();
                parameter.ParameterName = "@job_name";
                parameter.DbType = DbType.String;
                parameter.Value = Name;
                command.Parameters.Add(parameter);
                parameter = command.CreateParameter();
                parameter.ParameterName = "@job_aspect";
                parameter.DbType = DbType.String;
                parameter.Value = "JOB";
                command.Parameters.Add(parameter);

                // This is the baseline stamp from before the start. It stays 0 and 0 if no row is
                // returned. A later change in either value shows that this run has finished.
                int last_run_date = 0, last_run_time = 0;
                IDataReader reader = null;
                try
                {
                    reader = command.ExecuteReader();
                    if (reader.Read())
                    {
                        int idIdx;
                        idIdx = reader.GetOrdinal("last_run_date");
                        int nexIdIdx = reader.GetOrdinal("last_run_time");
                        last_run_date = reader.GetInt32(idIdx);
                        last_run_time = reader.GetInt32(nexIdIdx);
                    }
                }
                catch (DbException ex)
                {
                    // A failure here stops Start before the job is started.
                    HistoryMessage = "An error occurred while detecting the last datetime of job run.";
                    RunStatus = JobRunStatus.StartFailed;
                    ExecutionStatus = JobExecutionStatus.Idle;
                    OnExecutionProgress(new JobExecutionProgressEventArgs(JobRunStatus.StartFailed, stepName == null ? null : Steps.First(s => s.Name.Equals(stepName, StringComparison.Ordinal)), ex));
                    return;
                }
                finally
                {
                    if (reader != null)
                        reader.Close();
                }

                var startCommand = connectionSupport.CreateCommand("msdb.dbo.sp_start_job");
                startCommand.Connection = connection;
                startCommand.CommandType = CommandType.StoredProcedure;

                parameter = startCommand.CreateParameter();
                parameter.ParameterName = "@job_name";
                parameter.DbType = DbType.String;
                parameter.Value = Name;
                startCommand.Parameters.Add(parameter);
                // When a step name is given, the job starts at that step instead of its configured
                // start step.
                if (!string.IsNullOrEmpty(stepName))
                {
                    parameter = startCommand.CreateParameter();
                    parameter.ParameterName = "@step_name";
                    parameter.DbType = DbType.String;
                    parameter.Value = stepName;
                    startCommand.Parameters.Add(parameter);
                }
                try
                {
                    // The handler is attached only while sp_start_job runs, so server messages
                    // from starting the job end up in HistoryMessage, with the last one winning.
                    // Later polls cannot overwrite it.
                    connection.InfoMessage += SqlConnectionOnInfoMessage;
                    startCommand.ExecuteScalar();
                }
                catch (DbException ex)
                {
                    RunStatus = JobRunStatus.StartFailed;
                    ExecutionStatus = JobExecutionStatus.Idle;
                    OnExecutionProgress(new JobExecutionProgressEventArgs(JobRunStatus.StartFailed, stepName == null ? null : Steps.First(s => s.Name.Equals(stepName, StringComparison.Ordinal)), ex));
                    return;
                }
                finally
                {
                    connection.InfoMessage -= SqlConnectionOnInfoMessage;
                }

                int? result = 1;
                // The return code is read from the command's parameter named @RETURN_VALUE after
                // the stored procedure has executed.
                int returnValueParameterIndex = startCommand.Parameters.IndexOf("@RETURN_VALUE");
                result = ((IDbDataParameter)startCommand.Parameters[returnValueParameterIndex]).Value as int?;
                // A missing return code or a value of 1 counts as a start failure. Any other value
                // counts as started.
                if (!result.HasValue || result.HasValue && result == 1)
                {
                    RunStatus = JobRunStatus.StartFailed;
                    ExecutionStatus = JobExecutionStatus.Idle;
                    OnExecutionProgress(new JobExecutionProgressEventArgs(JobRunStatus.StartFailed, stepName == null ? null : Steps.First(s => s.Name.Equals(stepName, StringComparison.Ordinal))));
                    return;
                }

                OnExecutionProgress(new JobExecutionProgressEventArgs(JobRunStatus.Started));

                // The loop has three outcomes. An idle job whose stamp has not changed has not yet
                // produced a result, so the loop sleeps one second and polls again. An idle job
                // with a new stamp has finished, so the loop sleeps 2.5 seconds and exits. A
                // suspended job also exits. The loop ends only on these conditions or on a
                // DbException.
                while (true)
                {
                    try
                    {
                        connection.Open();
                        reader = command.ExecuteReader();
                        if (reader.Read())
                        {
                            var idIdx = reader.GetOrdinal("current_execution_status");
                            // The server's current_execution_status is cast directly, so the enum
                            // values must match sp_help_job's codes.
                            ExecutionStatus = (JobExecutionStatus)reader.GetInt32(idIdx);
                            if (ExecutionStatus == JobExecutionStatus.Idle)
                            {
                                var numberIdx = reader.GetOrdinal("last_run_date");
                                var timeIdx = reader.GetOrdinal("last_run_time");
                                int last_run_date2 = reader.GetInt32(numberIdx);
                                int last_run_time2 = reader.GetInt32(timeIdx);
                                // For example, with a baseline of 0 and 0 and a job that has now
                                // run, any nonzero stamp differs from the baseline. The outcome is
                                // then read and the baseline becomes this run's stamp, which
                                // filters the step and history queries below.
                                if (last_run_date != last_run_date2 || last_run_time != last_run_time2)
                                {
                                    var outIdx = reader.GetOrdinal("last_run_outcome");
                                    RunStatus = (JobRunStatus)reader.GetInt32(outIdx);
                                    last_run_date = last_run_date2;
                                    last_run_time = last_run_time2;
                                }
                            }
                        }
                    }
                    catch (DbException ex)
                    {
                        // A polling failure returns immediately, so the step and history queries
                        // are skipped.
                        HistoryMessage = "An error occurred while detecting the status of job.";
                        RunStatus = JobRunStatus.NotDetected;
                        ExecutionStatus = JobExecutionStatus.Idle;
                        OnExecutionProgress(new JobExecutionProgressEventArgs(RunStatus, null, ex));
                        return;
                    }
                    finally
                    {
                        if (reader != null)
                            reader.Close();
                    }

                    if (ExecutionStatus == JobExecutionStatus.Idle)
                    {
                        if (RunStatus == JobRunStatus.Unknown)
                        {
                            System.Threading.Thread.Sleep(1000);
                            continue; // wait a little bit 
                        }

                        System.Threading.Thread.Sleep(2500);
                        break; // just executed
                    }

                    if (ExecutionStatus == JobExecutionStatus.Suspended)
                        break; // the step needs attention

                    System.Threading.Thread.Sleep(1000);
                }

                ((IDbDataParameter)command.Parameters["@job_aspect"]).Value = "STEPS";
                // Clearing the reader keeps the finally block from closing the reader left over
                // from the loop if ExecuteReader throws.
                reader = null;
                try
                {
                    connection.Open();
                    reader = command.ExecuteReader();
                    var idIdx = reader.GetOrdinal("step_id");
                    var outIdx = reader.GetOrdinal("last_run_outcome");
                    var runDateIdx = reader.GetOrdinal("last_run_date");
                    var runTimeIdx = reader.GetOrdinal("last_run_time");

                    while (reader.Read())
                    {
                        int date = reader.GetInt32(runDateIdx);
                        int time = reader.GetInt32(runTimeIdx);
                        // Rows stamped before this run's job stamp belong to earlier runs and are
                        // skipped. A row with the same date and an earlier time is skipped too.
                        if (date < last_run_date || (date == last_run_date && time < last_run_time))
                            continue;

                        var stepId = reader.GetInt32(idIdx);
                        JobStepStatus status = (JobStepStatus)reader.GetInt32(outIdx);
                        // Steps are matched by Identifier. Rows whose step_id matches no step are
                        // ignored.
                        for (int i = 0; i < Steps.Count; i++)
                        {
                            var step = Steps[i];
                            if (step.Identifier == stepId)
                            {
                                step.Status = status;
                                break;
                            }
                        }
                    }
                }
                catch (DbException ex)
                {
                    // Only steps still marked Unknown become NotDetected, so statuses read before
                    // the failure are kept.
                    string message = "An error occurred while detecting the status of steps.";
                    for (int i = 0; i < Steps.Count; i++)
                    {
                        var step = Steps[i];
                        if (step.Status == JobStepStatus.Unknown)
                        {
                            step.Status = JobStepStatus.NotDetected;
                            step.HistoryMessage = message;
                            step.Exception = ex;
                        }
                    }
                }
                finally
                {
                    if (reader != null)
                        reader.Close();
                }

                // Rows from this run are selected with the same date and time comparison as the
                // step filter. The stamps are integers and are formatted directly, while the job
                // name is escaped inside a quoted literal.
                var historyCommand = connectionSupport.CreateCommand(string.Format(@"SELECT step_id, [message] FROM msdb.dbo.sysjobhistory
WHERE job_id = (SELECT job_id
FROM msdb.dbo.sysjobs_view
WHERE name = '{0}')
AND (run_date > {1} OR (run_date = {1} AND run_time >= {2}))", nameConverter.Value.DoubleStringQuote(Name), last_run_date, last_run_time));
                historyCommand.Connection = connection;
                reader = null;
                try
                {
                    connection.Open();
                    reader = historyCommand.ExecuteReader();
                    int stepIdIdx = reader.GetOrdinal("step_id");
                    int messageIdx = reader.GetOrdinal("message");
                    while (reader.Read())
                    {
                        int stepId = reader.GetInt32(stepIdIdx);
                        string message = reader.GetString(messageIdx);
                        // In sysjobhistory, step_id 0 is the row for the job as a whole. A later
                        // row replaces an earlier message.
                        if (stepId == 0)
                        {
                            HistoryMessage = message;
                        }
                        else
                        {
                            for (int i = 0; i < Steps.Count; i++)
                            {
                                var step = Steps[i];
                                if (step.Identifier == stepId)
                                {
                                    step.HistoryMessage = message;
                                    OnExecutionProgress(new JobExecutionProgressEventArgs(RunStatus, step));
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (DbException ex)
                {
                    string message = "An error occurred while getting the history message of steps.";
                    for (int i = 0; i < Steps.Count; i++)
                    {
                        var step = Steps[i];
                        // After a failure, a step that got a status but no message receives the
                        // generic message, and one event is raised for it.
                        if (step.Status != JobStepStatus.Unknown && step.HistoryMessage == null)
                        {
                            step.HistoryMessage = message;
                            OnExecutionProgress(new JobExecutionProgressEventArgs(RunStatus, step, ex));
                        }
                    }
                }
                finally
                {
                    if (reader != null)
                        reader.Close();
                    // This final event carries only the overall RunStatus and is raised even if
                    // the history query failed.
                    OnExecutionProgress(new JobExecutionProgressEventArgs(RunStatus));
                }
            }
            finally
            {
                // The early returns inside this try also pass through here, so the connection lock
                // is released on every path that obtained it.
                if (connection != null)
                    connectionSupport.UnlockIDbConnection(connection);
            }
        }

        private void SqlConnectionOnInfoMessage(object sender, SqlInfoMessageEventArgs e)
        {
            HistoryMessage = e.Message;
        }

        /// <summary>
        /// Handlers run synchronously on the thread that called Start, between the polling sleeps.
        /// </summary>
        private void OnExecutionProgress(JobExecutionProgressEventArgs e)
        {
            if (ExecutionProgress != null)
                ExecutionProgress(this, e);
        }
    }
}
