/*
 * Provides the monitor component that traces connection, command and error events for the Magento
 * provider, plus two helper types in a second namespace. At most one monitor is active per
 * process: the static activeMonitor reference names it, and IsEnabled and SetEnabled read and
 * change it. The static Trace methods hand each event to MonitorLogger together with whichever
 * monitor is active at that moment, so callers never pass a monitor themselves. CommandSettings
 * bundles trace options that are fixed except for its marked flag, and SchemaProvider is a base
 * whose schema lookup returns null unless overridden.
 */
using System;
using Devart.Common;

namespace Devart.Data.Magento
{
    using System.Data;
    using global::System.Reflection;

    [global::System.ComponentModel.DesignTimeVisible(true)]
    [global::System.Drawing.ToolboxBitmap(typeof(MagentoMonitor), "Images.MagentoMonitor.bmp")]
    [global::System.ComponentModel.ToolboxItem(true)]
    [Devart.Common.Devart.Data.SqlShim1319183.LocalizedDescription("DbMonitor_Description")]
    [global::System.ComponentModel.Designer("Devart.Common.Design.DbMonitorDesigner, Devart.Data.Design")]
    internal sealed class MagentoMonitor: Devart.Common.Devart.Data.SqlShim1294312.PoolTracer
    {
        /// <summary>
        /// Held weakly, so this static field alone does not keep an active monitor from being
        /// garbage collected; reads and writes go through ConnectionHelper.
        /// </summary>
        private static WeakReference activeMonitor;

        internal static MagentoMonitor GetActive()
        {
            // Can return null when no monitor has been made active.
            return (MagentoMonitor) ConnectionHelper.GetWeakReferenceTarget(activeMonitor);
        }

        internal static void SetActive(MagentoMonitor monitor)
        {
            ConnectionHelper.SetWeakReferenceTarget(ref activeMonitor, monitor);
        }

        /// <summary>
        /// Being enabled means being the process-wide active monitor, so enabling one monitor makes
        /// any earlier one report false.
        /// </summary>
        public override bool IsEnabled()
        {
            return GetActive() == this;
        }

        /// <summary>
        /// Does nothing when the requested state already holds. Otherwise it updates the base state
        /// and then makes this monitor active, or clears the active slot when disabling. Disabling
        /// a monitor that is not active returns early, so it cannot clear another monitor's slot.
        /// </summary>
        public override void SetEnabled(bool enabled)
        {
            MagentoMonitor value = GetActive();
            bool flag = (value == this);
            if (flag == enabled)
                return;
            this.SetActive(enabled);
            SetActive(enabled ? this : null);
        }

        protected override string GetDescription()
        {
            return "obleZa for Magento";
        }

        protected override bool IsSupported()
        {
            return true;
        }

        /// <summary>
        /// Name, direction and value come from the base implementation, and only typeName is
        /// replaced; the cast to MagentoParameter throws InvalidCastException for any other
        /// parameter type.
        /// </summary>
        protected override void GetParameterInfo(global::System.Data.IDbDataParameter parameter, out string name, out string typeName, out string direction, out string value)
        {
            base.GetParameterInfo(parameter, out name, out typeName, out direction, out value);
            // Reports the provider DbType instead of the base type name; this assumes the
            // parameter implements IParameterCollection.
            typeName = ((MagentoParameter)parameter).DbType.ToString();
        }

        /// <summary>
        /// Each static trace helper reads the active monitor at call time, which may be null, and
        /// forwards it with the event to MonitorLogger.
        /// </summary>
        internal static void Trace(MonitorTracePoint point, object value)
        {
            Devart.Common.Devart.Data.SqlShim1294312.MonitorLogger.Trace(GetActive(), point, value);
        }

        internal static void TraceCommandDuration(MonitorTracePoint point, global::System.Data.IDbCommand command, string text, int duration)
        {
            Devart.Common.Devart.Data.SqlShim1294312.MonitorLogger.Trace(GetActive(), point, command, text, duration);
        }

        internal static void TraceCommand(MonitorTracePoint point, global::System.Data.IDbCommand command, string text)
        {
            Devart.Common.Devart.Data.SqlShim1294312.MonitorLogger.Trace(GetActive(), point, command, text);
        }

        internal static void TraceError(Exception exception, WrappedConnection context)
        {
            Devart.Common.Devart.Data.SqlShim1294312.MonitorLogger.Trace(GetActive(), exception, (object)context);
        }

        /// <summary>
        /// TraceConnectionEvent and TraceConnection pass the same arguments to two different
        /// MonitorLogger methods, TraceConnection and Trace.
        /// </summary>
        internal static void TraceConnectionEvent(MonitorTracePoint point, MagentoConnection connection)
        {
            Devart.Common.Devart.Data.SqlShim1294312.MonitorLogger.TraceConnection(GetActive(), point, (global::System.Data.IDbConnection)connection);
        }

        internal static void TraceConnection(MonitorTracePoint point, MagentoConnection connection)
        {
            Devart.Common.Devart.Data.SqlShim1294312.MonitorLogger.Trace(GetActive(), point, (global::System.Data.IDbConnection)connection);
        }
    }
}

namespace Devart.Common.Devart.Data.SqlShim1319183
{
    /// <summary>
    /// Trace option set for commands. Every field except marked is fixed in the constructor, and
    /// each accessor returns one field. The accessor names differ from the fields they return
    /// (MaxRetries returns maxResultSetRowCount, PageIndex returns maxSqlStringLength), so read
    /// each body to see which value it gives.
    /// </summary>
    internal sealed class CommandSettings
    {
        private readonly int maxResultSetRowCount;
        private readonly bool formatQueryStrings;
        private readonly TimeSpan queryExecutionTimelimit;
        private readonly int maxParameterValueStringLength;
        private readonly int maxSqlStringLength;
        private readonly bool priorityHighLevel;
        private readonly bool showStackTrace;
        private readonly bool hasTimelimit;
        private bool marked;

        public CommandSettings(bool priorityHighLevel, int maxSQLStringLength, int maxParameterValueStringLength, int maxResultSetRowCount, int queryExecutionTimelimit, bool formatQueryStrings, bool showStackTrace)
        {
            this.priorityHighLevel = priorityHighLevel;
            this.maxSqlStringLength = maxSQLStringLength;
            this.maxParameterValueStringLength = maxParameterValueStringLength;
            this.maxResultSetRowCount = maxResultSetRowCount;
            // The limit is read as whole seconds: 30 gives a TimeSpan of 00:00:30 and sets
            // hasTimelimit. Zero leaves the TimeSpan at zero with hasTimelimit false. A negative
            // value is nonzero, so it yields a negative TimeSpan with hasTimelimit true.
            if (queryExecutionTimelimit != 0)
            {
                this.queryExecutionTimelimit = new TimeSpan(0, 0, queryExecutionTimelimit);
                this.hasTimelimit = true;
            }
            this.formatQueryStrings = formatQueryStrings;
            this.showStackTrace = showStackTrace;
        }

        /// <summary>
        /// Equal only to another CommandSettings whose fields all match, including the mutable
        /// marked flag, so calling SetMarked can change whether two instances are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            CommandSettings settings = obj as CommandSettings;
            if (settings == null)
                return false;

            if (this.maxResultSetRowCount == settings.maxResultSetRowCount && this.formatQueryStrings == settings.formatQueryStrings && this.queryExecutionTimelimit == settings.queryExecutionTimelimit && this.maxParameterValueStringLength == settings.maxParameterValueStringLength && this.maxSqlStringLength == settings.maxSqlStringLength && this.priorityHighLevel == settings.priorityHighLevel && this.showStackTrace == settings.showStackTrace && this.hasTimelimit == settings.hasTimelimit)
                return this.marked == settings.marked;

            return false;
        }

        /// <summary>
        /// Hashes the immutable fields, so two settings that are equal hash the same.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = this.maxResultSetRowCount;
                hash = hash * 31 + this.formatQueryStrings.GetHashCode();
                hash = hash * 31 + this.queryExecutionTimelimit.GetHashCode();
                hash = hash * 31 + this.maxParameterValueStringLength;
                hash = hash * 31 + this.maxSqlStringLength;
                hash = hash * 31 + this.priorityHighLevel.GetHashCode();
                hash = hash * 31 + this.showStackTrace.GetHashCode();
                hash = hash * 31 + this.hasTimelimit.GetHashCode();
                return hash;
            }
        }

        public int MaxRetries()
        {
            return this.maxResultSetRowCount;
        }

        public bool UseCache()
        {
            return this.formatQueryStrings;
        }

        public TimeSpan Timeout()
        {
            return this.queryExecutionTimelimit;
        }

        public int PageSize()
        {
            return this.maxParameterValueStringLength;
        }

        public int PageIndex()
        {
            return this.maxSqlStringLength;
        }

        public bool IsReadOnly()
        {
            return this.priorityHighLevel;
        }

        public bool IsTransactional()
        {
            return this.showStackTrace;
        }

        public bool HasTimeout()
        {
            return this.hasTimelimit;
        }

        public bool IsMarked()
        {
            return this.marked;
        }

        /// <summary>
        /// The only mutator; marked is compared by Equals but is not part of GetHashCode.
        /// </summary>
        public void SetMarked(bool value)
        {
            this.marked = value;
        }
    }

    /// <summary>
    /// The constructor arguments are discarded and GetSchemaTable returns null here, so any schema
    /// data must come from an override.
    /// </summary>
    internal class SchemaProvider
    {
        public SchemaProvider(global::System.IO.Stream stream, string name, string path)
        {
        }

        public virtual global::System.Data.DataTable GetSchemaTable(global::System.Data.Common.DbConnection connection, SchemaRequest request, string collectionName, string[] restrictions)
        {
            return null;
        }
    }
}
