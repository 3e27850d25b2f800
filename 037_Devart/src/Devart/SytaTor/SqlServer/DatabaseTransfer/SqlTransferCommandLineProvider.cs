/*
 * Runs the transfer-database command from the command line. ReadOption sends each option to an
 * OptionsReader, and CheckForRequiredOptions names the first missing one. DoWorkInternal then
 * starts a TransferDatabaseTask on a BackgroundWorker and returns at once. Task errors are
 * answered from the chosen error-handling mode. Handlers attached in BeforeDoWork and
 * worker_DoWork are removed in worker_RunWorkerCompleted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Devart.SytaTor;
using Devart.Shell;
using System.Windows.Forms;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
    internal class SqlTransferCommandLineProvider : BaseCommandLineProvider
    {
        private OptionsReader optionsReader;

        private BackgroundWorker worker;

        private TransferDatabaseTask task;

        public SqlTransferCommandLineProvider(Guid providerId)
            : base()
        {
            optionsReader = new OptionsReader();
        }

        /// <summary>
        /// Refuses to start while a previous worker is still busy. Otherwise it creates a fresh
        /// worker with both handlers attached; they are detached when that run completes.
        /// </summary>
        protected override void BeforeDoWork(ICommandLine commandLine)
        {
            if (worker != null && worker.IsBusy)
            {
                throw new InvalidOperationException("The transfer database task is running.");
            }

            worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += worker_RunWorkerCompleted;
        }

        protected override bool DoWorkInternal(ICommandLine commandLine)
        {
            TransferDatabasesInfo info = this.optionsReader.TransferDatabasesInfo;
            // RunWorkerAsync returns immediately, so true is returned before the transfer has
            // finished.
            worker.RunWorkerAsync(info);

            return true;
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Kept in a field so the error handler and the completion handler can unsubscribe from
            // it.
            task = new TransferDatabaseTask((TransferDatabasesInfo)e.Argument);
            task.ExecutionProgress += transferDatabaseTask_ExecutionProgress;
            task.ErrorOccured += task_ErrorOccured;
            e.Result = task;
            task.Run();
        }

        private void transferDatabaseTask_ExecutionProgress(object sender, TaskExecutionProgressEventArgs e)
        {
            ((ISynchronizeInvoke)ServiceManager.AsyncOperations.Target).Invoke(new MethodInvoker(() => { }), null);
        }

        private void task_ErrorOccured(object sender, TaskErrorOccurredEventArgs e)
        {
            // Normal throws, but CheckForRequiredOptions turns Normal into Ignore. Ignore answers
            // every error with Continue. Abort answers with Abort and unsubscribes, so later
            // errors from the task no longer reach this handler.
            switch (this.optionsReader.TransferDatabasesInfo.ErrorHandling.HandlingType)
            {
                case ErrorHandlingMode.Normal:
                    throw new NotSupportedException();
                case ErrorHandlingMode.Ignore:
                    e.UserAction = ErrorAction.Continue;
                    break;
                case ErrorHandlingMode.Abort:
                    e.UserAction = ErrorAction.Abort;
                    task.ErrorOccured -= task_ErrorOccured;
                    break;
            }
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Removes the handlers and disposes this worker; the next run creates a new one in
            // BeforeDoWork.
            worker.DoWork -= worker_DoWork;
            worker.RunWorkerCompleted -= worker_RunWorkerCompleted;
            worker.Dispose();

            task.ExecutionProgress -= transferDatabaseTask_ExecutionProgress;
            task.ErrorOccured -= task_ErrorOccured;

            // The command has already returned, so a failure of the run is reported on the console.
            if (e.Error != null)
            {
                WriteMessage(e.Error.Message);
            }
        }

        #region ICommandLineProvider members

        public override IDictionary<string, string> GetArgumentsDescription()
        {
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// Returns the name of the first missing required option in this order: source, target,
        /// database, then sharedfolder. It returns null when everything is present. A shared folder
        /// is required only when the two connections are not on the same server. As a side effect,
        /// Normal error handling becomes Ignore.
        /// </summary>
        protected override string CheckForRequiredOptions(string argument)
        {
            TransferDatabasesInfo info = this.optionsReader.TransferDatabasesInfo;

            if (info.SourceConnection == null)
            {
                return OptionsReader.Source;
            }

            if (info.TargetConnection == null)
            {
                return OptionsReader.Target;
            }

            if (info.Databases.Count == 0)
            {
                return OptionsReader.Database;
            }

            if (!info.HasSharedFolder && !TransferWizard.CheckIsSameServer(info.SourceConnection, info.TargetConnection))
            {
                return OptionsReader.SharedFolder;
            }

            if (info.ErrorHandling.HandlingType == ErrorHandlingMode.Normal)
            {
                info.ErrorHandling.HandlingType = ErrorHandlingMode.Ignore;
            }

            return null;
        }

        /// <summary>
        /// Options are accepted only for the transferdatabase argument, and are tried against the
        /// reader's matchers in a fixed order; an unmatched name throws.
        /// </summary>
        protected override void ReadOption(string argument, ICommandLineOption option)
        {
            if (argument == "transferdatabase")
            {
                if (OptionsReader.CanReadConnectionSupport(option))
                {
                    optionsReader.ReadDataConnectionSupport(option);
                }
                else if (OptionsReader.CanReadDatabaseOperations(option))
                {
                    optionsReader.ReadDatabaseOperationInfo(option);
                }
                else if (OptionsReader.CanReadErrorHandling(option))
                {
                    optionsReader.ReadErrorHandling(option);
                }
                else if (OptionsReader.CanReadSharedFolder(option))
                {
                    optionsReader.ReadSharedFolder(option);
                }
                else if (OptionsReader.CanReadCopyLigins(option))
                {
                    optionsReader.ReadCopyLogins(option);
                }
                else if (OptionsReader.CanReadProjectFile(option))
                {
                    optionsReader.ReadProjectFile(option);
                }
                else if (OptionsReader.CanReadProxyInfo(option))
                {
                    optionsReader.ReadProxyInfo(option);
                }
                else
                {
                    throw new CommandLineUsageException(String.Format(CultureInfo.CurrentCulture, ErrorsRes.CmdLineUnknownSwitch, option.Name));
                }
            }
            else
            {
                throw new CommandLineUsageException(String.Format(CultureInfo.CurrentCulture, ErrorsRes.CmdLineUnknownSwitch, option.Name));
            }
        }

        #endregion
    }
}
