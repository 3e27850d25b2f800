using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.UI.FindReplace;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Common.Utils;

namespace ScriptSupport
{
	/// <summary>
	/// Represents opened script container.
	/// </summary>
	class FileConnection : IScriptSourceConnection, IDbObjectSourceConnection, IDisposable
	{
		IEnumerator<FileInfo> fileEnumerator;
		IEnumerable<FileInfo> filesList;
		readonly DirectoryInfo folder;
		readonly Func<FileInfo, bool> fileFilter;
		FileSystemWatcher watcher;
		readonly IIocContainer container;
		SqlScriptParser parser;

		/// <summary>
		/// Initializes a new instance of the <see cref="FileConnection"/> class.
		/// </summary>
		/// <param name="container">
		/// The <see cref="IIocContainer"/> container.
		/// </param>
		/// <param name="folder">
		/// Folder with the script.
		/// </param>
		public FileConnection(IIocContainer container, DirectoryInfo folder)
			: this(container, folder, null) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="FileConnection"/> class.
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
		public FileConnection(IIocContainer container, DirectoryInfo folder, Func<FileInfo, bool> fileFilter)
		{
			this.container = container;
			this.folder = folder;
			this.fileFilter = fileFilter;
			DefaultOwners = new Dictionary<DbObjectType, string>();
		}

		/// <summary>
		/// Gets or sets a value specifying the still of the <see cref="IScriptParser"/> instance.
		/// </summary>
		public ISqlScriptState ScriptState { get; set; }
		/// <summary>
		/// Gets or sets a value specifying the initial parse rule of the <see cref="IScriptParser"/>.
		/// </summary>
		public StartParseRule StartRule { get; set; }
		/// <summary>
		/// Gets a value indicating whether the source is outdated.
		/// </summary>
		public bool IsOutdated { get; private set; }
		/// <summary>
		/// Gets the <see cref="IDbSource"/>.
		/// </summary>
		public IDbSource GetSource()
		{
			return parser?.GetSource();
		}
		/// <summary>
		/// Gets or sets default SQL script owners.
		/// </summary>
		public Dictionary<DbObjectType, string> DefaultOwners { get; private set; }
		/// <summary>
		/// Gets or sets the current <see cref="IDbObjectModel"/> instance.
		/// </summary>
		public IDbObjectModel InitialServer { get; set; }
		/// <summary>
		/// Gets a value indicating whether the <see cref="FileConnection"/> instance is opened.
		/// </summary>
		public bool IsOpened
		{
			get { return fileEnumerator != null; }
		}
		/// <summary>
		/// Gets the <see cref="ILocation"/>.
		/// </summary>
		public ILocation Location
		{
			get { return parser?.Location; }
		}
		
		public IServerInformation ServerInformation { get; set; }

		/// <summary>
		/// Opens the <see cref="IScriptSourceConnection"/>.
		/// </summary>
		public void Open()
		{
			// The files are only enumerated lazily here; a missing folder or later changes show up
			// while iterating.
			filesList = GetFiles();
			fileEnumerator = filesList.GetEnumerator();
			// Reopening clears the outdated flag, since the file list is read again.
			IsOutdated = false;
			// One watcher is kept across repeated opens; Close disposes it, and it watches
			// subfolders too, because the files are searched in all directories.
			if (watcher == null)
			{
				watcher = new FileSystemWatcher(folder.FullName) { EnableRaisingEvents = true, IncludeSubdirectories = true };
				watcher.Changed += watcher_Changed;
				watcher.Deleted += watcher_Changed;
				watcher.Created += watcher_Changed;
				watcher.Renamed += watcher_Renamed;
			}
		}
		/// <summary>
		/// Closes the <see cref="IScriptSourceConnection"/>.
		/// </summary>
		public void Close()
		{
			parser?.Close();
			// Close expects a prior Open; otherwise the parser and watcher are released but there
			// is no enumerator to dispose.
			fileEnumerator.TryDispose();
			fileEnumerator = null;
			filesList = null;
			if (watcher != null)
			{
				watcher.Changed -= watcher_Changed;
				watcher.Deleted -= watcher_Changed;
				watcher.Created -= watcher_Changed;
				watcher.Renamed -= watcher_Renamed;
				watcher.Dispose();
				watcher = null;
			}
		}
		/// <summary>
		/// Gets the count of scripts.
		/// </summary>
		public int Count
		{
			// This enumerates the files again on every call, so the count reflects the disk at
			// that moment, not the files already read.
			get { return filesList.Count(); }
		}
		/// <summary>
		/// Gets the name of current item.
		/// </summary>
		public string ItemName
		{
			// This is valid only after NextSource has returned true.
			get { return fileEnumerator.Current.Name; }
		}
		/// <summary>
		/// Disposes the <see cref="IScriptSourceConnection"/>.
		/// </summary>
		public void Dispose()
		{
			Close();
		}
		/// <summary>
		/// Moves the <see cref="IScriptSourceConnection"/> to the next source, if is applicable.
		/// </summary>
		public bool NextSource()
		{
			if (!fileEnumerator.MoveNext())
			{
				return false;
			}

			FileInfo file = fileEnumerator.Current;
			// The encoding is detected for each file before it is read, so scripts with different
			// encodings can sit in one folder.
			var bufferEncoding = FileUtils.GetFileEncoding(file.FullName);
			var fileBuffer = new FileBuffer(file.FullName, bufferEncoding);
			var location = new ScriptLocation(Guid.Empty, file.FullName, TextSpan.Empty, LocationType.File);
			parser = new SqlScriptParser(container, fileBuffer, location)
			{
				InitialServer = InitialServer,
				ScriptState = ScriptState,
				ServerInformation = ServerInformation,
				StartRule = StartRule,
			};
			// Owners are copied into each new parser, so changes made while files are being read
			// apply only to the files that follow.
			foreach (var owner in DefaultOwners)
			{
				parser.DefaultOwners.Add(owner.Key, owner.Value);
			}
			return true;
		}
		/// <summary>
		/// Reopens the <see cref="FileConnection"/>.
		/// </summary>
		public void Reopen()
		{
			Close();
			Open();
		}
		/// <summary>
		/// Retrieves files for opened connection.
		/// </summary>
		protected virtual IEnumerable<FileInfo> GetFiles()
		{
			// The *.sql pattern can also match longer extensions, so IsValidSqlFile checks the
			// ending again and applies the filter.
			return folder.EnumerateFiles("*.sql", SearchOption.AllDirectories)
						  .Where(IsValidSqlFile);
		}

		void watcher_Changed(object sender, FileSystemEventArgs e)
		{
			// Once outdated, the connection stays so until Open, so further events are skipped.
			// Watcher events arrive on other threads.
			if (IsOutdated)
			{
				return;
			}
			IsOutdated = CheckFile(e.FullPath);
		}

		void watcher_Renamed(object sender, RenamedEventArgs e)
		{
			if (IsOutdated)
			{
				return;
			}
			// A rename counts if either the new name or the old name is a script, which covers
			// files renamed into or out of .sql.
			IsOutdated = CheckFile(e.FullPath) || CheckFile(e.OldFullPath);
		}


		bool CheckFile(string fileName)
		{
			// Deleted files can still be checked, because only the name and the filter are tested.
			return IsValidSqlFile(new FileInfo(fileName));
		}

		/// <summary>
		/// Determines whether the specified file is a valid SQL script.
		/// </summary>
		/// <param name="file">The file to check.</param>
		/// <returns>True if the file is a valid SQL script; otherwise, false.</returns>
		protected bool IsValidSqlFile(FileInfo file)
		{
			if (file.Name.EndsWith(".sql", StringComparison.InvariantCultureIgnoreCase))
			{
				// Without a filter, every .sql file is accepted.
				return fileFilter?.Invoke(file) ?? true;
			}
			return false;
		}
	}
}
