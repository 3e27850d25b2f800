/*
 * Drives the detach-database UI. It builds one DetachDatabaseInfo row per selected database, shows
 * the rows in a DetachDatabaseView, and checks open connections on a BackgroundWorker while the
 * view waits. Executing turns each pending row into a DetachDatabaseScriptGenerator run through a
 * MultiActionExecutor. The executor's Started, Executed and Done events then move each row's
 * Status forward and refresh the grid. The view, the worker and the executor all share the same
 * row list, and the View property must be read before ExecuteActions or GetScript, because both
 * use the view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Devart.SytaTor.Controls;
using Devart.SytaTor.SqlServer.DetachDatabase;
using Devart.Shell;
using Devart.Shell.Controls;

namespace Devart.SytaTor.SqlServer.DetachDatabase
{
    internal class DetachDatabasePresenter : DatabaseActionPresenter
    {
        private IEnumerable<IDatabase> databases;
        private ISchemaObjectNameConverter nameConverter;
        private BackgroundWorker activeConnectionBgWorker;
        private MultiActionExecutor actionExecutor;
        /// <summary>
        /// Set by the first ExecuteActions call and not cleared anywhere in this class. Once it is
        /// true, toggling DropConnections no longer changes a row's status.
        /// </summary>
        private bool actionExecutorStarted;
        private DetachDatabaseView view;

        public DetachDatabasePresenter(IEnumerable<IDatabase> databaseNodes)
        {
            Guard.ArgumentNotNull(databaseNodes, "databaseNodes");
            databases = databaseNodes;

            // The SQL provider's container supplies the name converter, and it is also handed to
            // the executor.
            var container = ServiceManager.Container[Constants.SqlProviderId];

            nameConverter = container.Resolve<ISchemaObjectNameConverter>();
            actionExecutor = new MultiActionExecutor(container);
            actionExecutor.Started += actionExecutor_Started;
            actionExecutor.Executed += actionExecutor_Executed;
            actionExecutor.Done += actionExecutor_Done;

            activeConnectionBgWorker = new BackgroundWorker();
            activeConnectionBgWorker.DoWork += activeConnectionBgWorker_DoWork;
            activeConnectionBgWorker.RunWorkerCompleted += activeConnectionBgWorker_RunWorkerCompleted;
        }

        public override Control View
        {
            get
            {
                // The view is built only once; every later read returns the same instance.
                if (view != null)
                    return view;

                // Subscribing to each row lets a checkbox edit in the grid update that row's
                // status through detachDatabaseInfo_DropConnectionsChanged.
                var dbInfo = new List<DetachDatabaseInfo>();
                foreach (var database in databases)
                {
                    var detachDatabaseInfo = new DetachDatabaseInfo();
                    detachDatabaseInfo.Name = database.Name;
                    detachDatabaseInfo.DropConnectionsChanged += detachDatabaseInfo_DropConnectionsChanged;
                    dbInfo.Add(detachDatabaseInfo);
                }
                // An empty selection is rejected before any view or background work is created.
                if (dbInfo.Count == 0)
                    throw new InvalidOperationException("The name of databases must be specified.");
                OnModified(true);

                view = new DetachDatabaseView();
                view.ViewModel = dbInfo;
                // The worker writes counts and statuses into the same list the grid shows. The
                // grid displays them once RunWorkerCompleted refreshes it.
                activeConnectionBgWorker.RunWorkerAsync(dbInfo);
                view.BeginWaiting();
                return view;
            }
        }

        private void detachDatabaseInfo_DropConnectionsChanged(object sender, EventArgs e)
        {
            // After execution starts, the executor owns the row statuses, so a checkbox change
            // must not overwrite Processing, Executing or Success.
            if (actionExecutorStarted)
                return;
            var info = (DetachDatabaseInfo) sender;
            // Only rows with open sessions change. On a row with, say, 3 sessions, ticking
            // DropConnections sets Unknown and unticking it sets Error. Rows with 0 sessions keep
            // their status.
            if (info.DropConnections && info.OpenedConnectionsCount > 0)
                info.Status = OperationStatus.Unknown;
            else if (!info.DropConnections && info.OpenedConnectionsCount > 0)
                info.Status = OperationStatus.Error;
        }

        public override void ExecuteActions()
        {
            // A second call while detaches are still running is ignored.
            if (actionExecutor.IsRunning) return;
            base.ExecuteActions();

            actionExecutorStarted = true;
            var items = view.ViewModel;
            ICollection<IScriptGenerator> generators = new List<IScriptGenerator>();
            // Only Unknown or Error rows are queued, so a repeat call retries failed rows and
            // skips Success ones. Each queued row is set to Processing before the executor starts,
            // so the grid shows it as pending.
            foreach (var info in items)
            {
                if (info.Status == OperationStatus.Unknown || info.Status == OperationStatus.Error)
                {
                    info.Status = OperationStatus.Processing;
                    generators.Add(new DetachDatabaseScriptGenerator(info));
                }
            }
            if (generators.Count > 0)
            {
                view.Refresh();
                // Row deletion stays off until actionExecutor_Executed sees every row as Success
                // or Error.
                view.AllowDeleteRows = false;
                actionExecutor.Execute(generators, ConnectionSupport);
            }
        }

        public override void CancelAction()
        {
            // Cancel is forwarded only while the executor is running; otherwise the call does
            // nothing.
            if (actionExecutor.IsRunning)
                actionExecutor.Cancel();
        }

        public override string GetScript()
        {
            // The preview covers every row regardless of status and uses the current option
            // values. Generate throws for a row whose name is empty.
            if (view.ViewModel == null || view.ViewModel.Count() == 0) return string.Empty;
            var scriptBuilder = new StringBuilder();
            foreach (var databaseInfo in view.ViewModel)
            {
                var generator = new DetachDatabaseScriptGenerator(databaseInfo);
                scriptBuilder.AppendLine(generator.Generate(null));
            }
            // AppendLine leaves one Environment.NewLine after the last script, and this step
            // strips it. With two rows the result is script1, one newline, then script2.
            scriptBuilder.Remove(scriptBuilder.Length - Environment.NewLine.Length, Environment.NewLine.Length);
            return scriptBuilder.ToString();
        }

        protected override bool CanExecuteAction()
        {
            // Always allowed, because ExecuteActions itself chooses which rows to run.
            return true;
        }

        #region Active connections

        private void activeConnectionBgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs off the UI thread on the list that View passed to RunWorkerAsync.
            DetachDatabaseInfoProvider.CheckActiveConnections((List<DetachDatabaseInfo>) e.Argument, ConnectionSupport);
        }

        private void activeConnectionBgWorker_RunWorkerCompleted(object sender,
                                                                 RunWorkerCompletedEventArgs e)
        {
            // The view may have been closed while the query ran, so nothing touches it once it is
            // disposing or disposed.
            if (view.Disposing || view.IsDisposed)
                return;
            view.EndWaiting();

            if (e.Cancelled)
                return;
            // CheckActiveConnections ignores failures inside its query call, so e.Error carries
            // only exceptions raised outside that try block.
            if (e.Error == null)
                view.Refresh();
            else
                ServiceManager.Messages.ShowError(view.ParentForm, e.Error);
        }

        #endregion

        #region IActionExecutor implementation

        /// <summary>
        /// Each generator carries its row, so the executor's result leads back to the
        /// DetachDatabaseInfo to update. The cast holds because ExecuteActions queues only
        /// DetachDatabaseScriptGenerator instances.
        /// </summary>
        private void actionExecutor_Started(object sender, EventArgs<MultiActionResult> e)
        {
            ((DetachDatabaseScriptGenerator) e.Value.ScriptGenerator).DatabaseInfo.Status = OperationStatus.Executing;
            view.Refresh();
        }

        private void actionExecutor_Executed(object sender, EventArgs<MultiActionResult> e)
        {
            var info = ((DetachDatabaseScriptGenerator) e.Value.ScriptGenerator).DatabaseInfo;
            if (e.Value.Exception == null)
            {
                info.Status = OperationStatus.Success;
                // After a successful detach, the connection's object tree is refreshed so it
                // reflects the change; this is skipped when there is no data connection.
                if (ConnectionSupport.DataConnection != null)
                    ConnectionSupport.DataConnection.NestedHierarchy.StartRefresh(null);
            }
            else
            {
                info.Status = OperationStatus.Error;
                // This message is what the Status cell's tooltip shows for Error rows.
                info.ErrorMessage = e.Value.Exception.Message;
            }
            view.Refresh();

            // Deletion is turned back on only when every row is either Success or Error.
            if (view.ViewModel.All(delegate(DetachDatabaseInfo item)
            {
                return item.Status == OperationStatus.Success ||
                       item.Status == OperationStatus.Error;
            }))
                view.AllowDeleteRows = true;
        }

        private void actionExecutor_Done(object sender, EventArgs
                                                             e)
        {
            // false is passed whatever the individual row results were.
            OnExecutionDone(false);
        }

        #endregion
    }
}
