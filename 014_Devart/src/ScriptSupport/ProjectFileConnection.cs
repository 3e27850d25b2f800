using System;
using System.Collections.Generic;
using System.IO;
using Devart.SytaTor.UI.FindReplace;
using Devart.Shell;

namespace ScriptSupport
{
	/// <summary>
	/// Represents script container built from the project's build order.
	/// </summary>
	class ProjectFileConnection : FileConnection
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectFileConnection"/> class.
		/// </summary>
		/// <param name="container">
		/// The <see cref="IIocContainer"/> container.
		/// </param>
		/// <param name="folder">
		/// Folder with the script.
		/// </param>
		public ProjectFileConnection(IIocContainer container, DirectoryInfo folder)
			: this(container, folder, null) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectFileConnection"/> class.
		/// </summary>
		/// <param name="container">
		/// The <see cref="IIocContainer"/> container.
		/// </param>
		/// <param name="folder">
		/// Folder with the script.
		/// </param>
		/// <param name="fileFilter">
		/// File filter.
		/// </param>
		public ProjectFileConnection(IIocContainer container, DirectoryInfo folder, Func<FileInfo, bool> fileFilter)
			: base(container, folder, fileFilter) { }

		/// <summary>
		/// Retrieves existing script files in the project's build order.
		/// </summary>
		protected override IEnumerable<FileInfo> GetFiles()
		{
			var files = new List<FileInfo>();
			// ServerInformation must be set to an IProjectConfiguration before Open, or the cast
			// throws.
			var configuration = (IProjectConfiguration)ServerInformation;
			foreach (IProjectItem item in configuration.BuildOrder.Items)
			{
				// Every build order item is taken to be a FileItem; any other item type would make
				// the cast throw.
				var file = new FileInfo(((FileItem)item).Path);
				// Build order entries whose files are missing or filtered out are skipped, and the
				// rest keep the project's order.
				if (file.Exists && IsValidSqlFile(file))
				{
					files.Add(file);
				}
			}
			// A fixed list is returned, so Count and repeated reads see the build order as it was
			// when the connection was opened.
			return files;
		}
	}
}
