/*
 * Reverts local changes in the project's version-control working copy. For items whose ChangeType
 * is 0, the working file and any folder it leaves empty are removed first. A failure on one item
 * is traced and the loop moves on. The client then reverts with a null argument and is released in
 * the finally block, even when the revert throws.
 */
using App.Services;
using App.Tasks;
using Devart.SytaTor.VersionControl;
using Devart.Shell;
using Devart.Shell.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
namespace VersionControlRevert
{
	internal class RevertChangesTask : TaskBase
	{
		private IList<IRevisionItem> m_revisionItems;

		public RevertChangesTask(TaskContext context, ServiceContext services) : base(context, services)
		{
		}

		public IList<IRevisionItem> GetRevisionItems()
		{
			return this.m_revisionItems;
		}

		public void SetRevisionItems(IList<IRevisionItem> value)
		{
			this.m_revisionItems = value;
		}

		protected override void Execute(CancellationToken cancellationToken)
		{
			IVersionControlClientManager sccManager = ServiceManager.Container.Resolve<IVersionControlClientManager>();
			IVersionControlClient versionControlClient = sccManager.GetClient(this.GetContext().GetDatabaseFolderInfo().RepositoryInfo);
			try
			{
				foreach (IRevisionItem current in this.GetRevisionItems())
				{
					if (current.ChangeType == 0)
					{
						try
						{
							// Translates the item's repository path into the file path that is
							// deleted below.
							string text = Devart.SytaTor.VersionControl.VersionControlFactory.CreatePath(this.GetContext().GetDatabaseFolderInfo().RepositoryInfo, this.GetContext().GetDatabaseFolderInfo().SourceFolderPath).TranslatePath(current.Path, (RepositoryPathType)4);
							if (File.Exists(text))
							{
								File.Delete(text);
							}
							string directoryName = Path.GetDirectoryName(text);
							// Removes the folder once its last file is gone, but never the
							// repository's local root. A folder that still holds subfolders
							// is kept.
							if (!object.Equals(versionControlClient.RepositoryInfo.LocalFolder, directoryName) && !Directory.EnumerateFileSystemEntries(directoryName).Any<string>())
							{
								Directory.Delete(directoryName, true);
							}
						}
						catch (Exception exc)
						{
							// Only the exception is traced, so the remaining items and the revert
							// still run.
							Tracer.WriteException(exc);
						}
					}
				}
				versionControlClient.Revert(null);
			}
			finally
			{
				sccManager.ReleaseClient(versionControlClient);
			}
		}
	}
}
