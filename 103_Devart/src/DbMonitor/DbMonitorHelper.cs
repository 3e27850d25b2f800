/*
 * Declares internal enums for monitor levels, client event kinds and severities, plus a writer and
 * info interface pair. The pair's setters and getters mirror each other for a byte priority, an
 * int count and a string message.
 */
using System.Data.Common;
using System.Drawing.Design;
using System.Security;
using Devart.Data.Salesforce.Reflection;

namespace Devart.DbMonitor
{
	/// <summary>
	/// Value5 has no initializer, so it takes 5 from Value4 = 4. No member has the value 3.
	/// </summary>
	internal enum MonitorLevel
	{
		Value1 = 1,
		Value2 = 2,
		Value4 = 4,
		Value5,
		Value6 = 6
	}

	internal enum MonitorClientEventType
	{
		AppStarted,
		AppFinished,
		Connect,
		Disconnect,
		BeginTransaction,
		Commit,
		Rollback,
		Savepoint,
		Prepare,
		Unprepare,
		Execute,
		Fetch,
		Blob,
		ObjectCreate,
		ObjectDestroy,
		ConnectionPool,
		Misc
	}

	internal enum MonitorSeverity
	{
		Value0,
		Value1,
		Value2,
		Value3,
		Value4,
		Value5
	}

	internal interface IMonitorWriter
	{
		void SetPriority(byte priority);

		void SetCount(int count);

		void SetMessage(string message);
	}

	internal interface IMonitorInfo
	{
		byte GetPriority();

		int GetCount();

		string GetMessage();
	}
}
