/*
 * Wraps one shell window for a window list, exposing its name, folder and save state, and closes
 * or saves it through the shell's document service when it shows a document.
 */
using System;
using System.Windows.Forms;
using Devart;
using Devart.Shell.Common;

namespace fE2I
{
    using Devart.Shell;

    internal class WindowItemViewModel : ViewModelBase
    {
        private readonly IDocument document;
        private readonly IWindow window;

        public WindowItemViewModel(IWindow window)
        {
            this.window = Guard.ArgumentNotNull(window, "window");
            // document stays null for windows that are not IDocumentWindow.
            document = (Window as IDocumentWindow)?.Document;
        }

        public IWindow Window
        {
            get { return window; }
        }

        public string Path
        {
            get
            {
                string path = string.Empty;

                if (document is IPersistFileFormat)
                {
                    // Strips the name from the end of the moniker: moniker "dir\a.sql" with name
                    // "a.sql" gives "dir\". Documents that are not IPersistFileFormat give an
                    // empty path.
                    path = document.Moniker.EndsWith(Name) ? document.Moniker.Substring(0, document.Moniker.Length - Name.Length) : document.Moniker;
                }

                return path;
            }
        }

        public string Name
        {
            get
            {
                if (document == null)
                    return Window.Caption;

                return document.Name;
            }
        }

        public bool CanSave
        {
            // Savable when it is a new file-backed document or has unsaved changes.
            get { return document != null && ((document is IPersistFileFormat && document.IsNew) || document.Modified); }
        }

        public bool IsNewFile
        {
            get { return document is IPersistFileFormat && document.IsNew; }
        }

        public bool IsDocument
        {
            get { return document != null; }
        }

        public bool Close()
        {
            // Document windows close through the document service and other windows close
            // themselves; either result is passed back.
            if (Window is IDocumentWindow wnd)
                return ServiceManager.Documents.CloseDocument(wnd.Document, default(SaveOptions));

            return Window.Close();
        }

        public void Save()
        {
            ServiceManager.Documents.SaveDocument(document, default(SaveOptions), null);

            // Path is raised after saving so views re-read the moniker-derived folder.
            OnPropertyChanged("Path");
        }
    }
}
