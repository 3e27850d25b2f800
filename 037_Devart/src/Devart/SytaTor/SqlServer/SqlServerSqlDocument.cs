/*
 * A SQL document for SQL Server that adds its own execution options, a profiling layout and a
 * live-statistics monitor to the shared SQL document. The options and both mode flags are written
 * to and read from the design XML. Turning live statistics on subscribes the document to four
 * profiler monitor events. Each event is passed through ServiceManager.SyncInvoke to a method that
 * creates, fills and activates the "Profiler" view. Files with a .sqlplan extension open as a
 * read-only plan in that view, and any other file loads through the base class.
 */
namespace Devart.SytaTor.SqlServer
{
    using System;
    using System.IO;
    using System.Text;
    using System.Linq;
    using System.Xml;
    using System.Globalization;
    using System.Collections.Generic;
    using Devart.Data;
    using Devart.Shell;
    using Devart.Shell.Common;
    using Devart.Shell.Controls;
    using Devart.Shell.Options;
    using Devart.Shell.LanguageService;
    using Devart.SytaTor.LanguageService;
    using Devart.SytaTor.Controls;
    using Devart.SytaTor.DbObjects;
    using Devart.SytaTor.DbObjects.SqlServer;
    using System.ComponentModel;
    using Devart.SytaTor.SqlServer.Profiler;

    public class SqlServerSqlDocument : Devart.SytaTor.SqlDocument
    {
        /// <summary>
        /// Stays null until the user edits the options or the design file has an options element.
        /// While it is null, no options element is saved and the executor gets null options.
        /// </summary>
        SqlServerQueryExecOptionGroup executeOptions;

        const string QueryExecOpitonsTag = "QueryExecutionOptions";
        const string ProfileMode = "ProfilingMode";
        const string LiveProfileMode = "LiveProfilingMode";

        /// <summary>
        /// Kept equal to the profiler's LiveStatisticsEnabled. While it is true the document is
        /// subscribed to the profiler's four monitor events.
        /// </summary>
        bool liveStatisticsEnabled;

        public SqlServerSqlDocument(IIocContainer container, string fileName, string initialView, Encoding encoding, IHierarchy hierarchy, INode item)
            : base(container, fileName, initialView, encoding, hierarchy, item)
        {
        }

        public override void NavigateToError(IError error)
        {
            // Message-category entries have no source position to go to, so they are skipped.
            if (error.Category == ErrorCategory.Message)
                return;
            base.NavigateToError(error);
        }

        public override void Load(string moniker)
        {
            // The extension is compared without regard to case. If the plan cannot be loaded, the
            // file falls through to the ordinary text load.
            if (string.Compare(Path.GetExtension(moniker), ".SQLPLAN", true) == 0)
                if (LoadSqlPlan(moniker))
                    return;
            base.Load(moniker);
        }

        #region Command mechanism (register and handler methods)
        protected override void RegisterCommandHandlers()
        {
            base.RegisterCommandHandlers();
            RegisterCommandHandlers("ExecutionOptions", CommandContext.DocumentContext, ExecutionOptions_Invoke, ExecutionOptions_Update);

            RegisterCommandHandlers("LiveProfileMode", CommandContext.DocumentContext, LiveProfileMode_Invoke, LiveProfileMode_Update);
        }

        protected override void PrepareSqlExecutor(ICodeEditor codeEditor)
        {
            base.PrepareSqlExecutor(codeEditor);
            // Only an MsSqlExecutor receives the document options. This runs after the base
            // preparation, which sets SqlExecutor.
            MsSqlExecutor executor = SqlExecutor as MsSqlExecutor;
            if (executor != null)
                executor.QueryExecuteOptions = executeOptions;
        }

        protected override bool NeedSaveDesignFile()
        {
            // Document-level options on their own are enough to make the design file worth saving.
            return base.NeedSaveDesignFile() || (executeOptions != null);
        }

        protected override string GetProgressText()
        {
            // With live statistics on, the text carries the plan's progress, formatted to one
            // decimal place: a progress of 0.425 gives the executing text followed by "42.5 %" in
            // the current culture's percent format. Without a created control or a known progress,
            // only the plain text is returned.
            if (liveStatisticsEnabled && Views.Count > 0)
            {
                MsSqlProfilerControl control = (MsSqlProfilerControl)Views["Profiler"].Control;
                if (control == null)
                    return SR.SqlDocument_Executing;

                double? progress = control.GetProgressOfPlanExecution();
                if (progress == null)
                    return SR.SqlDocument_Executing;
                else
                    return String.Format("{0} {1:P1}", SR.SqlDocument_Executing, progress);
            }
            return SR.SqlDocument_Executing;
        }

        protected override int GetCodeViewHeightInPercent(int currentHeight)
        {
            // In profiling mode the code view takes 20 percent of the height, leaving the rest to
            // the profiler.
            return IsInProfilingMode ? 20 : base.GetCodeViewHeightInPercent(currentHeight);
        }

        protected override void OnConnectionSupportStateChange()
        {
            base.OnConnectionSupportStateChange();

            //Update command (if a new state disallows using an alive monitor, we need disable this command)
            ServiceManager.Commands.UpdateCommand("LiveProfileMode", CommandContext.DocumentContext, null);
        }

        protected override void OnConnectionChanged(IDataConnectionSupport oldConnection)
        {
            base.OnConnectionChanged(oldConnection);

            // A new connection turns live statistics off, detaches the monitor handlers and
            // reports the profiling change.
            if (liveStatisticsEnabled)
            {
                MsSqlProfiler profiler = (MsSqlProfiler)Profiler;
                profiler.LiveStatisticsEnabled = liveStatisticsEnabled = false;
                UnsubscribeFromEventOfProfiler(profiler);
                OnProfilingChanged();
            }
        }

        protected override bool CanStartProfiling()
        {
            // Live statistics alone allow profiling to start, even when the base class would not.
            return base.CanStartProfiling() || liveStatisticsEnabled;
        }

        void LiveProfileMode_Update(ICommand command, ref CommandStatus status, object instance)
        {
            // The command is unchecked and disabled when there is no connection or the monitor
            // cannot run on that server. Otherwise it can be switched on at any time, switched off
            // only once the current operation is done, and never changed while the document is
            // being debugged.
            if (ConnectionSupport == null || !MsSqlProfilerMonitor.CanRun(ConnectionSupport.ServerInformation))
                command.Enabled = command.Checked = false;
            else
            {
                command.Enabled = (!liveStatisticsEnabled || IsOperationDone()) && !Devart.SytaTor.ConnectedDocument.IsDocumentDebugging(this.Moniker);
                command.Checked = liveStatisticsEnabled;
            }
            status = CommandStatus.Break;
        }

        void LiveProfileMode_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            MsSqlProfiler profiler = (MsSqlProfiler)Profiler;
            // The flag and the profiler setting flip together. Subscribing only on the on path and
            // unsubscribing on the off path keeps exactly one set of handlers attached.
            profiler.LiveStatisticsEnabled = liveStatisticsEnabled = !liveStatisticsEnabled;
            if (liveStatisticsEnabled)
                SubscribeToEventOfProfiler(profiler);
            else
                UnsubscribeFromEventOfProfiler(profiler);

            OnProfilingChanged();
            status = CommandStatus.Break;
        }
        
        void UnsubscribeFromEventOfProfiler(MsSqlProfiler profiler)
        {
            profiler.MonitorStarted -= Profiler_MonitorStarted;
            profiler.MonitorProgress -= Profiler_MonitorProgress;
            profiler.MonitorCompleted -= Profiler_MonitorCompleted;
            profiler.MonitorCanceled -= Profiler_MonitorCanceled;
        }

        void SubscribeToEventOfProfiler(MsSqlProfiler profiler)
        {
            profiler.MonitorStarted += Profiler_MonitorStarted;
            profiler.MonitorProgress += Profiler_MonitorProgress;
            profiler.MonitorCompleted += Profiler_MonitorCompleted;
            profiler.MonitorCanceled += Profiler_MonitorCanceled;
        }

        /// <summary>
        /// All four handlers only forward their arguments through ServiceManager.SyncInvoke,
        /// because the On methods create and change view controls.
        /// </summary>
        void Profiler_MonitorStarted(object sender, MonitorEventArgs e)
        {
            ServiceManager.SyncInvoke.Invoke(new Action<MonitorEventArgs>(OnMonitorStarted), new object[] { e });
        }

        void Profiler_MonitorProgress(object sender, EventArgs<ProfilerMonitorInfo> e)
        {
            ServiceManager.SyncInvoke.Invoke(new Action<ProfilerMonitorInfo>(OnMonitorProgress), new object[] { e.Value });
        }

        void Profiler_MonitorCompleted(object sender, MonitorEventArgs e)
        {
            ServiceManager.SyncInvoke.Invoke(new Action<MonitorEventArgs>(OnMonitorCompleted), new object[] { e });
        }

        void Profiler_MonitorCanceled(object sender, MonitorEventArgs e)
        {
            ServiceManager.SyncInvoke.Invoke(new Action<MonitorEventArgs>(OnMonitorCanceled), new object[] { e });
        }

        void OnMonitorStarted(MonitorEventArgs e)
        {
            // The view control is created first, because the cast below needs it to exist. A
            // missing NewHistoryItem shows the live item alone, and otherwise the live item is
            // updated with the new one.
            CreateViewControl(Views["Profiler"]);
            MsSqlProfilerControl profilerControl = (MsSqlProfilerControl)Views["Profiler"].Control;
            if (e.NewHistoryItem == null)
            {
                profilerControl.ShowLiveHistoryItem(e.LiveHistoryItem);
            }
            else
            {
                profilerControl.UpdateLiveHistoryItem(e.LiveHistoryItem, e.NewHistoryItem);
            }
            this.OpenView(Views["Profiler"]);
            // The profiler view is made active unless the user is in the Code view, so the editor
            // keeps focus.
            if (!String.Equals(this.Window.ActiveView.Name, "Code"))
                this.Window.ActiveView = Views["Profiler"];
        }

        void OnMonitorProgress(ProfilerMonitorInfo monitorInfo)
        {
            IDocumentView view = Views["Profiler"];
            // Progress can arrive before the profiler view or its control exists, and is then
            // dropped.
            if (view == null || view.Control == null)
                return;

            MsSqlProfilerControl profilerControl = (MsSqlProfilerControl)view.Control;
            profilerControl.UpdateLiveStatistics(monitorInfo);
        }

        void OnMonitorCompleted(MonitorEventArgs e)
        {
            CreateViewControl(Views["Profiler"]);
            MsSqlProfilerControl profilerControl = (MsSqlProfilerControl)Views["Profiler"].Control;
            if (e.NewHistoryItem == null)
            {
                profilerControl.ShowLiveHistoryItem(e.LiveHistoryItem);
            }
            else
            {
                profilerControl.UpdateLiveHistoryItem(e.LiveHistoryItem, e.NewHistoryItem);
            }
            this.OpenView(Views["Profiler"]);
            if (!String.Equals(this.Window.ActiveView.Name, "Code"))
                this.Window.ActiveView = Views["Profiler"];
        }

        void OnMonitorCanceled(MonitorEventArgs e)
        {
            CreateViewControl(Views["Profiler"]);
            MsSqlProfilerControl profilerControl = (MsSqlProfilerControl)Views["Profiler"].Control;
            // Unlike start and completion, cancellation always updates with both items, even when
            // NewHistoryItem is null.
            profilerControl.UpdateLiveHistoryItem(e.LiveHistoryItem, e.NewHistoryItem);
            this.OpenView(Views["Profiler"]);
            if (!String.Equals(this.Window.ActiveView.Name, "Code"))
                this.Window.ActiveView = Views["Profiler"];
        }

        #endregion

        #region Serialization

        /// <summary>
        /// The options element is written only when the document has its own options. Both mode
        /// elements are always written, each with an Enabled attribute of "True" or "False" in
        /// invariant culture.
        /// </summary>
        protected override void SaveSpecificInfo(XmlWriter writer)
        {
            base.SaveSpecificInfo(writer);

            if (executeOptions != null)
            {
                writer.WriteStartElement(QueryExecOpitonsTag);
                XmlStorage writeStorage = new XmlStorage(null, writer);
                executeOptions.Save(writeStorage, true);
                writer.WriteEndElement();
            }
            writer.WriteStartElement(ProfileMode);
            writer.WriteAttributeString("Enabled", IsInProfilingMode.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();

            writer.WriteStartElement(LiveProfileMode);
            writer.WriteAttributeString("Enabled", liveStatisticsEnabled.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Called for one element at a time, and it acts on the reader's current element name.
        /// Elements with other names are left to the base class.
        /// </summary>
        protected override void LoadSpecificInfo(XmlReader reader)
        {
            XmlReader subReader = null;
            base.LoadSpecificInfo(reader);
            bool boolResult;
            try
            {
                switch (reader.Name)
                {
                    case QueryExecOpitonsTag:
                        // An empty options element still creates a default option group, not a
                        // copy of the global options, so the document then has options of its own.
                        executeOptions = new SqlServerQueryExecOptionGroup();
                        if (reader.IsEmptyElement)
                            break;
                        subReader = reader.ReadSubtree();
                        if (subReader != null && subReader.Read())
                        {
                            // The first Read moves to the options element itself and the second
                            // moves to its first child, where LoadObject starts.
                            subReader.Read();
                            ObjectSerializer.LoadObject(new XmlStorage(subReader, null), executeOptions);
                        }
                        break;

                    case ProfileMode:
                        if (reader.MoveToAttribute("Enabled"))
                            if (Boolean.TryParse(reader.Value, out boolResult))
                                IsInProfilingMode = boolResult;
                        break;

                    case LiveProfileMode:
                        if (reader.MoveToAttribute("Enabled"))
                            if (Boolean.TryParse(reader.Value, out boolResult))
                            {
                                liveStatisticsEnabled = boolResult;
                                // A loaded true value enables the profiler and subscribes, just as
                                // the command does. A false value changes only the flag.
                                if (liveStatisticsEnabled)
                                {
                                    MsSqlProfiler profiler = (MsSqlProfiler)Profiler;
                                    profiler.LiveStatisticsEnabled = true;
                                    SubscribeToEventOfProfiler(profiler);
                                }
                            }
                        break;
                }
            }
            finally
            {
                if (subReader != null)
                    subReader.Close();
            }
        }

        protected override string[] GetDatabaseNames()
        {
            var names = new List<string>(base.GetDatabaseNames());
            // Names are dropped when they do not resolve to a SqlDatabase or when that database is
            // offline. With "master" and an offline "Archive", only "master" remains.
            names.RemoveAll(database =>
            {
                SqlDatabase sqlDatabase = ConnectionSupport.FindDatabase(database) as SqlDatabase;
                return sqlDatabase == null || sqlDatabase.IsOffline;
            });
            return names.ToArray();
        }

        #endregion

        private bool LoadSqlPlan(string moniker)
        {
            // LoadingDocument is set for the whole load and cleared on both the failure and the
            // success return.
            LoadingDocument = true;
            MsSqlProfiler profiler = (MsSqlProfiler)Profiler;
            if (!profiler.LoadPlan(moniker))
            {
                LoadingDocument = false;
                return false;
            }
            // A loaded plan is an existing, read-only document with no pending changes, so both
            // the control and the document are marked unmodified.
            IsNew = false;
            ReadOnly = true;
            CreateViewControl(Views["Profiler"]);
            MsSqlProfilerControl control = (MsSqlProfilerControl)Views["Profiler"].Control;
            control.ShowLiveHistoryItem(profiler.ProfilerResult);
            control.Modified = false;
            SetModified(false);
            LoadingDocument = false;
            return true;
        }

        void ExecutionOptions_Update(ICommand command, ref CommandStatus status, object instance)
        {
            // The command is always visible and enabled, whatever the connection state.
            command.Visible =
            command.Enabled = true;
        }

        void ExecutionOptions_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            bool isNew = (executeOptions == null);
            // On first use, the document options start as a copy of the global
            // "SqlServerQueryExecution" group.
            if (isNew)
            {
                executeOptions = new SqlServerQueryExecOptionGroup();
                ServiceManager.Options.GetOptionGroup("SqlServerQueryExecution").CopyTo(executeOptions);
            }

            // If the dialog is cancelled for options that were just created, they are discarded,
            // leaving the document without options of its own. Options that already existed are
            // kept.
            if (!ServiceManager.Options.EditOptions("QueryExecution", executeOptions, false) && isNew)
                executeOptions = null;
        }
    }
}
