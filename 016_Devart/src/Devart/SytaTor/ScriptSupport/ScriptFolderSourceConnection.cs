/*
 * Turns a directory tree into a series of SQL scripts, one per step. Open snapshots every *.sql
 * file under the directory, including subdirectories. Each MoveNext then points the inherited
 * Location and the source's text buffer at the next file. Open must run before Count, MoveNext or
 * CurrentFile. Close drops the snapshot, and Reset reopens it so the files are read again from the
 * first one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.LanguageService;

namespace Devart.SytaTor.ScriptSupport
{
	internal class ScriptFolderSourceConnection : ScriptSourceConnection, IDisposable
	{
		private const string SupportedFileFilter = "*.sql";
		private DirectoryInfo directory;
		private IIocContainer container;
		private IEnumerator<FileInfo> innerEnumerator;
		private List<FileInfo> innerList;

		public ScriptFolderSourceConnection(IIocContainer container, DirectoryInfo directory)
			: base(container, string.Empty, null)
		{
			this.directory = directory;
			this.container = container;
		}

		public int Count
		{
			get { return innerList.Count; }
		}

		public string CurrentFile
		{
			// Strips the directory prefix by length: for directory C:\scripts and file
			// C:\scripts\a\b.sql the result is \a\b.sql.
			get { return innerEnumerator.Current.FullName.Remove(0, this.directory.FullName.Length); }
		}

		public override bool IsOpened
		{
			// True only between Open and Close, since Close sets the enumerator back to null.
			get { return innerEnumerator != null; }
		}

		public override void Open()
		{
			// Copies the files into a list so that Count is known before the walk begins and later
			// file-system changes do not affect it.
			this.innerList = new List<FileInfo>(directory.EnumerateFiles(SupportedFileFilter, SearchOption.AllDirectories));
			this.innerEnumerator = innerList.GetEnumerator();
		}

		public override void Close()
		{
			ObjectExtensions.TryDispose(innerEnumerator);
			innerEnumerator = null;
			innerList = null;
		}

		public void Dispose()
		{
			Close();
		}

		public bool MoveNext()
		{
			bool result = innerEnumerator.MoveNext();
			if (result)
			{
				FileInfo file = innerEnumerator.Current;
				Location = new ScriptLocation(file.FullName, TextSpan.Empty, System.Guid.Empty);
				var fileEncoding = FileUtils.GetFileEncoding(file.FullName);
				((ICodeSource)this.Source).TextBuffer =
					new FileBuffer(file.FullName, fileEncoding);
			}
			return result;
		}

		public void Reset()
		{
			Close();
			Open();
		}
	}
}
