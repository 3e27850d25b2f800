/*
 * Design-time monitor for MailChimp connections, built on PoolTracer. At most one instance is
 * registered at a time, held through a static weak reference. A monitor counts as enabled only
 * while it is that registered instance. The static Trace methods pass the currently registered
 * instance to MonitorLogger together with the event, command, error or connection.
 */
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
		private static WeakReference instanceReference;

		internal static MailChimpMonitor GetInstance()
		{
			return (MailChimpMonitor)ConnectionHelper.GetWeakReferenceTarget(instanceReference);
		}

		internal static void SetInstance(MailChimpMonitor monitor)
		{
			ConnectionHelper.SetWeakReferenceTarget(ref instanceReference, monitor);
		}

		public override bool IsEnabled()
		{
			return GetInstance() == this;
		}

		/// <summary>
		/// Acts only when the requested state differs from the current one. Enabling registers this
		/// monitor and replaces any other registered monitor. Disabling the registered monitor
		/// clears the registration. Disabling a monitor that is not registered does nothing.
		/// </summary>
		public override void SetEnabled(bool value)
		{
			MailChimpMonitor instance = GetInstance();
			bool isActive = instance == this;
			if (isActive != value)
			{
				SetActive(value);
				SetInstance(value ? this : null);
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

		/// <summary>
		/// The base fills in all outputs, and then the type name is replaced with the
		/// MailChimpParameter's DbType. The cast assumes every parameter is a MailChimpParameter.
		/// </summary>
		protected override void GetParameterInfo(IDbDataParameter parameter, out string valueClassName, out string valueTypeName, out string valueScaleSizePrecision, out string strValue)
		{
			base.GetParameterInfo(parameter, out valueClassName, out valueTypeName, out valueScaleSizePrecision, out strValue);
			valueTypeName = ((MailChimpParameter)parameter).DbType.ToString();
		}

		internal static void TraceMessage(MonitorTracePoint point, object sender)
		{
			MonitorLogger.Trace(GetInstance(), point, sender);
		}

		internal static void TraceCommandTimed(MonitorTracePoint point, IDbCommand command, string text, int skipStackFrames)
		{
			MonitorLogger.Trace(GetInstance(), point, command, text, skipStackFrames);
		}

		internal static void TraceCommand(MonitorTracePoint point, IDbCommand command, string text)
		{
			MonitorLogger.Trace(GetInstance(), point, command, text);
		}

		internal static void TraceError(Exception exception, WrappedConnection client)
		{
			MonitorLogger.Trace(GetInstance(), exception, client);
		}

		internal static void TraceConnectionClosed(MonitorTracePoint point, MailChimpConnection3 connection)
		{
			MonitorLogger.TraceConnection(GetInstance(), point, (IDbConnection)connection);
		}

		internal static void TraceConnectionOpened(MonitorTracePoint point, MailChimpConnection3 connection)
		{
			MonitorLogger.Trace(GetInstance(), point, connection);
		}
	}
}
