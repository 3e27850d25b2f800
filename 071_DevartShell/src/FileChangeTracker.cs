/*
 * Watches files that are open as documents and offers to reload them when they change on disk. The
 * constructor ties document add, close and rename events to the file-change service's watch list,
 * and the service's FileChanged event drives the reload prompt. Change events are queued so that
 * events arriving while a prompt is open are handled by the loop already running, not by a second
 * prompt loop. Dispose unhooks every subscription, and after it runs the handlers return early.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Text;
using Devart.Shell.Common.Utils;
using Devart.Shell.Core.ComponentModel;

namespace Devart.Shell
{
    internal class FileChangeTracker : IDisposable
    {
        /// <summary>
        /// True while OnFileChanged is draining the queue, so a nested call only enqueues its event
        /// and returns.
        /// </summary>
        private bool processing;
        /// <summary>
        /// Synchronized wrapper around pendingEvents, created on first use. Both names refer to the
        /// same list, so events added to pendingEvents are seen by the running loop.
        /// </summary>
        private ArrayList queue;
        /// <summary>
        /// Button order sets the answer codes used in OnFileChanged: 0 = Yes, 1 = Yes to all, 2 =
        /// No, 3 = No to all.
        /// </summary>
        private readonly string[] buttons =
        {
            GlossaryRes.YesButton, GlossaryRes.YesToAllButton, GlossaryRes.NoButton, GlossaryRes.NoToAllButton
        };
        private readonly ArrayList pendingEvents = new ArrayList();

        public FileChangeTracker(IDocumentService documentService)
        {
            // Without a file-change service the tracker subscribes to nothing, and DocumentService
            // stays null.
            if (ServiceManager.FileChange == null)
                return;

            DocumentService = documentService;
            DocumentService.DocumentAdded += OnDocumentAdded;
            DocumentService.DocumentClosed += OnDocumentClosed;
            DocumentService.DocumentPropertyChanged += OnDocumentPropertyChanged;
            FileChangeService = ServiceManager.FileChange;
            FileChangeService.FileChanged += OnFileChanged;
        }

        public void IgnoreFile(string fileName, bool ignore)
        {
            // Uses null-propagation, so this is a no-op when the constructor returned early or
            // after Dispose.
            FileChangeService?.IgnoreFile(fileName, ignore);
        }

        public void Dispose()
        {
            if (DocumentService != null)
            {
                DocumentService.DocumentAdded -= OnDocumentAdded;
                DocumentService.DocumentClosed -= OnDocumentClosed;
                DocumentService.DocumentPropertyChanged -= OnDocumentPropertyChanged;
                DocumentService = null;
            }

            // This checks the property, which is null if the constructor returned early or Dispose
            // already ran.
            if (FileChangeService != null)
            {
                FileChangeService.FileChanged -= OnFileChanged;
                FileChangeService = null;
            }
        }

        private IDocumentService DocumentService { get; set; }

        private IFileChangeService FileChangeService { get; set; }

        private void OnDocumentClosed(IDocument document)
        {
            if (FileChangeService == null)
                return;

            // Only persistable documents with a moniker that passes IsLocalFile are watched, so
            // untitled or virtual documents are skipped.
            var file = document as IPersistFileFormat;
            if (file != null && IsLocalFile(document.Moniker))
                FileChangeService.RemoveFile(file.FileName);
        }

        private void OnDocumentAdded(IDocument document)
        {
            if (FileChangeService == null)
                return;

            var file = document as IPersistFileFormat;
            if (file != null && IsLocalFile(document.Moniker))
                FileChangeService.AddFile(file.FileName);
        }

        private void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (FileChangeService == null)
                return;

            var file = sender as IPersistFileFormat;
            // On a rename, the old path (taken from the typed event args) stops being watched and
            // the new file name starts being watched. Unlike add and close, this path does not
            // check IsLocalFile.
            if (file != null && e.PropertyName == "Moniker")
            {
                FileChangeService.RemoveFile(((PropertyValueChangedEventArgs<string>)e).OldValue);
                FileChangeService.AddFile(file.FileName);
            }
        }

        private void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            var isOpened = false;
            // Events are ignored unless some open file document resolves to the changed path; the
            // comparison is case-insensitive and uses full paths.
            foreach (IDocument document in DocumentService)
            {
                if (MiscUtils.IsFileDocument(document.Moniker) &&
                    string.Compare(Path.GetFullPath(document.Moniker), e.FullPath, true) == 0)
                {
                    isOpened = true;
                    break;
                }
            }

            if (!isOpened)
                return;

            pendingEvents.Add(e);
            if (processing)
                return;

            try
            {
                processing = true;
                if (queue == null)
                    queue = ArrayList.Synchronized(pendingEvents);

                // The answer persists across iterations of one drain. Yes asks again for the next
                // file, Yes to all reloads the rest silently, No asks again with No as the
                // default, and No to all (3) matches no case, so the remaining queued events are
                // discarded. The answer resets on the next call.
                var answer = 0;
                while (queue.Count > 0)
                {
                    try
                    {
                        var args = (FileSystemEventArgs)queue[0];
                        if (args == null)
                            continue;

                        switch (answer)
                        {
                            case 0:
                            case 2:
                                answer = AskReload(args.FullPath, answer);
                                if (answer == 0 || answer == 1)
                                    ReloadDocuments(args.FullPath);
                                break;
                            case 1:
                                ReloadDocuments(args.FullPath);
                                break;
                        }
                    }
                    finally
                    {
                        // Runs even after continue or an exception, so the head entry is always
                        // removed and the loop cannot repeat the same event.
                        queue.RemoveAt(0);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                processing = false;
            }
        }

        private int AskReload(string fileName, int defaultButton)
        {
            var message = new StringBuilder(fileName);
            message.AppendLine().AppendLine();
            message.Append(ShellSR.OutsideEditorFileModification);
            message.AppendLine();
            message.Append(ShellSR.ReloadQuestion);
            // Returns the index of the pressed button in buttons; the previous answer is passed as
            // the default button.
            return ServiceManager.Messages.ShowMessage(null, message.ToString(), null, buttons, defaultButton, 2,
                MessageIcon.Question);
        }

        private void ReloadDocuments(string fileName)
        {
            // Reloads every open document whose file resolves to the path, not just the first. A
            // failing reload is passed to HandleException, so the remaining documents are still
            // reloaded.
            foreach (IDocument document in DocumentService)
            {
                var file = document as IPersistFileFormat;
                if (file != null && !string.IsNullOrEmpty(file.FileName) &&
                    string.Compare(Path.GetFullPath(file.FileName), fileName, true) == 0)
                {
                    try
                    {
                        document.Reload(file.FileName);
                    }
                    catch (Exception ex)
                    {
                        ServiceManager.HandleException(this, ex);
                    }
                }
            }
        }

        private bool IsLocalFile(string moniker)
        {
            // Example: "Untitled1" has no directory separator and is rejected before any disk
            // access; "C:\a\b.sql" must also exist on disk.
            return moniker.Contains(Path.DirectorySeparatorChar.ToString()) && File.Exists(moniker);
        }
    }
}
