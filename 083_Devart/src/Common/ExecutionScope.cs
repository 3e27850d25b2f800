/*
 * Tracks how deeply one error-handling scope over a CRConnection is nested. Enter raises the depth
 * and returns this object, and Dispose lowers it, so each Enter needs one Dispose. Only the
 * outermost level passes errors on to the connection, and all state resets when the depth returns
 * to zero.
 */
using System;

namespace Devart.Common
{
	internal class ExecutionScope : CommandDescriptor, IDisposable
	{
		CRConnection context;
		int transactionCount = 0;
		int affectedRows = 0;
		ErrorAction doVerdict = ErrorAction.Retry;

		bool autocommitState = false;

		internal ExecutionScope(CRConnection context)
		{
			this.context = context;
		}
		
		public CommandDescriptor Enter()
		{
			return Enter(false);
		}

		public CommandDescriptor Enter(bool autocommitState)
		{
			transactionCount++;
			// Only the outermost Enter records the autocommit flag; nested calls keep the first
			// value.
			if (transactionCount <= 1)
				this.autocommitState = autocommitState;
			return this;
		}

		public ErrorAction Evaluate(object sender, ErrorScope scope, ErrorAction defaultVerdict, Exception e)
		{
			if (doVerdict == ErrorAction.Retry && defaultVerdict == ErrorAction.Abort)
				doVerdict = ErrorAction.Abort;

			if (transactionCount <= 1)
				return context.a(sender, scope, defaultVerdict, e, ref affectedRows, autocommitState);
			return ErrorAction.Abort;
		}

		public void Dispose()
		{
			transactionCount--;
			if (transactionCount == 0)
			{
				doVerdict = ErrorAction.Retry;
				affectedRows = 0;
				autocommitState = false;
			}
		}
	} 
}
