/*
 * Traces provider events for connections and commands through the shared monitor base, keeping at
 * most one current monitor in a static weak reference. Setting IsActive on an instance switches it
 * on or off and stores or clears it as the current one. The static Trace helpers forward each
 * event with whatever instance is current, and parameter traces report the parameter's own DbType.
 */
namespace Devart.Data.Zoho
{
	using System.Data;
	using Devart.Common;

	[global::Devart.Common.Devart.Data.SqlShim1310139.LocalizedDescription("DbMonitor_Description")]
	[global::System.ComponentModel.ToolboxItem(true)]
	[global::System.ComponentModel.Designer("Devart.Common.Design.DbMonitorDesigner, Devart.Data.Design")]
	[global::System.Drawing.ToolboxBitmap(typeof(ZohoDbMonitor), "Images.ZohoMonitor.bmp")]
	[global::System.ComponentModel.DesignTimeVisible(true)]
	internal sealed class ZohoDbMonitor : global::Devart.Common.Devart.Data.SqlShim1310139.DbMonitor
	{
		/// <summary>
		/// Holds the current monitor weakly, so being current does not by itself keep a monitor
		/// alive.
		/// </summary>
		private static global::System.WeakReference zohoMonitor;

		internal static ZohoDbMonitor GetInstance()
		{
			return (ZohoDbMonitor)global::Devart.Common.SystemUtils.GetTarget(global::Devart.Data.Zoho.ZohoDbMonitor.zohoMonitor);
		}

		internal static void SetInstance(ZohoDbMonitor value)
		{
			global::Devart.Common.SystemUtils.SetTarget(ref global::Devart.Data.Zoho.ZohoDbMonitor.zohoMonitor, value);
		}

		public override bool IsActive
		{
			get
			{
				return (object)global::Devart.Data.Zoho.ZohoDbMonitor.GetInstance() == (object)this;
			}
			// Nothing happens when the state already matches. Activating this monitor replaces the
			// current one without calling SetActive(false) on the old one, and deactivating the
			// current one clears the slot.
			set
			{
				ZohoDbMonitor zohoMonitor = global::Devart.Data.Zoho.ZohoDbMonitor.GetInstance();
				bool flag = (object)zohoMonitor == (object)this;
				if (flag != value)
				{
					this.SetActive(value);
					global::Devart.Data.Zoho.ZohoDbMonitor.SetInstance(value ? this : null);
				}
			}
		}

		protected override string ProviderName
		{
			get
			{
				return "obleZa for Zoho";
			}
		}

		protected override bool UseDbParameterStrings
		{
			get
			{
				return true;
			}
		}

		protected override void ParameterToStrings(global::System.Data.IDbDataParameter parameter, out string name, out string dbType, out string size, out string value)
		{
			base.ParameterToStrings(parameter, out name, out dbType, out size, out value);
			// Replaces the base DbType text with the ZohoParameter's DbType name; any other
			// parameter type makes the cast throw InvalidCastException.
			dbType = ((global::ZohoParameter)parameter).DbType.ToString();
		}

		/// <summary>
		/// Each helper looks up the current monitor on every call, so a change of IsActive takes
		/// effect on the next event.
		/// </summary>
		internal static void TraceEvent(MonitorTracePoint point, object parameter)
		{
			global::Devart.Common.MonitorBase.TraceEvent(global::Devart.Data.Zoho.ZohoDbMonitor.GetInstance(), point, parameter);
		}

		internal static void TraceCommandTiming(MonitorTracePoint point, global::System.Data.IDbCommand command, string algorithm, int affectedRows)
		{
			global::Devart.Common.MonitorBase.TraceCommand(global::Devart.Data.Zoho.ZohoDbMonitor.GetInstance(), point, command, algorithm, affectedRows);
		}

		internal static void TraceCommand(MonitorTracePoint point, global::System.Data.IDbCommand command, string cultureName)
		{
			global::Devart.Common.MonitorBase.TraceCommand(global::Devart.Data.Zoho.ZohoDbMonitor.GetInstance(), point, command, cultureName);
		}

		internal static void TraceError(global::System.Exception exception, global::CommandErrorInfo errorInfo)
		{
			global::Devart.Common.MonitorBase.TraceError(global::Devart.Data.Zoho.ZohoDbMonitor.GetInstance(), exception, (object)errorInfo);
		}

		internal static void TraceConnection(MonitorTracePoint point, ZohoConnection2 connection)
		{
			global::Devart.Common.MonitorBase.TraceConnection(global::Devart.Data.Zoho.ZohoDbMonitor.GetInstance(), point, (global::System.Data.IDbConnection)connection);
		}

		internal static void TraceConnectionOpen(MonitorTracePoint point, ZohoConnection2 connection)
		{
			global::Devart.Common.MonitorBase.TraceConnectionOpen(global::Devart.Data.Zoho.ZohoDbMonitor.GetInstance(), point, (global::System.Data.IDbConnection)connection);
		}

		public ZohoDbMonitor() : base()
		{
		}
	}
}
