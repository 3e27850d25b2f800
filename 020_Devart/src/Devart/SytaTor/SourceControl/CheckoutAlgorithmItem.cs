/*
 * Checks out the repository linked to the model with a client borrowed from the resolved manager.
 * The client's Cancel is tied to the token while CheckOut runs, and the finally block hands the
 * client back even when CheckOut fails.
 */
using System.Runtime.CompilerServices;
using System.Threading;
using Devart.SytaTor.VersionControl;
using Devart.Shell;

namespace Devart.SytaTor.SourceControl
{
	internal class CheckoutAlgorithmItem : AlgorithmItem
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CheckoutAlgorithmItem(SourceControlModel sourceControlModel, SourceControlProperties properties) : base(sourceControlModel, properties)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void ExecuteInternal(CancellationToken cancellationToken)
		{
			var clientManager = ServiceManager.Container.Resolve<IVersionControlClientManager>();

			IVersionControlClient client = clientManager.GetClient(SourceControlModel.Link.RepositoryInfo);
			try
			{
				cancellationToken.ThrowIfCancellationRequested();
				using (cancellationToken.Register(client.Cancel))
				{
					client.CheckOut();
				}
			}
			finally
			{
				clientManager.ReleaseClient(client);
			}
			// Checking again after the client is released turns a cancellation that came during
			// CheckOut into an exception, even if CheckOut returned.
			cancellationToken.ThrowIfCancellationRequested();
		}
	}
}
