/*
 * Runs a version-control check-out as a cancellable task: it gets a client for the target's
 * repository from the manager, forwards cancel requests to the client's Cancel during CheckOut,
 * and returns the client in a finally block.
 */
using System.Runtime.CompilerServices;
using System.Threading;
using App.Services;
using App.Tasks;
using Devart.SytaTor.VersionControl;
using Devart.Shell;

namespace CheckOutTasks
{
	internal class CheckOutTask : TaskBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CheckOutTask(TaskContext context, ServiceContext services) : base(context, services)
		{

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Execute(CancellationToken cancellationToken)
		{
			IVersionControlClientManager clientManager = ServiceManager.Container.Resolve<IVersionControlClientManager>();
			IVersionControlClient client = clientManager.GetClient(GetContext().GetTarget().RepositoryInfo);

			try
			{
				cancellationToken.ThrowIfCancellationRequested();

				using (cancellationToken.Register(client.Cancel))
				{
					client.CheckOut(null, null);
				}
			}
			finally
			{
				clientManager.ReleaseClient(client);
			}

			// A cancel that arrived during CheckOut surfaces here, after the client has been
			// released.
			cancellationToken.ThrowIfCancellationRequested();
		}
	}
}
