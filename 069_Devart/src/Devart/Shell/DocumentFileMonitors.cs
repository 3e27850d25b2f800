/*
 * Two listeners on the document service. RecentFileMonitor adds a document's absolute, existing
 * file path to the recent-files list whenever the document is added, saved or closed.
 * DocumentFileChangeMonitor registers the files of documents that are not new with the file-change
 * service and unregisters them on close. When a watched file changes on disk, it queues the event
 * and drains the queue, asking whether to reload and carrying Yes to All or No to All across the
 * queued changes. Each monitor stays inert if its service was missing at construction, and Dispose
 * detaches its handlers.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Devart.Shell.Common;
using Devart.Shell.Common.Document;
using Devart.Shell.Common.Utils;
using Devart.Shell.Studio.Glossary;

namespace Devart.Shell {
	internal class RecentFileMonitor : IDisposable {
		IDocumentService documentService;
		private RecentFilesService recentFilesService;

		public RecentFileMonitor(IDocumentService documentService) {
			this.recentFilesService = ServiceManager.GetService<IRecentFilesService>() as RecentFilesService;
			// Without a RecentFilesService nothing is subscribed and documentService stays null,
			// so Dispose has nothing to undo.
			if (recentFilesService == null)
				return;

			this.documentService = documentService;

			documentService.DocumentAdded += new DocumentEventHandler(DocumentService_DocumentAdded);
			documentService.DocumentClosed += new DocumentEventHandler(documentService_DocumentClosed);
			documentService.DocumentSaved += new DocumentSavedEventHandler(DocumentService_DocumentSaved);
		}

		public void Dispose() {
			if (documentService != null) {
				// A newly built delegate still unsubscribes the original one, because delegate
				// equality compares target and method.
				documentService.DocumentAdded -= new DocumentEventHandler(DocumentService_DocumentAdded);
				documentService.DocumentClosed -= new DocumentEventHandler(documentService_DocumentClosed);
				documentService.DocumentSaved -= new DocumentSavedEventHandler(DocumentService_DocumentSaved);
				this.documentService = null;
			}
		}

		void documentService_DocumentClosed(IDocument document) {
			AddRecentFile(document);
		}

		void DocumentService_DocumentAdded(IDocument document) {
			AddRecentFile(document);
		}

		void DocumentService_DocumentSaved(IDocument document, string fileName) {
			AddRecentFile(document);
		}

		private void AddRecentFile(object document) {
			// Documents that are not IPersistFileFormat, or whose FileName is relative or missing
			// on disk, are skipped.
			IPersistFileFormat fileDocument = document as IPersistFileFormat;
			if (fileDocument != null && Path.IsPathRooted(fileDocument.FileName) && File.Exists(fileDocument.FileName))
				recentFilesService.AddFile(fileDocument.FileName);
		}
	}

    internal class DocumentFileChangeMonitor : IDisposable {
		private bool processingFileChanges;
		/// <summary>
		/// The button order sets the answer indices that the switch in
		/// FileChangeService_FileChanged relies on: 0 Yes, 1 Yes to All, 2 No, 3 No to All.
		/// </summary>
		private string[] messageButtons = new string[] { GlossaryRes.YesButton, GlossaryRes.YesToAllButton, GlossaryRes.NoButton, GlossaryRes.NoToAllButton };
		/// <summary>
		/// Pending change events. SynchronizedChanges wraps this same list, and the processing loop
		/// drains it from the front.
		/// </summary>
		private ArrayList changes = new ArrayList();
		private ArrayList SynchronizedChanges;
		private IDocumentService documentService;
		private IFileChangeService fileChangeService;

		public DocumentFileChangeMonitor(IDocumentService documentService) {
			if (ServiceManager.FileChange == null)
				return;

			this.documentService = documentService;

            documentService.DocumentAdded += new DocumentEventHandler(documentService_DocumentAdded);
            documentService.DocumentClosed += new DocumentEventHandler(documentService_DocumentClosed);

			this.fileChangeService = ServiceManager.FileChange;
			fileChangeService.FileChanged += new FileSystemEventHandler(FileChangeService_FileChanged);
		}

		public void IgnoreFile(string path, bool ignore) {
			fileChangeService?.IgnoreFile(path, ignore);
		}

		public void Dispose() {
			if (documentService != null) {
				documentService.DocumentAdded -= new DocumentEventHandler(documentService_DocumentAdded);
				documentService.DocumentClosed -= new DocumentEventHandler(documentService_DocumentClosed);
				documentService = null;
            }

			// This tests the field, which is null if ServiceManager.FileChange was null
			// at construction or Dispose already ran.
			if (fileChangeService != null) {
				fileChangeService.FileChanged -= new FileSystemEventHandler(FileChangeService_FileChanged);
				fileChangeService = null;
			}
		}

        private void documentService_DocumentClosed(IDocument document) {
			if (fileChangeService != null) {
                IPersistFileFormat fileDocument = document as IPersistFileFormat;
				if (fileDocument != null && !document.IsNew)
                    fileChangeService.RemoveFile(fileDocument.FileName);
			}
        }

		private void documentService_DocumentAdded(IDocument document) {
			if (fileChangeService != null) {
				IPersistFileFormat fileDocument = document as IPersistFileFormat;
				if (fileDocument != null && !document.IsNew)
					fileChangeService.AddFile(fileDocument.FileName);
			}
		}

		void FileChangeService_FileChanged(object sender, FileSystemEventArgs e) {
            // document file exists in documentservice
            bool isFile = false;
            // A change to a file that is not open as a document is ignored. Paths are compared in
            // full and without regard to case, and only for monikers that MiscUtils treats as
            // files.
            foreach (IDocument doc in documentService) {
                if (MiscUtils.IsFileDocument(doc.Moniker) && (string.Compare(Path.GetFullPath(doc.Moniker), e.FullPath, true) == 0)) {
                    isFile = true;
					break;
				}
            }
            if (!isFile)
                return;

			// events can occur more then once at a time
			changes.Add(e);

            // An event that arrives while the loop below is running is only queued; the loop that
            // is already running picks it up.
            if (processingFileChanges)
                return;

			try {
				processingFileChanges = true;
				if (SynchronizedChanges == null)
					SynchronizedChanges = ArrayList.Synchronized(changes);

				// result holds the previous answer. With 0 or 2 the user is asked again, and 1
				// reloads without asking. With 3 every remaining change is skipped: answering No
				// to All on the first of three queued changes reloads none of them.
				int result = 0;
                while (SynchronizedChanges.Count > 0) {
					FileSystemEventArgs e1 = null;

					try {
						e1 = (FileSystemEventArgs)SynchronizedChanges[0];
						// The continue still runs the finally block, so the null entry is removed
						// and the loop cannot spin on it.
						if (e1 == null)
							continue;

						switch (result) {
							case 0:
							case 2:
								result = FileChanged(e1.FullPath, result);
								if (result == 0 || result == 1) {
									ReloadDocument(e1.FullPath);
								}
								break;
							case 1:
								// yes to all overwrite 
								ReloadDocument(e1.FullPath);
								break;
							case 3:
								// do not overwrite file
								break;
						}
					}
					finally {
						// Removing the entry in finally moves the queue forward even if the prompt
						// throws. Such an exception then ends the loop, and any entries still
						// queued wait for the next change event.
						this.SynchronizedChanges.RemoveAt(0);
					}
				}
			}
			catch (Exception) {
			}
			finally {
				// The flag is cleared in finally so that a swallowed exception cannot block all
				// later processing.
				processingFileChanges = false;
			}
		}

		int FileChanged(string fileName, int prevResult) {
			StringBuilder buf = new StringBuilder(fileName);
			buf.AppendLine().AppendLine();
            buf.Append(ShellSR.OutsideEditorFileModification);
            buf.AppendLine();
            buf.Append(ShellSR.ReloadQuestion);

			return ServiceManager.Messages.ShowMessage(null, buf.ToString(), null, messageButtons, prevResult, 2, MessageIcon.Question);
		}

		void ReloadDocument(string fileName) {
			foreach (IDocument doc in documentService) {
				IPersistFileFormat fileDoc = doc as IPersistFileFormat;
				// Every open document whose full path matches, ignoring case, is reloaded. A
				// failing reload is reported and does not stop the others.
				if (fileDoc != null && !string.IsNullOrEmpty(fileDoc.FileName) && (string.Compare(Path.GetFullPath(fileDoc.FileName), fileName, true) == 0)) {
					try {
						doc.Reload(fileDoc.FileName);
					}
					catch (Exception ex) {
						ServiceManager.HandleException(this, ex);
					}
				}
			}
		}
	}
}
