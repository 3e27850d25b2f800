/*
 * Task whose execution does no work: it throws OperationCanceledException if the token is already
 * cancelled and otherwise returns at once.
 */
using System.Threading;


namespace Tasks.NoOp
{
	internal class NoOpTask : App.Tasks.TaskBase
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public NoOpTask(TaskContext context, App.Services.ServiceContext serviceContext) : base(context, serviceContext)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void Execute(CancellationToken token)
		{
			token.ThrowIfCancellationRequested();
		}
	}
}
