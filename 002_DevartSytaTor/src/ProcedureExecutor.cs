/*
 * Runs a database stored procedure or function as an asynchronous UI operation and presents its
 * results. Prepare must be called before the operation starts, because DoWork uses the command and
 * connection support that Prepare sets up. Prepare builds a stored-procedure command, restores
 * remembered input values and may ask the user for parameters in a dialog. DoWork then locks a
 * connection, executes the command, loads each result set into data tables and hands them to the
 * document's data view, writing a timing message to the output. The completion handlers show
 * output parameters or a message box, sharing the needMessageBox and message fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common.AsyncOperation;
using Devart.Shell.Controls;
using Devart.Shell.Common.Utils;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.Data;

namespace Devart.SytaTor
{
	#region ProcedureExecutor

	public class ProcedureExecutor : AsyncUIOperation, IProcedureExecutor
	{
		private IDataConnectionSupport connectionSupport;
		private IDbProcedure procedure;
		private IDbObjectDocument document;
		private string message;
		private IDbCommandExtension command;
		private bool replaceUnpinnedDoc;
		/// <summary>
		/// Created on first use by the SqlExecutor property and reset whenever Procedure changes,
		/// so it is rebuilt from the new procedure's connection support.
		/// </summary>
		private SqlExecutor sqlExecutor;
		/// <summary>
		/// Cached delegates that FireAsync uses to run OnCompletedSync and OnFailedSync when the
		/// callbacks are not handled directly.
		/// </summary>
		private CompletedDelegate completedDelegate;
		private FailedDelegate failedDelegate;

		public ProcedureExecutor()
		{
			completedDelegate = new CompletedDelegate(OnCompletedSync);
			failedDelegate = new FailedDelegate(OnFailedSync);
			showResultDataDelegate = new ShowResultDataDelegate(ShowResultData);
		}

		public ProcedureExecutor(IDbObjectDocument document) : this()
		{
			Document = document;
		}

		public IDbObjectDocument Document
		{
			get { return document; }
			set { document = value; }
		}

		public IDbProcedure Procedure
		{
			get { return procedure; }
			set
			{
				procedure = value;
				sqlExecutor = null;
			}
		}

		/// <summary>
		/// Null until Prepare has built the command; after that it exposes the command's parameter
		/// collection, including output values once execution has run.
		/// </summary>
		public IList Parameters
		{
			get 
			{
				if (command == null)
					return null;
				return command.Parameters;
			}
		}

		SqlExecutor SqlExecutor
		{
			get
			{
				if (sqlExecutor == null)
				{
					sqlExecutor = (SqlExecutor)ServiceManager.GetContainer(procedure.ConnectionSupport.Provider).Resolve<ISqlExecutor>();
					sqlExecutor.ConnectionSupport = procedure.ConnectionSupport;
				}
				return sqlExecutor;
			}
		}

		/// <summary>
		/// Backed by the document's ShowOutParams property. If the document is not a property
		/// provider or does not support that property, reading yields true and writing is ignored.
		/// </summary>
		private bool ShowOutParams
		{
			get
			{
				IPropertyProvider pp = Document as IPropertyProvider;
				return pp == null || !pp.IsPropertySupported("ShowOutParams") || (bool)pp.GetProperty("ShowOutParams");
			}
			set
			{
				IPropertyProvider pp = Document as IPropertyProvider;
				if (pp != null && pp.IsPropertySupported("ShowOutParams"))
					pp.SetProperty("ShowOutParams", value);
			}
		}

		/// <summary>
		/// Returns false when the procedure may not run or the user cancels the parameters dialog.
		/// Stored input values are copied into the command before the dialog and the edited values
		/// are copied back afterwards, so the next run starts with them. The connection is held
		/// only while parameters are derived and is released in the finally block, also on the
		/// early return.
		/// </summary>
		public bool Prepare()
		{
			if (!CanExecuteProcedure())
				return false;

			connectionSupport = procedure.ConnectionSupport;
			// Reset for each run: a message box is wanted until a result view or the
			// output-parameter form makes it unnecessary.
			needMessageBox = true; 
			message = string.Empty;

			IDbConnection connection = null;

			connectionSupport.Open();
			try
			{
				command = GetCommand();
				// A null lock means no connection could be obtained, and it is treated as a
				// cancellation.
				connection = connectionSupport.LockIDbConnection();
				if (connection == null)
					throw new OperationCanceledException();
				command.Connection = connection;
				CreateCommandParameters(command);
				if (command.Parameters != null && command.Parameters.Count > 0)
				{
					LoadParameters(command.Parameters, Procedure.Parameters);
					// The dialog is shown once, for the first Input or InputOutput parameter
					// found; procedures with only output or return parameters skip it.
					foreach (IDataParameter parameter in command.Parameters)
						if (parameter.Direction == ParameterDirection.Input || parameter.Direction == ParameterDirection.InputOutput)
						{
							ParametersControl ctrl = (ParametersControl)ServiceManager.GetContainer(connectionSupport.Provider).Resolve<IParametersControl>();
							ctrl.StoredProcedure = true;
							if (!ShowParametersForm(procedure.FullName, command.Parameters, ctrl))
								return false;
							break;
						}
					// Reached when the dialog was accepted or not needed; a cancelled dialog
					// returns above without saving.
					SaveParameters(command.Parameters, Procedure.Parameters);
				}
			}
			finally
			{
				if (connection != null)
					connectionSupport.UnlockIDbConnection(connection);
				// Detached so that DoWork can attach its own locked connection later.
				if (command != null)
					command.Connection = null;
			}
			return true;
		}

		/// <summary>
		/// Hook for subclasses; returning false makes Prepare return false before any connection is
		/// opened.
		/// </summary>
		protected virtual bool CanExecuteProcedure()
		{
			return true;
		}

		/// <summary>
		/// Cancellation is checked between stages, so a cancel request stops the work before the
		/// next step. A DbException raised while cancelling is absorbed and suppresses the message
		/// box. InvalidCastException and MessageException are rewrapped as a MessageException that
		/// names the procedure; other exceptions propagate unchanged.
		/// </summary>
		protected override void DoWork()
		{
			if (CancelRequested) throw new OperationCanceledException();
			long startTime = MiscUtils.StartTiming();
			double executionTime;
			IDataReader reader = null;
			try
			{
				command.Connection = AcquireDbConnection();
				if (command.Connection == null)
					throw new OperationCanceledException();
				if (CancelRequested) throw new OperationCanceledException();
				StatusText = DbStringsRes.ProcedureExecuting;
				reader = command.ExecuteReader();
				// Rounded to three decimals, e.g. 1.23456 becomes 1.235. A value such as 0.0004
				// rounds to 0 and later prints as unknown time.
				executionTime = Math.Round(MiscUtils.FinishTiming(startTime), 3);
				if (CancelRequested) throw new OperationCanceledException();
				// Only a reader with columns carries result sets; when none come back, the data
				// view is skipped and the message box stays wanted.
				if (!reader.IsClosed && reader.FieldCount > 0)
				{																
					StatusText = string.Empty;
					IList<DataTable> list = new List<DataTable>();
					LoadResults(list, reader);
					if (CancelRequested) throw new OperationCanceledException();
					OnShowDataAsync(list);
				}
				if (CancelRequested) throw new OperationCanceledException();
			}
			catch(Exception e)
			{
				if (CancelRequested && e is DbException)
				{
					needMessageBox = false;
					// Returning here also skips the success message below.
					return;
				}
				InvalidCastException invalidCastException = e as InvalidCastException;
				if (invalidCastException != null || e is MessageException)
				{
					message = string.Format(CultureInfo.CurrentCulture, SR.SqlExecutor_SPExecuteFailed, procedure.Name);
					// An InvalidCastException is reported as an invalid parameter value instead of
					// with its own text.
					string detailsMessage = invalidCastException != null ? SR.InvalidParameterValue : e.Message;
					ServiceManager.Output.OutputString("General", message + " " + detailsMessage, false);
					throw new MessageException(message + Environment.NewLine + Environment.NewLine + detailsMessage, e);
				}
				throw;
			}
			finally
			{
				if (reader != null)
					reader.Close();
				// The info-message handler is removed before unlocking, undoing what
				// AcquireDbConnection attached.
				if (command.Connection != null)
				{
					RemoveInfoMessageHandler(command.Connection);
					connectionSupport.UnlockIDbConnection(command.Connection);
					command.Connection = null;
				}
			}

			// Functions and procedures use different success formats; both take the full name and
			// the time.
			string format = procedure.IsFunction ? SR.SqlExecutor_SFExecuteSucceeded : SR.SqlExecutor_SPExecuteSucceeded;
			if (executionTime < 0.001)
				message = string.Format(CultureInfo.CurrentCulture, format, procedure.FullName, SR.StatementInfo_UnknownTime);
			else
				message = string.Format(CultureInfo.CurrentCulture, format, procedure.FullName, executionTime);
			ServiceManager.Output.OutputString("General", message, false);
		}

		protected override void DoCancel()
		{
			base.DoCancel();
			connectionSupport.KillIDbConnection(command.Connection);
		}

		/// <summary>
		/// Reads result sets one after another until the reader is closed, creating one table per
		/// set named from the glossary word plus a 1-based index, e.g. Table1, Table2. Errors while
		/// filling are swallowed only when cancellation was requested, and the partial table is
		/// still added. With two or more tables, every table is marked read-only with key info not
		/// deferred.
		/// </summary>
		private void LoadResults(IList<DataTable> dataTables, IDataReader reader)
		{
			while (!reader.IsClosed)
			{
				IDbDataTable dataTable = connectionSupport.CreateDataTable();
				dataTable.ExtendedProperties["Schema"] = reader.GetSchemaTable();
				// The tables keep the command as their select command but are flagged as not
				// refreshable.
				dataTable.SelectCommand = command;
				dataTable.ExtendedProperties["CanRefreshData"] = false;
				dataTable.TableName = GlossaryRes.Table + (dataTables.Count + 1).ToString(CultureInfo.CurrentCulture);
				try
				{
					dataTable.Open(reader);
					dataTable.Fill();
				}
				catch
				{
					if (CancelRequested == false)
						throw;
				}
				dataTables.Add((DataTable)dataTable);
			}

			if (dataTables.Count > 1)
				foreach (DataTable table in dataTables)
				{
					table.ExtendedProperties["ReadOnly"] = true;
					table.ExtendedProperties["GetKeyInfoLater"] = false;
				}
		}

		protected virtual bool IgnoreReturnValue { get { return false; } }

		/// <summary>
		/// Output and InputOutput parameters are shown after execution; the return value is shown
		/// only when IgnoreReturnValue is false.
		/// </summary>
		protected virtual bool NeedShowParameter(IDataParameter param)
		{
			return param.Direction == ParameterDirection.Output || param.Direction == ParameterDirection.InputOutput ||
				   (param.Direction == ParameterDirection.ReturnValue && !IgnoreReturnValue);
		}

		/// <summary>
		/// Runs the completion UI directly on the main thread or marshals it through FireAsync,
		/// then raises the base completion.
		/// </summary>
		protected override void OnCompleted(AsyncOperationEventArgs e)
		{
			if (inMainThread)
				OnCompletedSync(e);
			else
				FireAsync(completedDelegate, new object[] { e });
			base.OnCompleted(e);
		}

		private void OnCompletedSync(AsyncOperationEventArgs e)
		{
			// Results and parameters are skipped after a cancel request; the message box still
			// appears when a message is set and nothing has cleared needMessageBox.
			bool activateDocWindow = !e.AsyncOperation.CancelRequested && ShowResultForm();
			if (needMessageBox && !string.IsNullOrEmpty(message))
			{
				ServiceManager.Messages.ShowMessage(ServiceManager.MainWindow, message, procedure.FullName);
				activateDocWindow = true;
			}
			// The document window is activated after either kind of feedback.
			if (activateDocWindow && document.Window != null)
				document.Window.Activate();
		}

		/// <summary>
		/// Handles the failure directly when inCurrentThread is set and otherwise marshals it
		/// through FireAsync; the exception goes to the shell's handler.
		/// </summary>
		protected override void OnFailed(AsyncExceptionEventArgs e)
		{
			if (inCurrentThread)
			{
				OnFailedSync(e);
			}
			else
			{
				FireAsync(failedDelegate, new object[] { e });
			}
		}

		private void OnFailedSync(AsyncExceptionEventArgs e)
		{
			ServiceManager.HandleException(this, e.Exception);
		}

		/// <summary>
		/// Copies remembered values into the command by parameter name, only for parameters that
		/// are Input on both sides; names missing from the command are skipped.
		/// </summary>
		public static void LoadParameters(IDataParameterCollection commandParameters, IDbObjectCollection objectParameters)
		{
			foreach (IDataParameter parameter in (IEnumerable)objectParameters)
				if (commandParameters.Contains(parameter.ParameterName))
				{
					IDbDataParameter commandParameter = (IDbDataParameter)commandParameters[parameter.ParameterName];
					if (commandParameter.Direction == parameter.Direction && parameter.Direction == ParameterDirection.Input)
						commandParameter.Value = parameter.Value;
				}
		}

		/// <summary>
		/// Reverse of LoadParameters: copies edited Input values back to the procedure object under
		/// the same matching rule.
		/// </summary>
		public static void SaveParameters(IDataParameterCollection commandParameters, IDbObjectCollection objectParameters)
		{
			foreach (IDataParameter parameter in (IEnumerable)objectParameters)
				if (commandParameters.Contains(parameter.ParameterName))
				{
					IDbDataParameter commandParameter = (IDbDataParameter)commandParameters[parameter.ParameterName];
					if (commandParameter.Direction == parameter.Direction && parameter.Direction == ParameterDirection.Input)
						parameter.Value = commandParameter.Value;
				}
		}

		private delegate void CustomEditorCreator(DataTable table);

		public event EventHandler<ShowDataEventArgs> ShowData;

		private ShowResultDataDelegate showResultDataDelegate;

		private void OnShowDataAsync(IList<DataTable> dataTables)
		{
			if (inMainThread)
				OnShowDataSync(dataTables);
			else
				FireAsync(showResultDataDelegate, new object[] { dataTables });
		}

		private void OnShowDataSync(IList<DataTable> dataTables)
		{
			ShowResultData(dataTables);
		}

		/// <summary>
		/// Opens and activates the document's Data view, passes it the tables and raises ShowData.
		/// Showing data clears needMessageBox, so no success box follows.
		/// </summary>
		private void ShowResultData(IList<DataTable> dataTables)
		{
			needMessageBox = false;
			IDocumentView view = document.Views["Data"];
			document.OpenView(view);
			document.Window.ActiveView = view;
			((IDataView)view.Control).ViewData(dataTables);
			OnShowData(dataTables);
		}

		private void OnShowData(IList<DataTable> dataTables)
		{
			if(ShowData!= null)
				ShowData(this, new ShowDataEventArgs(dataTables));
		}

		bool needMessageBox = true;

		/// <summary>
		/// Returns true when the parameters form was shown after execution. This needs
		/// ShowOutParams to be on and at least one parameter that NeedShowParameter accepts; the
		/// dialog's own result is ignored.
		/// </summary>
		private bool ShowResultForm()
		{
			if (!ShowOutParams)
				return false;

			foreach (DbParameter parameter in command.Parameters)
				if(NeedShowParameter(parameter))
				{
					// There already are parameters output control, no need to show it as a message
					needMessageBox = false;

					ParametersControl ctrl = (ParametersControl)ServiceManager.GetContainer(connectionSupport.Provider).Resolve<IParametersControl>();
					ctrl.AfterExecute = true;
					ShowParametersForm(procedure.FullName, command.Parameters, ctrl);
					return true;
				}
			return false;
		}

		/// <summary>
		/// The ShowOutParams checkbox is always visible. Before execution it is enabled only if
		/// some parameter would be shown afterwards, and after execution it stays disabled. The
		/// user's choice is written back whatever the dialog result, and the method returns false
		/// only on Cancel.
		/// </summary>
		private bool ShowParametersForm(string procedureName, IDataParameterCollection parameters, ParametersControl editor)
		{
			ParametersForm form = new ParametersForm(parameters, editor);
			form.ShowOutParamsVisible = true;
			form.ShowOutParamsEnabled = false;
			if (!editor.AfterExecute)
				foreach (IDataParameter param in parameters)
					if (NeedShowParameter(param))
						form.ShowOutParamsEnabled = true;

			form.ShowOutParams = ShowOutParams;
			form.SetProcedureName(procedureName);

			bool result = form.ShowDialog(ServiceManager.MainWindow) != DialogResult.Cancel;
			ShowOutParams = form.ShowOutParams;

			return result;
		}

		/// <summary>
		/// Opens the connection for this operation and locks it. When a connection is obtained, it
		/// attaches the info-message handler that DoWork's finally block removes.
		/// </summary>
		private IDbConnection AcquireDbConnection()
		{
			connectionSupport.OpenFromAsyncOperation(this);
			IDbConnection connection = connectionSupport.LockIDbConnection();
			if (connection != null)
				AddInfoMessageHandler(connection);
			return connection;
		}

		/// <summary>
		/// The command text comes from the procedure, with parameter checking off and FetchAll on.
		/// </summary>
		private IDbCommandExtension GetCommand()
		{
			IDbCommandExtension command = connectionSupport.CreateCommand("");
			command.ParameterCheck = false;
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = procedure.GetCommandText(CommandType.StoredProcedure);
			command.FetchAll = true;
			return command;
		}

		/// <summary>
		/// Turns an ArgumentException into a generic internal server error message and an
		/// InvalidOperationException into a message exception that carries its text.
		/// </summary>
		private static void CreateCommandParameters(IDbCommandExtension command)
		{
			try
			{
				command.CreateParameters();
			}
			catch (ArgumentException)
			{
				throw new MessageException(SR.InternalServerError_Procedure, true);
			}
			catch(InvalidOperationException e)
			{
				throw new MessageException(e.Message, e);
			}
		}

		/// <summary>
		/// Empty hooks for subclasses that listen to server info messages; they are called around
		/// each execution's locked connection.
		/// </summary>
		protected virtual void AddInfoMessageHandler(IDbConnection connection)
		{
		}

		protected virtual void RemoveInfoMessageHandler(IDbConnection connection)
		{
		}

		/// <summary>
		/// Activates the error list, strips empty lines and prefixes the text with the localized
		/// Error or Warning word, e.g. a warning becomes "&lt;warning word&gt;: text"; other
		/// categories get no prefix. When outputOnly is false and the document has a non-empty
		/// moniker, an error-list entry is added and the output line carries the moniker and links
		/// to that entry. Otherwise only plain output is written and null is returned.
		/// </summary>
		protected IError OutputInfoMessage(string infoMessage, ErrorCategory infoMessageType, bool outputOnly)
		{
			ServiceManager.ErrorList.Window.Activate();
			infoMessage = MiscUtils.RemoveEmptyLines(infoMessage);

			string category;
			switch (infoMessageType)
			{
				case ErrorCategory.Error:
				case ErrorCategory.SevereError:
					category = GlossaryRes.Error;
					break;
				case ErrorCategory.Warning:
					category = GlossaryRes.Warning;
					break;
				default:
					category = string.Empty;
					break;
			}

			string message = category;
			if (message.Length > 0)
				message += ": ";
			message += infoMessage;

			IError error = null;
			if (!outputOnly && document != null && document.Moniker != null && document.Moniker.Length > 0)
			{
				error = AddError(infoMessageType, infoMessage, document.Moniker, 0, 0, null, connectionSupport);
				ServiceManager.Output.OutputErrorString("General", document.Moniker + ": " + message, error);
			}
			else
				ServiceManager.Output.OutputString("General", message, false);
			if (outputOnly)
				ServiceManager.Output.Window.Activate();

			return error;
		}

		/// <summary>
		/// Builds an entry from the given category, description and moniker with an empty text span
		/// and adds it to the shell's error list.
		/// </summary>
		protected IError AddError(ErrorCategory category, string description, string moniker, int line, int character, 
			IErrorProvider errorProvider, IDataConnectionSupport support)
		{
			IError error;
            error = new Devart.Shell.Common.Error(null, category, description, moniker, new TextSpan());
			ServiceManager.ErrorList.Add(error);
			return error;
		}
	}

	#endregion
}
