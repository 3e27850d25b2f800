/*
 * Links stored SQL sources to editor documents and converts each source's parameter list to and
 * from provider command parameters. A subclass supplies CreateCommandParameter, and may override
 * GetParameterType, so both directions of the conversion agree on the numeric data type. Each
 * source opened for editing gets a SqlSourceNotifier kept in the inherited sourceNotifers list.
 * Document save and close events find that notifier by document: a save copies the SQL and
 * parameters back into the source, and a close disposes the notifier and removes it from the list.
 * ExecuteSql and RetrieveData close a source afterwards unless a notifier still holds it.
 * SqlEditorControl wraps a text editor for in-place SQL editing and reports its failures through
 * ServiceManager.HandleException.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;

using Microsoft.Win32;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;

using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Vs;

namespace Devart.SytaTor
{
	public abstract class SytaTorService : SytaTorServiceBase, ISytaTorService
	{
		/// <summary>
		/// Receives the name, the integer type stored in the source, the mapped direction and the
		/// value. AssignCommandParameters and GetParametersFromSource build every parameter through
		/// this call.
		/// </summary>
		protected abstract IDataParameter CreateCommandParameter(string name, int type, ParameterDirection dir, object val);

		public SytaTorService() 
		{
			// Hooks save and close events to this service. Without the hooks, saved SQL would
			// never reach its source and closed documents would leave their notifiers in
			// sourceNotifers.
			MiscUtils.DoWhenServiceCreated<IDocumentService>(
				delegate(IDocumentService service)
				{
					service.DocumentSaved += new DocumentSavedEventHandler(DocumentSaved);
					service.DocumentClosed += new DocumentEventHandler(DocumentClosed);
				});
		}

		protected override SqlSourceNotifierBase CreateNotifier(ISqlDocument document, ISqlSourceBase source)
		{
			return new SqlSourceNotifier(this, document, source);
		}

        /// <summary>
        /// The number returned here is stored as CommandParameterInfo.DataType and later handed
        /// back to CreateCommandParameter. An override must return values that the same provider's
        /// CreateCommandParameter accepts.
        /// </summary>
        protected virtual int GetParameterType(IDbDataParameter parameter)
        {
            return (int)parameter.DbType;
        }

        /// <summary>
        /// Linear search by source reference that returns the first match or null. ExecuteSql and
        /// RetrieveData treat null as "no open document" and close the source.
        /// </summary>
        protected override SqlSourceNotifierBase FindSource(ISqlSourceBase source)
		{
			foreach (SqlSourceNotifier sn in sourceNotifers)
			{
				if (sn.Source == source)
					return sn;
			}
			return null;
		}

		/// <summary>
		/// The collection is cleared and refilled only when the source has at least one parameter.
		/// With zero parameters, whatever the collection already holds stays in place.
		/// </summary>
		public override void AssignCommandParameters(IDataParameterCollection parameters, ISqlSourceBase source)
		{
			if (parameters != null && source != null && source.ParameterCount > 0)
			{
				parameters.Clear();
				for (int i = 0; i < source.ParameterCount; i++)
				{
					CommandParameterInfo info;
					((ISqlSource)source).GetParameter(i, out info);
					// Direction starts as Input, so a ParameterType outside the four mapped values
					// also becomes an input parameter.
					ParameterDirection direction = ParameterDirection.Input;
					if (info.ParameterType == ParameterType.Input) direction = ParameterDirection.Input;
					else if (info.ParameterType == ParameterType.InputOutput) direction = ParameterDirection.InputOutput;
					else if (info.ParameterType == ParameterType.Output) direction = ParameterDirection.Output;
					else if (info.ParameterType == ParameterType.ReturnValue) direction = ParameterDirection.ReturnValue;
					parameters.Add(CreateCommandParameter(info.Name, info.DataType, direction, info.Value));
				}
			}
		}

		/// <summary>
		/// Reverse of AssignCommandParameters. ParameterCount is set before any SetParameter call,
		/// so indices 0..n-1 exist. For example, three command parameters give ParameterCount = 3
		/// and then writes to slots 0, 1 and 2. A null or empty collection sets the count to 0.
		/// </summary>
		public void RetrieveCommandParameters(ISqlSourceBase source, IDataParameterCollection parameters)
		{
			if (parameters != null && parameters.Count > 0)
			{
				int paramCount = parameters.Count;
				source.ParameterCount = paramCount;
				for (int i = 0; i < paramCount; i++)
				{
					// The cast to IDbDataParameter is required by GetParameterType; an element
					// that is not one throws InvalidCastException.
					IDbDataParameter param = (IDbDataParameter)parameters[i];
					CommandParameterInfo info = new CommandParameterInfo();
					info.Name = param.ParameterName;
					if (param.Direction == ParameterDirection.Input) info.ParameterType = ParameterType.Input;
					else if (param.Direction == ParameterDirection.InputOutput) info.ParameterType = ParameterType.InputOutput;
					else if (param.Direction == ParameterDirection.Output) info.ParameterType = ParameterType.Output;
					else if (param.Direction == ParameterDirection.ReturnValue) info.ParameterType = ParameterType.ReturnValue;
					info.DataType = GetParameterType(param);
					info.Value = param.Value;
					((ISqlSource)source).SetParameter(i, info);
				}
			}
			else
				source.ParameterCount = 0;
		}

		/// <summary>
		/// Builds the same parameters as AssignCommandParameters but into a new list. When the
		/// source is null or has no parameters, the result is an empty list rather than null.
		/// </summary>
		protected override List<IDataParameter> GetParametersFromSource(ISqlSourceBase source)
		{
			List<IDataParameter> parameters = new List<IDataParameter>();
			if (parameters != null && source != null && source.ParameterCount > 0)
			{
				for (int i = 0; i < source.ParameterCount; i++)
				{
					CommandParameterInfo info;
					((ISqlSource)source).GetParameter(i, out info);
					ParameterDirection direction = ParameterDirection.Input;
					if (info.ParameterType == ParameterType.Input) direction = ParameterDirection.Input;
					else if (info.ParameterType == ParameterType.InputOutput) direction = ParameterDirection.InputOutput;
					else if (info.ParameterType == ParameterType.Output) direction = ParameterDirection.Output;
					else if (info.ParameterType == ParameterType.ReturnValue) direction = ParameterDirection.ReturnValue;
					parameters.Add(CreateCommandParameter(info.Name, info.DataType, direction, info.Value));
				}
			}
			return parameters;
		}

		#region DoCommandExecute

		/// <summary>
		/// The object casts force a reference comparison, so a notifier matches only the exact
		/// document instance it was created for.
		/// </summary>
		private SqlSourceNotifier FindNotifier(IDocument doc)
		{
			foreach (SqlSourceNotifier sn in sourceNotifers)
			{
				if ((object)sn.Document == (object)doc)
					return sn;
			}
			return null;
		}

		private void DocumentSaved(IDocument doc, string fileName)
		{
			SqlSourceNotifierBase notifier = FindNotifier(doc);
			if (notifier != null)
				notifier.OnDocumentSaved();
		}

		/// <summary>
		/// The notifier is told first, which closes its source, then disposed, then removed. After
		/// removal FindSource no longer returns it, so later executions close the source
		/// themselves.
		/// </summary>
		private void DocumentClosed(IDocument doc)
		{
			SqlSourceNotifierBase notifier = FindNotifier(doc);
			if (notifier != null)
			{
				notifier.OnDocumentClosed();
				notifier.Dispose();
				sourceNotifers.Remove(notifier);
			}
		}

		#endregion

		#region ISytaTorService Members

		public ConnectionInfo[] GetConnections()
		{
			return GetConnectionsBase();
		}

		/// <summary>
		/// The finally block closes the source whenever no notifier holds it, including after an
		/// exception. In that case notifier stays null.
		/// </summary>
		public void ExecuteSql(ISqlSource source, bool debug, out ISqlSourceNotifier notifier)
		{
			notifier = null;
			try
			{
				ExecuteSql(source, debug);
				notifier = (SqlSourceNotifier)FindSource(source);
			}
			catch (Exception ex)
			{
				ServiceManager.HandleException(this, ex);
			}
			finally
			{
				if (source != null && FindSource(source) == null)
					source.Close();
			}
		}

        /// <summary>
        /// The source's parameters are converted before the call because RetrieveData takes
        /// provider parameters, not the source. A null source throws here, and the catch reports
        /// it.
        /// </summary>
        public void RetrieveData(ISqlSource source, bool asDocument)
		{
			try
			{
                IList<IDataParameter> parameters = GetParametersFromSource(source);
                RetrieveData(source.Name, source.ConnectionString, source.Sql, parameters, asDocument);
			}
			catch (Exception ex)
			{
				ServiceManager.HandleException(this, ex);
			}
			finally
			{
				if (source != null && FindSource(source) == null)
					source.Close();
			}
		}

		/// <summary>
		/// An existing notifier is reused by activating its window and switching to the "Design"
		/// view when asQuery is true, or otherwise to "Code". A new notifier is registered only
		/// when both the document and its window are created; otherwise notifier stays null.
		/// </summary>
		public void EditSql(ISqlSource sqlSource, bool asQuery, out ISqlSourceNotifier notifier)
		{
			notifier = null;
			try
			{
				SqlSourceNotifier sn = FindSource(sqlSource) as SqlSourceNotifier;
				if (sn != null)
				{
					// Если нашли документ, связанный с данным источником, то активируем его
					sn.Document.Window.Activate();
					string viewName = asQuery ? "Design" : "Code";
					sn.Document.Window.ActiveView = sn.Document.Views[viewName];
					notifier = sn;
				}
				else
				{
					// Иначе создаем новый документ
					ISqlDocument document = CreateSqlDocument(sqlSource, asQuery);
					if (document != null)
					{
						sn = new SqlSourceNotifier(this, document, sqlSource);
						IWindow window = ServiceManager.Windows.CreateDocumentWindow(document);
						if (window != null)
						{
							sourceNotifers.Add(sn);
							notifier = sn;
						}
					}
				}
			}
			catch (Exception ex)
			{
				ServiceManager.HandleException(this, ex);
			}
		}

		/// <summary>
		/// On any construction failure the handler reports it and editor is set to null, so callers
		/// must check the out value.
		/// </summary>
		public void CreateSqlEditor(ISytaTorServiceEvents events, out ISqlEditor editor)
		{
			try
			{
				editor = new SqlEditorControl(this);
			}
			catch (Exception ex)
			{
				ServiceManager.HandleException(this, ex);
				editor = null;
			}
		}

		/// <summary>
		/// Collects only the modified documents whose source belongs to the named designer. The
		/// list is created lazily, so SaveDocuments is not called at all when there are none.
		/// </summary>
		public void DesignerClosing(string designerName)
		{
			try
			{
				List<ISqlDocument> docs = null;
				for (int i = 0; i < sourceNotifers.Count; i++)
				{
					SqlSourceNotifier item = (SqlSourceNotifier)sourceNotifers[i];
					if (item.Source.DesignerName == designerName && item.Document.Modified)
					{
						if (docs == null)
							docs = new List<ISqlDocument>();
						docs.Add(item.Document);
					}
				}
				if (docs != null)
					ServiceManager.Documents.SaveDocuments(docs, SaveOptions.PromptSave | SaveOptions.NoSaveDontPrompt);
			}
			catch (Exception ex)
			{
				ServiceManager.HandleException(this, ex);
			}
		}

		#endregion

		#region class SqlSourceNotifier

		/// <summary>
		/// Ties one source to one document. Service casts the base's service field back to this
		/// class so the notifier can call RetrieveCommandParameters.
		/// </summary>
		protected class SqlSourceNotifier : SqlSourceNotifierBase, ISqlSourceNotifier
		{
			public SqlSourceNotifier(SytaTorServiceBase service, ISqlDocument document, ISqlSourceBase source)
				: base(service, document, source)
			{
			}

			private SytaTorService Service { get { return (SytaTorService)service; } }
            
            /// <summary>
            /// The SQL is copied first, then the parameters are read from the document's async
            /// operation. This leaves the source matching what the document last held.
            /// </summary>
            public override void OnDocumentSaved()
            {
                Source.Sql = Document.Sql;
                Service.RetrieveCommandParameters((ISqlSource)Source, Document.AsyncSqlOperation.Parameters);
            }

            public override void OnDocumentClosed()
            {
                if (Source != null)
                    ((ISqlSource)Source).Close();
            }

			#region ISqlSourceNotifier Members

			public void OnSqlSourceChanged()
			{
				try
				{
					if (Source != null)
						Reload();
				}
				catch (Exception ex)
				{
					ServiceManager.HandleException(this, ex);
				}
			}

			/// <summary>
			/// Source is cleared before the document closes. Every Source != null check in this
			/// class then skips it, including OnDocumentClosed if the close passes through
			/// DocumentClosed, and a second call does nothing.
			/// </summary>
			public void OnSqlSourceDeleted()
			{
				try
				{
					if (Source != null)
					{
						Source = null;
						ServiceManager.Documents.CloseDocument(this.Document, SaveOptions.NoSaveDontPrompt);
						if (service != null)
							Service.OnSqlSourceDeleted(this);
					}
				}
				catch (Exception ex)
				{
					ServiceManager.HandleException(this, ex);
				}
			}

			public void OnSqlSourceRenamed(string prevName)
			{
				try
				{
					if (Source != null)
						UpdateDocumentName();
				}
				catch (Exception ex)
				{
					ServiceManager.HandleException(this, ex);
				}
			}

			#endregion
		}
		#endregion

		#region class SqlEditorControl

		/// <summary>
		/// Wraps a SQL text editor for embedding. The modified flag is raised by any text change
		/// and can be reset by the caller through Modified.
		/// </summary>
		protected class SqlEditorControl : ISqlEditor
		{
			private ITextEditor editor;
            private SytaTorService service;
            private bool modified;
            /// <summary>
            /// The initial value is replaced in the constructor by the editor's own BackColor. That
            /// saved colour is what ReadOnly = false restores.
            /// </summary>
            private Color backColor = Color.Blue;

			public SqlEditorControl(SytaTorService service)
			{
                this.service = service;
				
				// The result of the as-cast is used without a null check, so an unsuitable editor
				// throws here. CreateSqlEditor then reports the exception and returns a null
				// editor.
				editor = ServiceManager.TextEditors.CreateEditor(TextEditorType.Sql) as ITextEditor;
				editor.SetProperty("Inplaced", true);
				editor.SetProperty("GutterVisible", false);
                backColor = (Color)editor.GetProperty("BackColor");

                // The provider factory chosen by service.ProviderId supplies the language service
                // whose source drives the editor's SQL handling.
                IDatabaseProviderFactory factory = ServiceManager.GetService<IDatabaseProviderService>()[service.ProviderId];
                Devart.Shell.LanguageService.ILanguageService ls = (Devart.Shell.LanguageService.ILanguageService)factory.CreateObject("LanguageService");
                editor.Source = ls.CreateSource();

				editor.TextChanged += editor_TextChanged;
			}

			private void editor_TextChanged(object sender, TextChangedEventArgs e)
			{
				modified = true;
			}

			/// <summary>
			/// A null or empty connection string leaves connection null. The repository's
			/// ConnectionSupport is then set to null, detaching the editor's source from any
			/// database.
			/// </summary>
			public void SetConnection(string connectionString)
			{
				try
				{
                    IDataConnection connection = null;
                    if (!String.IsNullOrEmpty(connectionString))
                        connection = service.FindOrCreateConnection(connectionString, false);

                    if (connection != null)
                        service.OpenWithPassword(connectionString, connection);
                    // The editor's source reads its objects through the connection it is given.
                    IDbSource source = editor.Source as IDbSource;
                    if (source != null && source.Repository != null)
                        source.Repository.ConnectionSupport = (connection != null) ? connection.ConnectionSupport : null;
				}
				catch (Exception ex)
				{
					ServiceManager.HandleException(this, ex);
				}
			}

			#region Properties

			public bool Modified
			{
				get
				{
					try
					{
						return modified;
					}
					catch (Exception ex)
					{
						ServiceManager.HandleException(this, ex);
						return false;
					}
				}
				set
				{
					try
					{
                        modified = value;
					}
					catch (Exception ex)
					{
						ServiceManager.HandleException(this, ex);
					}
				}
			}

			public IntPtr Handle
			{
				get
				{
					try
					{
						return editor.Handle;
					}
					catch (Exception ex)
					{
						ServiceManager.HandleException(this, ex);
						return IntPtr.Zero;
					}
				}
			}

			public string Text
			{
				get
				{
					try
					{
						return editor.Text;
					}
					catch (Exception ex)
					{
						ServiceManager.HandleException(this, ex);
						return string.Empty;
					}
				}
				set
				{
					try
					{
						editor.Text = value;
					}
					catch (Exception ex)
					{
						ServiceManager.HandleException(this, ex);
					}
				}
			}

			/// <summary>
			/// The getter falls back to true on failure. The setter greys the background with
			/// SystemColors.Control when read-only and restores the colour saved at construction
			/// otherwise.
			/// </summary>
			public bool ReadOnly
			{
				get
				{
					try
					{
						return editor.ReadOnly;
					}
					catch (Exception ex)
					{
						ServiceManager.HandleException(this, ex);
						return true;
					}
				}
				set
				{
					try
					{
                        editor.ReadOnly = value;
                        if (value)
                        {
                            editor.SetProperty("BackColor", SystemColors.Control);
                        }
                        else
                        {
                            editor.SetProperty("BackColor", backColor);
                        }
					}
					catch (Exception ex)
					{
						ServiceManager.HandleException(this, ex);
					}
				}
			}
			#endregion
		}
		#endregion
	}
}
