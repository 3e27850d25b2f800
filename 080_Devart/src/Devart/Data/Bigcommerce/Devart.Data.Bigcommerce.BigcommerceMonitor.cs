/*
 * Sends application activity to whichever monitor instance is currently enabled. At most one
 * instance is registered at a time, in the static m_instance held through a WeakReference;
 * enabling a monitor registers it and disabling the registered one clears the slot. The static
 * Trace methods look up that instance on every call and forward it with their arguments to
 * MonitorLogger, so they pass null while no monitor is enabled.
 */
using Devart.Data;
using Devart.Common;
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Devart.Common.Devart.Data.SqlShim1294312;

namespace Devart.Data.Bigcommerce
{
    /// <summary>
    /// Provides methods for monitoring an application.
    /// </summary>
    [ToolboxBitmap(typeof(BigcommerceDbMonitor), "Images.BigcommerceMonitor.bmp")]
    [ToolboxItem(true)]
    [DesignerAttribute("Devart.Common.Design.DbMonitorDesigner, Devart.Data.Design")]
    [DesignTimeVisible(true)]
    [LocalizedDescription("DbMonitor_Description")]
    internal sealed class BigcommerceDbMonitor : PoolTracer
    {
        private static WeakReference m_instance;

        internal static BigcommerceDbMonitor GetInstance()
        {
            return (BigcommerceDbMonitor)ConnectionHelper.GetWeakReferenceTarget(m_instance);
        }

        internal static void SetInstance(BigcommerceDbMonitor value)
        {
            ConnectionHelper.SetWeakReferenceTarget(ref m_instance, value);
        }

        /// <summary>
        /// Gets a value that indicates whether the monitor is enabled.
        /// </summary>
        public override bool IsEnabled()
        {
            // Compares by reference with the registered instance, so enabling a second monitor
            // makes the first one report false.
            return (GetInstance() == this);
        }

        public override void SetEnabled(bool value)
        {
            BigcommerceDbMonitor oldInstance = GetInstance();
            bool active = (oldInstance == this);
            // Nothing changes when the state already matches; for example, disabling a monitor
            // that is not registered leaves another registered monitor in place. Enabling replaces
            // any previous instance without calling SetActive on it.
            if (active != value)
            {
                SetActive(value);
                SetInstance((value) ? this : null);
            }
        }

        /// <summary>
        /// Gets the name of the monitor.
        /// </summary>
        protected override string GetDescription()
        {
            return "obleZa for Bigcommerce";
        }

        protected override bool IsSupported()
        {
            return true;
        }

        protected override void GetParameterInfo(System.Data.IDbDataParameter parameter, out string valueClassName, out string valueTypeName, out string valueScaleSizePrecision, out string strValue)
        {
            base.GetParameterInfo(parameter, out valueClassName, out valueTypeName, out valueScaleSizePrecision, out strValue);
            // The base fills all four outputs first, then the type name is replaced by the
            // parameter's DbType name; the cast throws InvalidCastException for any parameter that
            // is not a BigcommerceParameter.
            valueTypeName = ((BigcommerceParameter)parameter).DbType.ToString();
        }

        internal static void TraceEvent(MonitorTracePoint tracePoint, object param)
        {
            MonitorLogger.Trace(GetInstance(), tracePoint, param);
        }

        internal static void TraceCommand(MonitorTracePoint tracePoint, System.Data.IDbCommand command, string textPrefix, int textStart)
        {
            MonitorLogger.Trace(GetInstance(), tracePoint, command, textPrefix, textStart);
        }

        internal static void TraceCommandText(MonitorTracePoint tracePoint, System.Data.IDbCommand command, string textPrefix)
        {
            MonitorLogger.Trace(GetInstance(), tracePoint, command, textPrefix);
        }

        internal static void TraceException(Exception e, WrappedConnection caller)
        {
            // The cast to object selects the MonitorLogger.Trace overload that takes an object
            // argument.
            MonitorLogger.Trace(GetInstance(), e, (object)caller);
        }

        internal static void TraceConnectionEvent(MonitorTracePoint tracePoint, BigcommerceConnection2 connection)
        {
            MonitorLogger.TraceConnection(GetInstance(), tracePoint, (System.Data.IDbConnection)connection);
        }

        internal static void TraceConnectionStatus(MonitorTracePoint tracePoint, BigcommerceConnection2 connection)
        {
            MonitorLogger.Trace(GetInstance(), tracePoint, (System.Data.IDbConnection)connection);
        }
    }
}
