using System;
using System.ComponentModel;
using System.Data;
using System.EnterpriseServices;
using System.Transactions;
using Devart.Common;
using Devart.Data.DB2.Devart.Data.Utilities;
using IBM.Data.DB2;

namespace Devart.Data.DB2
{
	/// <summary>
	/// Represents a monitor that can be used to coordinate events occurring in the obleZa for DB2 Data Access Components.
	/// </summary>
	[LoaderDescription("DbMonitor_Description")]
	[System.ComponentModel.Designer("Devart.Data.DB2.Design.DB2MonitorDesigner, Devart.Data.DB2.Design")]
	internal class Db2Monitor : global::Devart.Common.DbMonitor
	{
		#region Fields
		/// <summary>
		/// Held through a WeakReference, so being the active monitor does not by itself keep an
		/// instance alive.
		/// </summary>
		private static WeakReference activeMonitor;
		#endregion

		#region Private Methods

		protected override void GetTraceParameters(System.Data.IDbDataParameter parameter, out string direction
			, out string value, out string declaration, out string length)
		{
			base.GetTraceParameters(parameter, out direction, out value, out declaration, out length);

			// After the base fills the details, value is replaced by the parameter's DB2 type
			// name.
			value = ((DB2Parameter2)parameter).GetDB2Type().ToString();
		}
		#endregion

		#region Internal Methods

		/// <summary>
		/// Each trace goes to whichever monitor is active at call time. With none active, the null
		/// is passed on as is.
		/// </summary>
		internal static void TraceInternalConnection(global::Devart.Common.MonitorTracePoint tracePoint, Db2ProxyConnection connection)
		{
			TraceBase(GetActiveMonitor(), tracePoint, connection);
		}

		internal static void TraceCommandEvent(global::Devart.Common.MonitorTracePoint tracePoint, System.Data.IDbCommand command, string commandText, int paramsCount)
		{
			TraceBase(GetActiveMonitor(), tracePoint, command, commandText, paramsCount);
		}

		internal static void TraceCommandText(global::Devart.Common.MonitorTracePoint tracePoint, System.Data.IDbCommand command, string commandText)
		{
			TraceBase(GetActiveMonitor(), tracePoint, command, commandText);
		}

		internal static void TraceError(Exception exception, object context)
		{
			TraceBase(GetActiveMonitor(), exception, context);
		}

		internal static void TraceConnectionClosed(global::Devart.Common.MonitorTracePoint tracePoint, DB2Connection connection)
		{
			TraceCloseBase(GetActiveMonitor(), tracePoint, connection);
		}

		internal static void TraceProxyConnection(global::Devart.Common.MonitorTracePoint tracePoint, DB2Connection connection)
		{
			TraceBase(GetActiveMonitor(), tracePoint, connection);
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets an object that tracks any sequence of events sharing the same inner state using actual DB2Monitor as a default monitor.
		/// </summary>
		internal static Db2Monitor GetActiveMonitor()
		{
			return (Db2Monitor)global::Devart.Common.CommonHelpers.b(activeMonitor);
		}

		internal static void SetActiveMonitor(Db2Monitor value)
		{
			global::Devart.Common.CommonHelpers.a(ref activeMonitor, value);
		}

		/// <summary>
		/// Gets whether the current DB2Monitor instance is default.
		/// </summary>
		public bool IsActiveMonitor()
		{
			// Compares by reference with the monitor read from the weak slot.
			return GetActiveMonitor() == this;
		}

		/// <summary>
		/// Sets whether the current DB2Monitor instance to be default.
		/// </summary>
		public override void SetEnabled(bool value)
		{
			Db2Monitor current = GetActiveMonitor();

			bool isDefaultMonitor = current == this;
			// Acts only when the requested state differs. Deactivating a monitor that is not
			// active leaves the active one in place, and repeated calls do not run a(value) again.
			if (isDefaultMonitor != value)
			{
				this.SetIsActive(value);
				SetActiveMonitor(value ? this : null);
			}
		}

		protected override string ProviderName { get { return GetMonitorName(); } }

		protected string GetMonitorName()
		{
			return "obleZa for DB2";	
		}

		public override bool IsEnabled()
		{
			// Always reports enabled.
			return true;
		}
		#endregion
	}
}
