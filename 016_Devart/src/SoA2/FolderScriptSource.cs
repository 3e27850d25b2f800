/*
 * Exposes the .sql files under a root directory, including subdirectories, as a cursor of script
 * sources. Open takes a snapshot of the file list. Each MoveNextFile then points the base source's
 * location and text buffer at the next file, and Close drops the snapshot. GetFileCount,
 * GetCurrentRelativePath and MoveNextFile work only between Open and Close, while the list and
 * enumerator are set.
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

namespace SoA2 {
	internal class FolderScriptSource : yocp, IDisposable {
		DirectoryInfo rootDirectory;

		IEnumerator<FileInfo> fileEnumerator;

		List<FileInfo> files;

		ILanguageService languageService;

		public override bool IsOpened => fileEnumerator != null;

		public FolderScriptSource(IIocContainer f, DirectoryInfo n) : base(f, string.Empty, null) {
			rootDirectory = n;
			languageService = ServiceManager.GetService<ILanguageService>();
		}

		public int GetFileCount() {
			return files.Count;
		}

		public string GetCurrentRelativePath() {
			return fileEnumerator.Current.FullName.Remove(0, rootDirectory.FullName.Length);
		}

		public override void Open() {
			// The search pattern can also match longer extensions that start with .sql, so the
			// where clause keeps only files whose extension is exactly .sql, in any letter case.
			files = new List<FileInfo>(from f in rootDirectory.EnumerateFiles("*.sql", SearchOption.AllDirectories)

			where f.Extension.ToLowerInvariant() == ".sql"

			select f);
			fileEnumerator = files.GetEnumerator();
		}

		public override void Close() {
			ObjectExtensions.TryDispose(fileEnumerator);
			fileEnumerator = null;
			files = null;
		}

		public void Dispose() {
			Close();
		}

		public bool MoveNextFile() {
			if (!fileEnumerator.MoveNext()) {
				return false;
			}
			FileInfo current = fileEnumerator.Current;
			Location = new ScriptLocation(current.FullName, TextSpan.Empty, Guid.Empty);
			Encoding fileEncoding = FileUtils.GetFileEncoding(current.FullName);
			// Each file gets a new language source whose text buffer reads the file in the
			// encoding detected for it.
			uocQ(languageService.CreateSource() as IDbSource);
			((ICodeSource)FocE()).TextBuffer = new FileBuffer(current.FullName, fileEncoding);
			return true;
		}

		/// <summary>
		/// Scans the directory again, so files added or removed since Open are picked up and the
		/// cursor restarts before the first file.
		/// </summary>
		public void Reopen() {
			Close();
			Open();
		}
	}
}
