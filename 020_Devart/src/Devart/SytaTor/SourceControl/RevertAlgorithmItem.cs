using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Devart.SytaTor.VersionControl;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.SourceControl
{
    /// <summary>
    /// Represents the algorithm item for revert operation.
    /// </summary>
    /// <seealso cref="Devart.SytaTor.SourceControl.AlgorithmItem" />
    [Serializable]
    internal class RevertAlgorithmItem : AlgorithmItem
    {
        /// <summary>
        /// Gets or sets the revision items.
        /// </summary>
        /// <value>
        /// The revision items.
        /// </value>
        public IList<IRevisionItem> RevisionItems { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RevertAlgorithmItem"/> class.
        /// </summary>
        /// <param name="sourceControlModel">The source control model.</param>
        /// <param name="properties">The source control properties.</param>
        public RevertAlgorithmItem(SourceControlModel sourceControlModel, SourceControlProperties properties)
            : base(sourceControlModel, properties)
        {
        }

        /// <summary>
        /// Executes an algorithm item.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        protected override void ExecuteInternal(CancellationToken cancellationToken)
        {
            var clientManager = ServiceManager.Container.Resolve<IVersionControlClientManager>();
            // The client comes from the shared manager and is always returned in the finally block
            // below.
            var client = clientManager.GetClient(this.SourceControlModel.Link.RepositoryInfo);
            try
            {
                foreach (var revisionItem in this.RevisionItems)
                {
                    // Only added files are deleted by hand; the version control revert below
                    // handles all other change types.
                    if (revisionItem.ChangeType == ChangeType.Added)
                    {
                        try
                        {
                            // The repository path is translated to a local file path before it is
                            // deleted.
                            var addedFilePath = VersionControlFactory.CreatePath(this.SourceControlModel.Link.RepositoryInfo, this.SourceControlModel.Link.SourceFolderPath).TranslatePath(revisionItem.Path, RepositoryPathType.Local);
                            if (File.Exists(addedFilePath))
                                File.Delete(addedFilePath);

                            string directoryPath = Path.GetDirectoryName(addedFilePath);
                            // A folder is removed only when it has no files or subfolders left and
                            // is not the repository root.
                            if (!Equals(client.RepositoryInfo.LocalFolder, directoryPath) && !Directory.EnumerateFileSystemEntries(directoryPath).Any())
                            {
                                Directory.Delete(directoryPath, true);
                            }
                        }
                        catch (Exception exception)
                        {
                            // A failure on one file is logged and skipped, so the other files and
                            // the final revert still run.
                            Tracer.WriteException(exception);
                        }
                    }
                }

                // The revert is passed null rather than the selected items.
                client.Revert(null);
            }
            finally
            {
                clientManager.ReleaseClient(client);
            }
        }
    }
}
