/*
 * Provides the FreshBooks monitor component, which receives trace events from the provider's
 * connections and commands. At most one monitor is active at a time, because the active one is
 * kept in a single static weak reference, which still lets it be garbage collected. Each static
 * Trace method passes the current Instance to MonitorLogger along with the event data, and that
 * Instance may be null.
 */
#region Using Directives
using System;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using Devart.Common;
using System.Threading;
using Devart.Common.Devart.Data.SqlShim1294312;
#endregion

namespace Devart.Data.FreshBooks
{
	#region FreshBooksMonitor

	/// <summary>
	/// Represents the FreshBooks Monitor application.
	/// </summary>
	[ToolboxItem(true)]
	[DesignTimeVisible(true)]
	[Devart.Common.Devart.Data.SqlShim1294312.LocalizedDescription("DbMonitor_Description")]
	[Designer("Devart.Common.Design.DbMonitorDesigner, Devart.Data.Design")]
	[global::System.Drawing.ToolboxBitmap(typeof(FreshBooksMonitor), "Images.FreshBooksMonitor.bmp")]
	internal sealed class FreshBooksMonitor : Devart.Common.Devart.Data.SqlShim1294312.PoolTracer
	{
		private static WeakReference FreshBooksMonitorPtr;

		internal static FreshBooksMonitor Instance
		{
			get => (FreshBooksMonitor)ConnectionHelper.GetWeakReferenceTarget(FreshBooksMonitorPtr);
			set => ConnectionHelper.SetWeakReferenceTarget(ref FreshBooksMonitorPtr, value);
		}

		/// <summary>
		/// A monitor counts as enabled only while it is the one stored in the shared weak
		/// reference.
		/// </summary>
		public override bool IsEnabled() => Instance == this;

		public override void SetEnabled(bool instance)
		{
			FreshBooksMonitor monitor = Instance;
			bool flag = (monitor == this);
			// Nothing happens when the requested state already matches. Otherwise SetActive runs
			// first, and then the shared reference is set to this monitor or cleared.
			if (flag != instance)
			{
				SetActive(instance);
				Instance = (instance) ? this : null;
			}
		}

		#region Overrides

		protected override string GetDescription() => "obleZa for FreshBooks";

		protected override bool IsSupported() => true;

		protected override void GetParameterInfo(IDbDataParameter parameter, out string itemName, out string itemType,
			out string itemDirection, out string itemValue)
		{
			base.GetParameterInfo(parameter, out itemName, out itemType, out itemDirection, out itemValue);
			// Keeps the base name, direction and value, but reports the type as the
			// FreshBooksParameter DbType. The cast fails for any other parameter type.
			itemType = ((FreshBooksParameter)parameter).DbType.ToString();
		}

		#endregion

		#region internal TracePoint functions

		internal static void Trace(MonitorTracePoint eventType, object connection)
		{
			MonitorLogger.Trace(Instance, eventType, connection);
		}

		internal static void Trace(MonitorTracePoint eventType, IDbCommand command, string message, int count)
		{
			MonitorLogger.Trace(Instance, eventType, command, message, count);
		}

		internal static void Trace(MonitorTracePoint eventType, IDbCommand command, string message)
		{
			MonitorLogger.Trace(Instance, eventType, command, message);
		}

		internal static void TraceError(Exception exception, WrappedConnection command)
		{
			MonitorLogger.Trace(Instance, exception, (object)command);
		}

		internal static void TraceConnectionState(MonitorTracePoint eventType, FreshBooksConnection2 connection)
		{
			MonitorLogger.Trace(Instance, eventType, (IDbConnection)connection);
		}

		internal static void TraceConnection(MonitorTracePoint eventType, FreshBooksConnection2 connection)
		{
			MonitorLogger.TraceConnection(Instance, eventType, (IDbConnection)connection);
		}

		#endregion
	}

	#endregion
}
