/*
 * Serves the .sql files under a directory, one at a time, as script text buffers for the base
 * repository. Open builds the file list and an enumerator, and starts a recursive watcher. Next
 * advances and loads the current file. Any .sql change marks the repository outdated until the
 * next Open. Close releases the enumerator and the watcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Devart.SytaTor.Repository;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.ScriptSupport.Parsing;
using Devart.Shell.Common.Utils;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor.ScriptSupport.Repository
{
	internal class FolderRepository : StreamFactoryRepository, IDisposable
	{
		private readonly DirectoryInfo directory;
		protected IEnumerator<FileInfo> enumerator;
		protected List<FileInfo> files;

		private readonly Func<FileInfo, bool> filter;

		private FileSystemWatcher watcher;

		public FolderRepository(IIocContainer container, DirectoryInfo directory) : this(container, directory, null)
		{}

		public FolderRepository(IIocContainer container, DirectoryInfo directory, Func<FileInfo, bool> filter) : base(container, string.Empty, null)
		{
			this.directory = directory;
			this.filter = filter;
		}

		public int Count()
		{
			// Valid only between Open and Close, since files is null otherwise.
			return this.files.Count;
		}

		public string CurrentTitle()
		{
			// Strips the directory part, keeping the leading separator: "C:\s\a.sql" in "C:\s"
			// gives "\a.sql".
			return this.enumerator.Current.FullName.Remove(0, this.enumerator.Current.DirectoryName.Length);
		}

		public override bool IsOpened {
			get { return this.enumerator != null; }
		}

		public override void Open()
		{
			this.files = this.GetFiles();
			this.enumerator = this.files.GetEnumerator();
			this.IsOutdated = false;
			// The watcher is created only once per open cycle; Close unhooks and disposes it.
			if (this.watcher == null)
			{
				this.watcher = new FileSystemWatcher(this.directory.FullName) { EnableRaisingEvents = true, IncludeSubdirectories = true};
				this.watcher.Changed += this.OnFileChanged;
				this.watcher.Deleted += this.OnFileChanged;
				this.watcher.Created += this.OnFileChanged;
				this.watcher.Renamed += this.OnFileRenamed;
			}
		}

		public override void Close()
		{
			base.Close();
			ObjectExtensions.TryDispose(this.enumerator);
			this.enumerator = null;
			this.files = null;
			if (this.watcher != null)
			{
				this.watcher.Changed -= this.OnFileChanged;
				this.watcher.Deleted -= this.OnFileChanged;
				this.watcher.Created -= this.OnFileChanged;
				this.watcher.Renamed -= this.OnFileRenamed;
				this.watcher.Dispose();
				this.watcher = null;
			}
		}

		public void Dispose()
		{
			this.Close();
		}

		public bool Next()
		{
			// Open must be called first; the location and buffer change only when a file remains.
			if (!this.enumerator.MoveNext())
			{
				return false;
			}
			FileInfo info = this.enumerator.Current;
			this.Location = new ScriptLocation(info.FullName, TextSpan.Empty, Guid.Empty);
			this.TextBuffer = new FileBuffer(info.FullName, FileUtils.GetFileEncoding(info.FullName));
			
			TextBufferUtils.CheckVersionedComment(this.TextBuffer, this.ServerInformation);
			
			return true;
		}

		public void Reset()
		{
			this.Close();
			this.Open();
		}

		protected List<FileInfo> GetFiles()
		{
			// The extension check keeps only files whose extension is exactly .sql, ignoring case.
			IEnumerable<FileInfo> files = this.directory.EnumerateFiles("*.sql", SearchOption.AllDirectories).Where(f => f.Extension.ToLowerInvariant() == ".sql");
			if(filter != null)
				files = files.Where(filter);
			return files.ToList();
		}

		private void OnFileChanged(object sender, FileSystemEventArgs e)
		{
			// The flag is sticky: once set, later events are ignored until Open clears it.
			if (this.IsOutdated)
			{
				return;
			}
			
			this.IsOutdated = e.Name.EndsWith(".sql", StringComparison.InvariantCultureIgnoreCase);
		}

		private void OnFileRenamed(object sender, RenamedEventArgs e)
		{
			if (this.IsOutdated)
			{
				return;
			}

			this.IsOutdated = e.Name.EndsWith(".sql", StringComparison.InvariantCultureIgnoreCase) || 
				e.OldName.EndsWith(".sql", StringComparison.InvariantCultureIgnoreCase);
		}
	}
}
