/*
 * Checks the stored revision items in to the context's repository with the stored comment, through
 * a client from the version-control client manager. Items and comment must be set through the
 * setters before Execute reads them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Devart.SytaTor.VersionControl;
using Devart.Shell.Common;
using Devart.Shell;


namespace Tasks.VersionControl
{
	internal class CheckInTask : App.Tasks.TaskBase
	{
		private IList<IRevisionItem> revisionItems;

		private string comment;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public CheckInTask(TaskContext context, App.Services.ServiceContext serviceContext) : base(context, serviceContext)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public IList<IRevisionItem> GetRevisionItems()
		{
			return revisionItems;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetRevisionItems(IList<IRevisionItem> value)
		{
			revisionItems = value;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public string GetComment()
		{
			return comment;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetComment(string value)
		{
			comment = value;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void Execute(CancellationToken token)
		{
			var manager = ServiceManager.Container.Resolve<IVersionControlClientManager>();
			var client = manager.GetClient(GetContext().SleIk1qtem().RepositoryInfo);
			try
			{
				// A cancellation that arrives before the check-in starts throws here without
				// touching the repository.
				token.ThrowIfCancellationRequested();
				// While CheckIn runs, cancelling the token calls client.Cancel. Disposing the
				// registration afterwards stops a later cancellation from reaching a released
				// client.
				using (token.Register(client.Cancel))
				{
					client.CheckIn(GetRevisionItems(), GetComment());
				}
				// Surfaces a cancellation that arrived during CheckIn as
				// OperationCanceledException, even if CheckIn returned normally.
				token.ThrowIfCancellationRequested();
			}
			finally
			{
				// Runs on success, cancellation and failure alike, so the client is always
				// returned once it has been obtained.
				manager.ReleaseClient(client);
			}
		}
	}
}
