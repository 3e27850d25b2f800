/*
 * Delegate signatures for async operation and exception callbacks, exception filters and
 * parameterless condition checks.
 */
using System;

namespace CorePlayground
{
	internal delegate void AsyncOperationCallback(Devart.Shell.AsyncOperationEventArgs e);
	internal delegate void AsyncExceptionCallback(Devart.Shell.AsyncExceptionEventArgs e);
	internal delegate bool ExceptionPredicate(Exception ex);
	internal delegate bool ConditionCheck();
}
