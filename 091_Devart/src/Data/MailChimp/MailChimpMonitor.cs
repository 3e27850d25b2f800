using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1294312;
using Devart.Data;
using Devart.Data.MailChimp;

namespace Devart.Data.MailChimp
{
	[ToolboxBitmap(typeof(MailChimpMonitor), "Images.MailChimpMonitor.bmp")]
	[LocalizedDescription("DbMonitor_Description")]
	[DesignTimeVisible(true)]
	[ToolboxItem(true)]
	[Designer("Devart.Common.Design.DbMonitorDesigner, Devart.Data.Design")]
	internal sealed class MailChimpMonitor : PoolTracer
	{
		/// <summary>
		/// Only a weak reference is kept, so an active monitor that is no longer referenced
		/// elsewhere may be collected and tracing stops.
		/// </summary>
		private static WeakReference instanceReference;

		internal static MailChimpMonitor GetInstance()
		{
			return (MailChimpMonitor)ConnectionHelper.GetWeakReferenceTarget(instanceReference);
		}

		internal static void SetInstance(MailChimpMonitor A_0)
		{
			ConnectionHelper.SetWeakReferenceTarget(ref instanceReference, A_0);
		}

		public override bool IsEnabled()
		{
			return GetInstance() == this;
		}

		/// <summary>
		/// Turning on makes this the one active monitor and replaces any other; turning off clears
		/// the slot only if this one was active.
		/// </summary>
		public override void SetEnabled(bool A_0)
		{
			MailChimpMonitor instance = GetInstance();
			bool isActive = instance == this;
			if (isActive != A_0)
			{
				SetActive(A_0);
				SetInstance(A_0 ? this : null);
			}
		}

		protected override string GetDescription()
		{
			return "obleZa for MailChimp";
		}

		protected override bool IsSupported()
		{
			return true;
		}

		protected override void GetParameterInfo(IDbDataParameter A_0, out string A_1, out string A_2, out string A_3, out string A_4)
		{
			base.GetParameterInfo(A_0, out A_1, out A_2, out A_3, out A_4);
			// Reports the parameter's provider DbType in place of what the base reports.
			A_2 = ((MailChimpParameter)A_0).DbType.ToString();
		}

		internal static void TraceMessage(MonitorTracePoint A_0, object A_1)
		{
			MonitorLogger.Trace(GetInstance(), A_0, A_1);
		}

		internal static void TraceCommandTimed(MonitorTracePoint A_0, IDbCommand A_1, string A_2, int A_3)
		{
			MonitorLogger.Trace(GetInstance(), A_0, A_1, A_2, A_3);
		}

		internal static void TraceCommand(MonitorTracePoint A_0, IDbCommand A_1, string A_2)
		{
			MonitorLogger.Trace(GetInstance(), A_0, A_1, A_2);
		}

		internal static void TraceError(Exception A_0, WrappedConnection A_1)
		{
			MonitorLogger.Trace(GetInstance(), A_0, A_1);
		}

		internal static void TraceConnectionClosed(MonitorTracePoint A_0, MailChimpConnection3 A_1)
		{
			MonitorLogger.TraceConnection(GetInstance(), A_0, (IDbConnection)A_1);
		}

		internal static void TraceConnectionOpened(MonitorTracePoint A_0, MailChimpConnection3 A_1)
		{
			MonitorLogger.Trace(GetInstance(), A_0, A_1);
		}
	}
}
