/*
 * Adds a document's file to the recent-files list whenever a document is added, closed or saved.
 * Only existing files with rooted paths are recorded, and tracking is active only when the
 * registered recent-files service is the concrete RecentFilesService.
 */
using System;
using System.IO;

namespace Devart.Shell
{
    internal class RecentDocumentsTracker : IDisposable
    {
        public RecentDocumentsTracker(IDocumentService documentService)
        {
            RecentFiles = ServiceManager.GetService<IRecentFilesService>() as RecentFilesService;
            // If the service is missing or has another implementation, no events are hooked and
            // Dispose does nothing.
            if (RecentFiles == null)
                return;

            DocumentService = documentService;
            DocumentService.DocumentAdded += OnDocumentChanged;
            DocumentService.DocumentClosed += OnDocumentChanged;
            DocumentService.DocumentSaved += OnDocumentChanged;
        }

        public void Dispose()
        {
            if (DocumentService != null)
            {
                DocumentService.DocumentAdded -= OnDocumentChanged;
                DocumentService.DocumentClosed -= OnDocumentChanged;
                DocumentService.DocumentSaved -= OnDocumentChanged;
                DocumentService = null;
            }
        }

        private IDocumentService DocumentService { get; set; }

        private RecentFilesService RecentFiles { get; set; }

        private void OnDocumentChanged(IDocument document)
        {
            var file = document as IPersistFileFormat;
            if (file != null && Path.IsPathRooted(file.FileName) && File.Exists(file.FileName))
                RecentFiles.AddFile(file.FileName);
        }

        /// <summary>
        /// Overload for events that also pass the old moniker. It ignores that value and records
        /// the document's current file.
        /// </summary>
        private void OnDocumentChanged(IDocument document, string oldMoniker) => OnDocumentChanged(document);
    }
}
