using System;
using System.Collections.Generic;
using System.Threading;
using Devart.SytaTor.VersionControl;
using Devart.Shell;

namespace Devart.SytaTor.SourceControl
{
    /// <summary>
    /// Represent the algorithm item for commit operation.
    /// </summary>
    /// <seealso cref="Devart.SytaTor.SourceControl.AlgorithmItem" />
    [Serializable]
    internal class CheckinAlgorithmItem : AlgorithmItem
    {
        /// <summary>
        /// Gets or sets the revision items.
        /// </summary>
        /// <value>
        /// The revision items.
        /// </value>
        public IList<IRevisionItem> RevisionItems { get; set; }

        /// <summary>
        /// Gets or sets the comment.
        /// </summary>
        /// <value>
        /// The comment.
        /// </value>
        public string Comment { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckinAlgorithmItem"/> class.
        /// </summary>
        /// <param name="sourceControlModel">The source control model.</param>
        /// <param name="properties">The source control properties.</param>
        public CheckinAlgorithmItem(SourceControlModel sourceControlModel, SourceControlProperties properties)
            : base(sourceControlModel, properties)
        {
        }

        /// <summary>
        /// Executes an algorithm item.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        protected override void ExecuteInternal(CancellationToken cancellationToken)
        {
            // The client comes from the shared manager and must be handed back; the finally block
            // returns it even when the check-in throws or is cancelled.
            var clientManager = ServiceManager.Container.Resolve<IVersionControlClientManager>();
            var client = clientManager.GetClient(this.SourceControlModel.Link.RepositoryInfo);

            try
            {
                cancellationToken.ThrowIfCancellationRequested();

                // While the check-in runs, cancelling the token calls client.Cancel, so a long
                // commit can be stopped. The registration is removed when the using block ends.
                using (cancellationToken.Register(() => client.Cancel()))
                {
                    // Work items are linked only for a TFS repository whose model holds
                    // "TfsAssociatedTasks". That entry must be a Dictionary<int,
                    // WorkItemAssociation> or the cast throws.
                    if (client.RepositoryInfo.VersionControl == VersionControlType.Tfs && this.SourceControlModel.Properties.ContainsKey("TfsAssociatedTasks"))
                    {
                        ((ITfsClient)client).CheckIn(this.RevisionItems, this.Comment, (Dictionary<int, WorkItemAssociation>)this.SourceControlModel.Properties["TfsAssociatedTasks"]);
                        // This early return skips the final cancellation check that the plain
                        // check-in path runs.
                        return;
                    }

                    client.CheckIn(this.RevisionItems, this.Comment);
                }
            }
            finally
            {
                clientManager.ReleaseClient(client);
            }

            // If cancellation came during a check-in that still returned normally, the step is
            // reported as cancelled here.
            cancellationToken.ThrowIfCancellationRequested();
        }
    }
}
