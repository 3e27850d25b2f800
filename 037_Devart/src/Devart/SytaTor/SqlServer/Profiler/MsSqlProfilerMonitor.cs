/*
 * Polls SQL Server dynamic management views to follow one session's running query live. DoWork
 * runs through the AsyncOperation base. It locks a connection and reuses a single command field
 * across its helpers: GetPlanHandle waits for the session's plan handle, GetXmlOfQueryPlan fetches
 * that plan's XML, and GetQueryPlan deserializes it for the Started event. Profile then samples
 * sys.dm_exec_query_profiles until cancelled and raises Progress with each non-empty sample.
 * ProfilerMonitorInfo turns one sample into operator rows and merges per-thread rows of the same
 * plan node. Stop cancels the work and blocks until it ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Devart.SytaTor;
using Devart.SytaTor.Compare;
using Devart.SytaTor.Data;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.SqlServer.Profiler.Models;
using Devart.Shell;
using Devart.Shell.Common.AsyncOperation;
using AsyncOperation = Devart.Shell.Common.AsyncOperation.AsyncOperation;
using Devart.Shell.Common.Utils;
using System.IO;
using System.Text;
using System.Diagnostics;

namespace Devart.SytaTor.SqlServer.Profiler
{
	internal class MsSqlProfilerMonitor : AsyncOperation
	{
		/// <summary>
		/// These are format templates. {0} and {1} take the session id or the plan handle string
		/// from ToHexWithPrefix, which is inserted into the SQL text as is.
		/// </summary>
		private const string SelectRequests = "SELECT plan_handle FROM sys.dm_exec_requests WHERE session_id={0}";
		private const string SelectQueryPlan = "SELECT query_plan FROM sys.dm_exec_query_plan({0})";
		private const string SelectQueryProfiles = "SELECT * FROM sys.dm_exec_query_profiles WHERE plan_handle = {0} AND session_id = {1}";

		private int sessionId;
		private IDataConnectionSupport connectionSupport;
		/// <summary>
		/// Shared by all the query helpers, so it is only usable inside DoWork's using block, which
		/// also assigns its connection.
		/// </summary>
		private IDbCommandExtension command;

		public MsSqlProfilerMonitor(int sessionId, IDataConnectionSupport connectionSupport)
			: base(null)
		{
			this.sessionId = sessionId;
			this.connectionSupport = connectionSupport;
		}

		/// <summary>
		/// Lets callers check beforehand that ServerVersionNumber is at least 12000000, the minimum
		/// this monitor accepts.
		/// </summary>
		public static bool CanRun(IServerInformation serverInfo)
		{
			return serverInfo.ServerVersionNumber >= 12000000;
		}

		public event EventHandler<EventArgs<ShowPlanXML>> Started;
		public event EventHandler<EventArgs<ProfilerMonitorInfo>> Progress;

		protected override void DoWork()
		{
			IDbConnectionExtension connection = null;

			try
			{
				// The connection stays locked for the whole run and is released in finally, so a
				// cancel or an exception still unlocks it.
				connection = connectionSupport.LockIDbConnection(null);
				using (this.command = this.connectionSupport.CreateCommand(string.Empty))
				{
					this.command.Connection = connection;
					string planHandle = GetPlanHandle();

					// A null handle here means the wait was cancelled before the session showed a
					// usable plan handle.
					if (CancelRequested || planHandle == null)
						return;

					string planXml = GetXmlOfQueryPlan(planHandle);

					// Null XML means the wait was cancelled, or the session's plan handle changed
					// before the plan could be read.
					if (CancelRequested || planXml == null)
						return;

					ShowPlanXML showPlanXML = GetQueryPlan(planXml);
					// Started fires before sampling begins, so handlers have the plan before the
					// first Progress event.
					FireAsync(Started, this, new EventArgs<ShowPlanXML>(showPlanXML));

					this.Profile(planHandle);
				}

				return;
			}
			catch (System.Data.Common.DbException)
			{
				throw;
			}
			catch (InvalidOperationException)
			{
				throw;
			}
			finally
			{
				if (connection != null)
					connectionSupport.UnlockIDbConnection(connection);
			}
		}

		/// <summary>
		/// Blocks the caller. After Cancel, each polling loop sees CancelRequested within one
		/// sleep-and-query round, DoWork returns, and WaitForCompletion ends.
		/// </summary>
		public void Stop()
		{
			if (!IsDone)
				{ Cancel(); WaitForCompletion(); }
		}

		/// <summary>
		/// Re-reads the session's current plan_handle and reports whether it still equals the given
		/// string. A missing row, a non-binary value or a handle whose bytes are all zero counts as
		/// not existing.
		/// </summary>
		private bool PlanHandleExist(string planHandle)
		{
			byte[] result = null;

			command.CommandText = string.Format(SelectRequests, sessionId);
			using (IDataReader reader = command.ExecuteReader())
			{
				if (reader.Read())
				{
					result = reader.GetValue(0) as byte[];
				}
			}

			if (result == null)
				return false;

			if (result.All(e => e == 0))
				return false;

			return string.Equals(MiscUtils.ToHexWithPrefix(result), planHandle, StringComparison.Ordinal);
		}
		
		/// <summary>
		/// Returns the session's plan handle as a string. A missing row, a non-binary value or a
		/// handle whose bytes are all zero counts as not ready. Polling continues until a usable
		/// handle appears or cancellation is requested, and then returns null.
		/// </summary>
		private string GetPlanHandle()
		{
			byte[] result = null;
			command.CommandText = string.Format(SelectRequests, sessionId);

			using (IDataReader reader = command.ExecuteReader())
			{
				if (reader.Read())
				{
					result = reader.GetValue(0) as byte[];
					if (result == null || result.All(e => e == 0))
						result = null;
				}
			}

			// The first read happens with no delay. The 250 ms polling starts only if that read
			// found nothing usable.
			if (result == null && !CancelRequested)
			{
				do
				{
					Thread.Sleep(250);

					using (IDataReader reader = command.ExecuteReader())
					{
						if (reader.Read())
						{
							result = reader.GetValue(0) as byte[];
							if (result == null || result.All(e => e == 0))
								result = null;
						}
					}

				} while (result == null && !CancelRequested);
			}

			if (result == null)
				return null;

			return MiscUtils.ToHexWithPrefix(result);
		}
		
		/// <summary>
		/// Keeps the raw XML next to the object model. It also sets Actual, Live and
		/// HasLiveStatistics, so consumers treat the result as a live actual plan.
		/// </summary>
		private ShowPlanXML GetQueryPlan(string xml)
		{
			XmlSerializer reader = new XmlSerializer(typeof(ShowPlanXML));
			ShowPlanXML plan = (ShowPlanXML)reader.Deserialize(new StringReader(xml));
			plan.Xml = xml;
			plan.Actual = plan.Live = plan.HasLiveStatistics = true;
			return plan;
		}

		/// <summary>
		/// Retries every 125 ms while the same handle is still current for the session. Returns
		/// null on cancellation, or once PlanHandleExist reports that the handle is gone.
		/// </summary>
		private string GetXmlOfQueryPlan(string handle)
		{
			string query = string.Format(SelectQueryPlan, handle);

			command.CommandText = query;
			string xml = command.ExecuteScalar() as string;

			if (xml == null)
			{
				Thread.Sleep(125);

				// PlanHandleExist overwrites command.CommandText, so the plan query text is
				// assigned again before each retry.
				while (!this.CancelRequested && this.PlanHandleExist(handle))
				{
					command.CommandText = query;
					xml = command.ExecuteScalar() as string;

					if (xml == null)
					{
						Thread.Sleep(125);
					}
					else
					{
						return xml;
					}
				}
			}

			return xml;
		}

		/// <summary>
		/// Samples every 300 ms until cancelled. CommandText is set only once, which works because
		/// no other helper uses the command during this loop.
		/// </summary>
		private void Profile(object planHandle)
		{
			if (CancelRequested)
				return;

			command.CommandText = string.Format(SelectQueryProfiles, planHandle, sessionId);

			do
			{
				ProfilerMonitorInfo i = null;
				// The reader is fully read and disposed before the event fires, so handlers
				// receive plain values rather than an open reader.
				using (IDataReader reader = command.ExecuteReader())
				{
					i = new ProfilerMonitorInfo(reader);
				}

				// Samples with no operator rows are not reported.
				if (i != null && i.Operators.Length > 0)
				{
					FireAsync(this.Progress, this, new EventArgs<ProfilerMonitorInfo>(i));
				}

				Thread.Sleep(300);
			} while (!CancelRequested);
		}
	}

	[DebuggerDisplay("Operators Count={Operators.Length}")]
	internal class ProfilerMonitorInfo
	{
		/// <summary>
		/// Reads every remaining row of the reader into one OperatorCounterInfo each, then merges
		/// the per-thread rows.
		/// </summary>
		public ProfilerMonitorInfo(IDataReader reader)
		{
			List<OperatorCounterInfo> operators = new List<OperatorCounterInfo>();

			while (reader.Read())
			{
				operators.Add(new OperatorCounterInfo(reader));
			}
			this.GroupByThreads(operators);
		}
		public OperatorCounterInfo[] Operators { get; private set; }

		/// <summary>
		/// For each row with ThreadId above 0, collects every other row with the same NodeId, nulls
		/// their slots, and replaces the row with one combined entry whose ThreadId is 0. Example:
		/// (node 3, thread 1), (node 3, thread 2) and (node 4, thread 0) become a merged node 3
		/// with thread 0, plus the unchanged node 4.
		/// </summary>
		private void GroupByThreads(List<OperatorCounterInfo> operators)
		{
			List<OperatorCounterInfo> lst = null;
			for (int i = 0; i < operators.Count; i++)
			{
				OperatorCounterInfo op1 = operators[i];
				if (op1 == null)
					continue;

				if (op1.ThreadId > 0)
				{
					for (int j = 0; j < operators.Count; j++)
					{
						if (j == i)
							continue;

						OperatorCounterInfo op2 = operators[j];
						if (op2 == null)
							continue;

						if (op2.NodeId == op1.NodeId)
						{
							if (lst == null)
								lst = new List<OperatorCounterInfo>();

							lst.Add(op2);
							// Nulling the slot keeps the outer loop from merging this row again
							// when it reaches it.
							operators[j] = null;
						}
					}

					if (lst != null && lst.Count>0)
					{
						lst.Add(op1);
						operators[i] = new OperatorCounterInfo(lst);
						// The same list is reused for the next node, so it is cleared rather than
						// set back to null.
						lst.Clear();
					}
				}
			}

			// Slots are only nulled after lst has been created, so a null lst means there are no
			// nulls to filter out.
			if (lst == null)
				this.Operators = operators.ToArray();
			else
				this.Operators = operators.Where(o => o != null).ToArray();
		}
	}

	[DebuggerDisplay("{PhysicalOperatorName} Node ID:{NodeId} Thread ID:{ThreadId}")]
	internal class OperatorCounterInfo
	{
		/// <summary>
		/// Reads columns by position from the SELECT * result, so the view's column order must
		/// match these ordinals. A NULL column leaves its property null, or 0 for ThreadId,
		/// ElapsedTime and CpuTime.
		/// </summary>
		public OperatorCounterInfo(IDataReader reader)
		{
			if (!reader.IsDBNull(4))
				this.PhysicalOperatorName = reader.GetString(4);

			if (!reader.IsDBNull(5))
				this.NodeId = reader.GetInt32(5);

			if (!reader.IsDBNull(6))
				this.ThreadId = reader.GetInt32(6);

			if (!reader.IsDBNull(8))
				this.RowCount = (ulong)reader.GetInt64(8);

			if (!reader.IsDBNull(9))
				this.RewindCount = reader.GetInt64(9);

			if (!reader.IsDBNull(10))
				this.RebindCount = reader.GetInt64(10);

			if (!reader.IsDBNull(11))
				this.EndOfScanCount = reader.GetInt64(11);

			if (!reader.IsDBNull(12))
				this.EstimateRowCount = (ulong)reader.GetInt64(12);

			if (!reader.IsDBNull(13))
				this.FirstActiveTime = reader.GetInt64(13);

			if (!reader.IsDBNull(14))
				this.LastActiveTime = reader.GetInt64(14);

			if (!reader.IsDBNull(15))
				this.OpenTime = reader.GetInt64(15);

			if (!reader.IsDBNull(18))
				this.CloseTime = reader.GetInt64(18);

			if (!reader.IsDBNull(19))
				this.ElapsedTime = reader.GetInt64(19);

			if (!reader.IsDBNull(20))
				this.CpuTime = reader.GetInt64(20);

			if (!reader.IsDBNull(24))
				this.ScanCount = reader.GetInt64(24);

			if (!reader.IsDBNull(25))
				this.LogicalReadCount = reader.GetInt64(25);

			if (!reader.IsDBNull(26))
				this.PhysicalReadCount = reader.GetInt64(26);

			if (!reader.IsDBNull(27))
				this.ReadAheadCount = reader.GetInt64(27);

			if (!reader.IsDBNull(28))
				this.WritePageCount = reader.GetInt64(28);
		}

		/// <summary>
		/// Combines rows of one node. NodeId and PhysicalOperatorName come from the first row,
		/// RowCount and EstimateRowCount are summed, FirstActiveTime and OpenTime take the minimum,
		/// and LastActiveTime and CloseTime take the maximum. Every other counter keeps its
		/// default. ThreadId 0 keeps GroupByThreads from treating the result as a per-thread row.
		/// </summary>
		public OperatorCounterInfo(List<OperatorCounterInfo> operators)
		{
			OperatorCounterInfo op = operators[0];

			this.ThreadId = 0;
			this.NodeId = op.NodeId;
			this.PhysicalOperatorName = op.PhysicalOperatorName;

			for (int i = 0; i < operators.Count; i++)
			{
				op = operators[i];

				// Null counts are skipped, and the total stays null only when every row lacks the
				// count. Example: 10, null and 5 give 15.
				if (op.RowCount != null)
				{
					if (this.RowCount == null)
						this.RowCount = op.RowCount;
					else
						this.RowCount = this.RowCount + op.RowCount;
				}

				if (op.EstimateRowCount != null)
				{
					if (this.EstimateRowCount == null)
						this.EstimateRowCount = op.EstimateRowCount;
					else
						this.EstimateRowCount = this.EstimateRowCount + op.EstimateRowCount;
				}

				if (op.FirstActiveTime != null)
				{
					if (this.FirstActiveTime == null)
						this.FirstActiveTime = op.FirstActiveTime;
					else if (this.FirstActiveTime > op.FirstActiveTime)
						this.FirstActiveTime = op.FirstActiveTime;
				}

				if (op.LastActiveTime != null)
				{
					if (this.LastActiveTime == null)
						this.LastActiveTime = op.LastActiveTime;
					else if (this.LastActiveTime < op.LastActiveTime)
						this.LastActiveTime = op.LastActiveTime;
				}

				// Zero or null values are ignored, so they never win the minimum or maximum.
				// Example: open times 0, 40 and 25 give 25.
				if (op.OpenTime != null && op.OpenTime > 0)
				{
					if (this.OpenTime == null)
						this.OpenTime = op.OpenTime;
					else if (this.OpenTime > op.OpenTime)
						this.OpenTime = op.OpenTime;
				}

				if (op.CloseTime != null && op.CloseTime > 0)
				{
					if (this.CloseTime == null)
						this.CloseTime = op.CloseTime;
					else if (this.CloseTime < op.CloseTime)
						this.CloseTime = op.CloseTime;
				}
			}
		}

		public long? FirstActiveTime { get; private set; }
		public long? LastActiveTime { get; private set; }
		public long? OpenTime { get; private set; }
		public long? CloseTime { get; private set; }

		public string PhysicalOperatorName { get; private set; }

		public int? NodeId { get; private set; }

		public int ThreadId { get; private set; }

		public ulong? RowCount { get; private set; }

		public long? RewindCount { get; private set; }

		public long? RebindCount { get; private set; }

		public long? EndOfScanCount { get; private set; }

		public ulong? EstimateRowCount { get; private set; }

		public long ElapsedTime { get; private set; }

		public long CpuTime { get; private set; }

		public long? ScanCount { get; private set; }

		public long? LogicalReadCount { get; private set; }

		public long? PhysicalReadCount { get; private set; }

		public long? ReadAheadCount { get; private set; }

		public long? WritePageCount { get; private set; }
	}
}
