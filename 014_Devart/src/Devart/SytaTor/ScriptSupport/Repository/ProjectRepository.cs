/*
 * Lists only the existing files of the project's build order, in that order; unlike the base Open,
 * it starts no watcher and leaves IsOutdated unchanged.
 */
using System.Collections.Generic;
using System.IO;
using Devart.SytaTor.Repository;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ScriptSupport.Repository
{
	internal class ProjectRepository : FolderRepository
	{
		public ProjectRepository(IIocContainer container, DirectoryInfo directory) : base(container, directory)
		{}

		public override void Open()
		{
			this.files = new List<FileInfo>();
			foreach (FileItem item in ((IProjectConfiguration)this.ServerInformation).BuildOrder.Items)
			{
				if(item.Exists)
					this.files.Add(new FileInfo(item.Path));
			}
			this.enumerator = this.files.GetEnumerator();
		}
	}
}
