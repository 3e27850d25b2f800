using System;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.SytaTor.Data;

namespace Devart.SytaTor.SqlServer.Profiler
{
    /// <summary>
    /// The live statistics of the SQL Server profiler, as the SQL document switches and follows them: with
    /// LiveStatisticsEnabled a profiled run is watched by an MsSqlProfilerMonitor on the run's session (where the server
    /// can, version 12 on); its plan raises MonitorStarted, its operator counters MonitorProgress, and the end of the run
    /// MonitorCompleted (MonitorCanceled where it was canceled) with the live item and the run's own result.
    /// </summary>
    internal partial class MsSqlProfiler
    {
        private MsSqlProfilerMonitor monitor;
        private ProfilerHistoryElement liveElement;

        public bool LiveStatisticsEnabled { get; set; }

        public event EventHandler<MonitorEventArgs> MonitorStarted;
        public event EventHandler<EventArgs<ProfilerMonitorInfo>> MonitorProgress;
        public event EventHandler<MonitorEventArgs> MonitorCompleted;
        public event EventHandler<MonitorEventArgs> MonitorCanceled;

        /// <summary>Starts the monitor on the session the command runs in, where live statistics are on and the server can give them.</summary>
        private void StartMonitor(IDbCommandExtension command, string query)
        {
            var connectionSupport = SqlExecutor.ConnectionSupport;
            liveElement = null;
            if (!LiveStatisticsEnabled || planOnly || !MsSqlProfilerMonitor.CanRun(connectionSupport.ServerInformation))
                return;
            command.CommandText = "SELECT @@SPID";
            int sessionId = Convert.ToInt32(command.ExecuteScalar());
            monitor = new MsSqlProfilerMonitor(sessionId, connectionSupport);
            monitor.Started += (sender, e) =>
            {
                liveElement = new ProfilerHistoryElement(query, DateTime.Now, 0, GetPropertiesTable(), CreateProfilerElements(new[] { e.Value }));
                MonitorStarted?.Invoke(this, new MonitorEventArgs(liveElement));
            };
            monitor.Progress += (sender, e) => MonitorProgress?.Invoke(this, e);
            monitor.Start(false);
        }

        /// <summary>Stops the monitor of the run and tells how the run ended, with the live item (the result where the monitor saw no plan) and the result.</summary>
        private void StopMonitor(ProfilerHistoryElement result)
        {
            if (monitor == null)
                return;
            monitor.Stop();
            monitor = null;
            var args = new MonitorEventArgs(liveElement ?? result, result);
            (CancelRequested ? MonitorCanceled : MonitorCompleted)?.Invoke(this, args);
        }
    }
}
