using System;
using Devart.Shell;

namespace Devart.SytaTor
{
	/// <summary>
	/// Static class containing methods, extending <see cref="IAsyncOperation"/> class.
	/// </summary>
	public static class AsyncOperationExtensions
	{
		#region methods

		/// <summary>
		/// Check whether operation was cancelled and throw an exception if true.
		/// </summary>
		/// <remarks>This method extends <see cref="IAsyncOperation"/> class by thrown an exception
		/// when the request for cancelling operation was received.</remarks>
		/// <param name="operation">Any async operation, supporting responding for cancel requests.</param>
		public static void ThrowThenCanceled(this IAsyncOperation operation)
		{
			// A null operation counts as never cancelled, so callers can pass an optional
			// operation without checking it first.
			if ((operation != null) && operation.CancelRequested)
				throw new OperationCanceledException();
		}

		#endregion
	}
}
