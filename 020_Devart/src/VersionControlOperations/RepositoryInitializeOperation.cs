/*
 * Initializes a local repository as a cancellable asynchronous operation. DoWork obtains a version
 * control client from the manager, checks for cancellation, initializes the repository and
 * releases the client in a finally block, wrapping version control errors in
 * OperationWrapperException. DoCancel forwards cancellation to the client while one is held.
 */
using System;
using Devart.Shell;
using Devart.Shell.Common.AsyncOperation;
using Devart.SytaTor.VersionControl;

namespace VersionControlOperations
{
    internal class RepositoryInitializeOperation:AsyncOperation
    {
        private readonly IVersionControlClientManager vccm;
        private readonly IRepositoryInfo repInfo;
        /// <summary>
        /// Set by DoWork so DoCancel can reach the active client.
        /// </summary>
        private IVersionControlClient client;
        public RepositoryInitializeOperation(IIocContainer container, IRepositoryInfo repInfo)
            : base(null)
        {
            vccm = container.Resolve<IVersionControlClientManager>();
            this.repInfo = repInfo;
        }
        
        protected override void DoCancel()
        {
            base.DoCancel();
            if (client != null)
                client.Cancel();
        }

        protected override void DoWork()
        {
            try
            {
                client = vccm.GetClient(repInfo);
            }
            catch (VersionControlException e)
            {
                throw new OperationWrapperException(e);
            }
            try
            {
                // Skips initialization if cancellation came while the client was being obtained;
                // the finally block still releases it.
                if(CancelRequested)
                {
                    throw new OperationCanceledException();
                }
                client.InitializeLocalRepository();
            }
            catch (VersionControlException e)
            {
                throw new OperationWrapperException(e);
            }
            finally
            {
                vccm.ReleaseClient(client);
            }
            // A cancel that arrives during initialization is reported only after the client is
            // released.
            if(CancelRequested)
            {
                throw new OperationCanceledException();
            }
        }
    }
}
