/*
 * Serves the .sql files under a root directory one at a time as script sources. Open takes a
 * snapshot of the file list and starts an enumerator over it. MoveToNextFile advances that
 * enumerator and sets up the location, encoding and text buffer for the next file. Close drops
 * both the list and the enumerator, and IsOpened follows the enumerator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.LanguageService;
using Scripting;

namespace SqlScriptFolders
{
	internal class SqlFileSource : ScriptSourceBase, IDisposable
	{
		private DirectoryInfo rootDirectory;

		private IEnumerator<FileInfo> fileEnumerator;

		private List<FileInfo> files;

		private ILanguageService languageService;

		public SqlFileSource(IIocContainer container, DirectoryInfo directory)
			: base(container, string.Empty, null)
		{
			this.rootDirectory = directory;
			this.languageService = ServiceManager.GetService<ILanguageService>();
		}

		public int FileCount()
		{
			return this.files.Count;
		}

		public string CurrentRelativePath()
		{
			// Strips the root path as a prefix, so root C:\sql with file C:\sql\a\b.sql gives
			// \a\b.sql. Valid only after MoveToNextFile has returned true.
			return this.fileEnumerator.Current.FullName.Remove(0, this.rootDirectory.FullName.Length);
		}

		public override bool IsOpened
		{
			get
			{
				return this.fileEnumerator != null;
			}
		}

		public override void Open()
		{
			// The Where keeps only an exact .sql extension in any letter case, because the search
			// pattern alone also matches longer extensions such as .sqlx.
			this.files = new List<FileInfo>(from f in this.rootDirectory.EnumerateFiles("*.sql", SearchOption.AllDirectories)
			where f.Extension.ToLowerInvariant() == ".sql"
			select f);
			this.fileEnumerator = this.files.GetEnumerator();
		}

		public override void Close()
		{
			ObjectExtensions.TryDispose(this.fileEnumerator);
			this.fileEnumerator = null;
			this.files = null;
		}

		public void Dispose()
		{
			this.Close();
		}

		public bool MoveToNextFile()
		{
			if (!this.fileEnumerator.MoveNext())
			{
				return false;
			}
			FileInfo file = this.fileEnumerator.Current;
			base.Location = new ScriptLocation(file.FullName, TextSpan.Empty, Guid.Empty);
			// Encoding is detected per file, so files in one folder may use different encodings.
			Encoding encoding = FileUtils.GetFileEncoding(file.FullName);
			base.K05H5ZkUZq(this.languageService.CreateSource() as IDbSource);
			((ICodeSource)base.uB4HIMXHHU()).TextBuffer = new FileBuffer(file.FullName, encoding);
			return true;
		}

		public void Reset()
		{
			this.Close();
			// Re-scans the directory, so files added since Open are picked up and enumeration
			// restarts from the first file.
			this.Open();
		}
	}
}
