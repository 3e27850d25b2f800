/*
 * Background operation that follows a running query in one session and streams its live plan
 * statistics. DoWork locks a connection and stores the command in the cmd field. It then polls the
 * session's request until a nonzero plan handle appears and fetches that plan's XML. The XML is
 * deserialized and Started is raised, after which per-operator profile rows are polled and
 * Progress is raised until cancellation. The helper methods all reuse the cmd field, so they work
 * only while DoWork's using block is active. The connection is unlocked in finally whether the
 * work ends normally, by cancellation, or by a rethrown exception.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Devart.Data;
using Devart.Shell.Common.AsyncOperation;
using Devart.Shell.Common.Xml;
using Devart.Shell.Common.XmlSerialization;
using System.Xml;
using Devart.Shell.Common.Utils;
using System.Xml.Serialization;
using Devart.Shell.Serialization;
using Devart.SytaTor.SqlServer.Profiler.Models;
using Devart.Shell.Messaging;
using Devart.Shell;
using System.Data.Common;
using Devart.SytaTor.Data;

namespace Devart.SytaTor.SqlServer.Profiler
{
	internal class MsSqlProfilerMonitor : Devart.Shell.Common.AsyncOperation.AsyncOperation
	{
		int sessionId;
		IDataConnectionSupport connectionSupport;
		IDbCommandExtension cmd;

		public MsSqlProfilerMonitor(int sessionId, IDataConnectionSupport connectionSupport)
			: base(null)
		{
			this.sessionId = sessionId;
			this.connectionSupport = connectionSupport;
		}

		/// <summary>
		/// Monitoring is offered only when the server version number is at least 12000000.
		/// </summary>
		public static bool CanRun(IServerInformation serverInfo)
		{
			return serverInfo.ServerVersionNumber >= 12000000;
		}

		public event EventHandler<EventArgs<ShowPlanXML>> Started;

		public event EventHandler<EventArgs<ProfilerMonitorInfo>> Progress;

		protected override void DoWork()
		{
			IDbConnectionExtension conn = connectionSupport.LockIDbConnection(null);

			try
			{
				// The command is kept in the cmd field so that the helper methods below can change
				// its text and execute it on the locked connection.
				using (IDbCommandExtension command = this.cmd = connectionSupport.CreateCommand(string.Empty))
				{
					command.Connection = conn;
					string planHandle = GetPlanHandle();
					// Cancellation or a missing handle ends the work before Started is ever
					// raised.
					if (CancelRequested || planHandle == null)
						return;

					string xmlText = GetXmlPlan(planHandle);
					if (CancelRequested || xmlText == null)
						return;

					var result = DeserializeXmlPlan(xmlText);

					FireAsync(Started, this, new EventArgs<ShowPlanXML>(result));

					GetRunningPlanInfo(planHandle);
				}
			}
			catch (DbException)
			{
				throw;
			}
			catch (InvalidOperationException)
			{
				throw;
			}
			finally
			{
				if (conn != null)
					connectionSupport.UnlockIDbConnection(conn, false, true);
			}
		}

		/// <summary>
		/// Cancels and blocks until DoWork has finished. The profile polling loop ends only through
		/// cancellation.
		/// </summary>
		public void Stop()
		{
			if (!this.IsDone)
				this.CancelAndWait();
		}

		/// <summary>
		/// Returns true only while the session's current request reports a nonzero plan handle
		/// whose prefixed hex form equals the given value. This lets GetXmlPlan stop retrying once
		/// the request has ended or moved to another plan.
		/// </summary>
		private bool CheckXmlPlanExsist(string value)
		{
			byte[] handle = null;
			this.cmd.CommandText = String.Format("SELECT plan_handle FROM sys.dm_exec_requests WHERE session_id={0}", sessionId);
			using (System.Data.IDataReader reader = cmd.ExecuteReader())
			{
				if (reader.Read())
					handle = reader.GetValue(0) as byte[];
			}

			if (handle == null)
				return false;

			if (handle.All(e => e == (byte)0))
				return false;

			return String.Equals(MiscUtils.ToHexWithPrefix(handle), value, StringComparison.Ordinal);
		}

		/// <summary>
		/// Returns the session's plan handle as prefixed hex, treating a missing row, a non-binary
		/// value, or an all-zero handle as "no plan yet". It retries every 250 ms until a handle
		/// appears, and returns null only if cancelled.
		/// </summary>
		private string GetPlanHandle()
		{
			byte[] handle = null;
			this.cmd.CommandText = String.Format("SELECT plan_handle FROM sys.dm_exec_requests WHERE session_id={0}", sessionId);
			using (System.Data.IDataReader reader = cmd.ExecuteReader())
			{
				if (reader.Read())
				{
					handle = reader.GetValue(0) as byte[];
					if (handle != null && handle.All(e => e == (byte)0))
						handle = null;
				}

			}

			if (handle == null && !this.CancelRequested)
			{
				do
				{
					Thread.Sleep(250);

				// attempt to obtain plan
					using (System.Data.IDataReader reader = cmd.ExecuteReader())
					{
						if (reader.Read())
						{
							handle = reader.GetValue(0) as byte[];
							if (handle != null && handle.All(e => e == (byte)0))
								handle = null;
						}
					}
				} while (handle == null && !this.CancelRequested);
			}

			if (handle == null)
				return null;

			return MiscUtils.ToHexWithPrefix(handle);
		}
		
		/// <summary>
		/// The raw XML is kept on the result so it can later be written out unchanged. The plan is
		/// flagged as live and actual with live statistics.
		/// </summary>
		private ShowPlanXML DeserializeXmlPlan(string xmlText)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(ShowPlanXML));
			var result = (ShowPlanXML)serializer.Deserialize(new StringReader(xmlText));
			result.Xml = xmlText;
			return result.With(e => e.Live = e.Actual = e.HasLiveStatistics = true);
		}

		/// <summary>
		/// The hex handle is placed directly into the query as a binary literal.
		/// </summary>
		private string GetXmlPlan(string hexPlanHandle)
		{
			string cmdText = String.Format("SELECT query_plan FROM sys.dm_exec_query_plan({0})", hexPlanHandle);
			cmd.CommandText = cmdText;
			string xmlText = cmd.ExecuteScalar() as string;

			if (xmlText == null)
			{
				//see http://connect.microsoft.com/SQLServer/feedback/details/780578/sys-dm-exec-query-plan-can-return-empty-results-while-sys-dm-exec-query-statistics-returns-actual-values
				Thread.Sleep(125);

				while (!this.CancelRequested && CheckXmlPlanExsist(hexPlanHandle))
				{
					cmd.CommandText = cmdText;
					xmlText = cmd.ExecuteScalar() as string;
					if (xmlText == null)
						Thread.Sleep(125);
					else break;
				}
			}
			return xmlText;
		}

		/// <summary>
		/// Polls every 300 ms and raises Progress only for snapshots that contain at least one
		/// operator row.
		/// </summary>
		private void GetRunningPlanInfo(object planHandle)
		{
			if (this.CancelRequested)
				return;

			cmd.CommandText = string.Format("SELECT * FROM sys.dm_exec_query_profiles WHERE plan_handle = {0} AND session_id = {1}", planHandle, this.sessionId);

			do
			{
				ProfilerMonitorInfo runningPlanInfo = null;

				using (System.Data.IDataReader reader = cmd.ExecuteReader())
				{
					runningPlanInfo = new ProfilerMonitorInfo(reader);
				}

				if (runningPlanInfo != null && runningPlanInfo.Operators.Length > 0)
				{
					FireAsync(Progress, this, new EventArgs<ProfilerMonitorInfo>(runningPlanInfo));
				}

				Thread.Sleep(300);

			} while (!this.CancelRequested);
		}
	}
}
