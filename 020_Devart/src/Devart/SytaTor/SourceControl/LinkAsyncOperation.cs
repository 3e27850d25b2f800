/*
 * Links a repository by getting a version control client for it and initializing its local
 * repository, as async work that can be cancelled. DoWork gets the client from the manager and
 * hands it back once initialization ends, whether that succeeds or not. DoCancel can run while
 * DoWork is in progress and passes the cancel on to that same client. Version control failures
 * come out as LinkException.
 */
using System;

using Devart.SytaTor.VersionControl;
using Devart.Shell;

namespace Devart.SytaTor.SourceControl
{
    internal class LinkAsyncOperation : Devart.Shell.Common.AsyncOperation.AsyncOperation
    {
        private IVersionControlClientManager clientManager;
        private IRepositoryInfo repositoryInfo;
        private IVersionControlClient client;

        public LinkAsyncOperation(Devart.Shell.IIocContainer container, IRepositoryInfo repositoryInfo)
            : base(null, true)
        {
            clientManager = container.Resolve<IVersionControlClientManager>();
            this.repositoryInfo = repositoryInfo;
        }

        protected override void DoCancel()
        {
            base.DoCancel();
            // client stays null until DoWork has obtained one, so an early cancel has no client to
            // pass on to.
            if (client != null)
                client.Cancel();
        }

        protected override void DoWork()
        {
            try
            {
                client = clientManager.GetClient(repositoryInfo);
            }
            catch (VersionControlException e)
            {
                throw new LinkException(e);
            }
            try
            {
                if (CancelRequested)
                    throw new System.OperationCanceledException();

                client.InitializeLocalRepository();
            }
            catch (VersionControlException e)
            {
                throw new LinkException(e);
            }
            finally
            {
                // Runs whether initialization succeeded, failed or was cancelled. If GetClient
                // itself threw, this block is never reached and nothing is released.
                clientManager.ReleaseClient(client);
            }

            if (CancelRequested)
                throw new System.OperationCanceledException();
        }
    }
}
