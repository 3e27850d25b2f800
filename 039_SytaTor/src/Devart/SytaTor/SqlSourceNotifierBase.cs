/*
 * Keeps one SQL document in step with an SQL source object for a SytaTor service. Construction
 * stores the source, document and service, then renames the document and loads the source's SQL,
 * so all three must be usable at that point. Reload matches the document's connection to the
 * source's connection string, replaces the SQL and parameters, and marks the document unmodified.
 * Deleting the source closes the document unsaved and tells the service. Derived classes handle
 * document save and close.
 */
namespace Devart.SytaTor
{
	using System;
    using System.Data.Common;
	using Devart.Shell;
	using Devart.Shell.Controls;
	using Devart.Shell.Utils;
    using Devart.Shell.LanguageService;
	using Devart.SytaTor.DbObjects;
    using Devart.SytaTor.Utils;

    public abstract class SqlSourceNotifierBase: IDisposable
    {
        protected SytaTorServiceBase service;

        private ISqlDocument document;
        public ISqlDocument Document
        {
            get { return document; }
            set { document = value; }
        }

        private ISqlSourceBase source;
        public ISqlSourceBase Source
        {
            get { return source; }
            set { source = value; }
        }
        
        public SqlSourceNotifierBase(SytaTorServiceBase service, ISqlDocument document, ISqlSourceBase source)
        {
            Source = source;
            Document = document;
            this.service = service;
            UpdateDocumentName();
            Reload();
        }
        
        public void Dispose()
        {
            Source = null;
            Document = null;
            service = null;
        }

        public void UpdateDocumentName()
        {
            // A virtual document keeps its previous name as its file name before taking the
            // source's name.
            if (Document.Virtual)
                ((IPersistFileFormat)Document).FileName = Document.Name;
            Document.Name = Source.Name;
        }

        public void Reload()
        {
            // A modified document is overwritten only if the user agrees; otherwise its window is
            // activated and nothing changes.
            if (Document.Modified && !ServiceManager.Messages.AskQuestion(null, SR.AskReloadSql, Document.Name)) {
                Document.Window.Activate();
                return;
			}

            IDataConnection dataConnection;
            try {
                dataConnection = service.FindOrCreateConnection(Source.ConnectionString, false);
                if (dataConnection != null)
                {
					// Connection support is replaced only when the document has none or points at
					// a different data connection. Lookup failures are reported, and loading
					// continues.
					if (Document.ConnectionSupport == null || dataConnection != Document.ConnectionSupport.DataConnection)
						Document.ConnectionSupport = dataConnection.ConnectionSupport;
                }
            }
            catch (Exception ex) {
                ServiceManager.HandleException(this, ex);
            }

            // The Code view is made active while the SQL is assigned, then the previously active
            // view is restored.
            IDocumentView activeView = null;
            if (Document.Window != null)
            {
                activeView = Document.Window.ActiveView;
                Document.Window.ActiveView = Document.Views["Code"];
            }
            Document.Sql = Source.Sql;
            service.AssignCommandParameters(Document.AsyncSqlOperation.Parameters, Source);
            ((Document)Document).SetModified(false);
            if (Document.Window != null)
                Document.Window.ActiveView = activeView;
		}
        
        protected void OnSqlSourceDeleted(ISqlSourceBase source)
        {
            try {
				Source = source;
				if (source != null) {
					source = null;
					ServiceManager.Documents.CloseDocument(Document, SaveOptions.DontSaveChanges);
                    if (service != null)
                        service.OnSqlSourceDeleted(this);
				}
            }
            catch (Exception ex) {
                ServiceManager.HandleException(this, ex);
            }
        }

        public abstract void OnDocumentSaved();
        public abstract void OnDocumentClosed();
    }
}
