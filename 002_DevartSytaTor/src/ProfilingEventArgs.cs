/*
 * Passes the operation and parameter of existing async-operation arguments to the base, adding a
 * read-only PlanOnly flag.
 */
using Devart.Shell;

namespace Devart.SytaTor
{
	internal class ProfilingEventArgs : AsyncOperationEventArgs
	{
		private bool planOnly;

		public ProfilingEventArgs(AsyncOperationEventArgs args, bool planOnly)
			:base(args.AsyncOperation, args.Parameter)
		{
			this.planOnly = planOnly;
		}

		public bool PlanOnly
		{
			get { return planOnly; }
		}
	}
}
