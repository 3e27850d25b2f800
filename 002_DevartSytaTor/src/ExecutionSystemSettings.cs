#region Using Directives

using System;

using Devart.Shell;
#endregion

namespace Devart.SytaTor
{
	/// <summary>
	/// Completion callbacks for an async operation: one for success, one carrying the exception.
	/// </summary>
	internal delegate void CompletedDelegate(AsyncOperationEventArgs e);

	internal delegate void FailedDelegate(AsyncExceptionEventArgs e);

	/// <summary>
	/// The bool result goes back to the code that invokes the delegate, which decides what it
	/// means.
	/// </summary>
	internal delegate bool ExceptionHandlerDelegate(Exception e);

	internal delegate bool OnStartInvoker();

	/// <summary>
	/// Connection lock mode
	/// </summary>
	public enum ConnectionLockingMode
	{
		/// <summary>
		/// Connection can be locked to share execution context between several
		/// execution unit
		/// </summary>
		MultipleConnections,

		/// <summary>
		/// Connection can be locked to share execution context between several
		/// execution unit and execute requests in synchronous maner
		/// </summary>
		SingleExclusiveConnection,

		/// <summary>
		/// Connection can be locked to share execution context between several
		/// execution unit but execution of next request cannot start untill 
		/// previous is completed (unless IDbAlias is frozen)
		/// </summary>
		SingleSharedConnection
	}
}
