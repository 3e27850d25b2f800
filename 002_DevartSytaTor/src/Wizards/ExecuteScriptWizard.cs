/*
 * Runs a script file, or a .zip archive, against the wizard's connection through a Restore
 * operation resolved for the connection's provider, using a file and connection page, a progress
 * page and a finish page. DoExecuteInternal configures the Restore, opens an output group and
 * subscribes to the Restore's events before starting it. The handlers then report progress, count
 * errors, ask whether to ignore, retry or cancel each one, and record a terminal message.
 * errorMessage and errorCount, filled by those handlers, decide the finish-page texts, the result
 * state and whether the open-result option appears. After the run, AfterWork marks errors in an
 * editor already showing the file, or opens the file or its folder on request.
 */
using System;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Wizards;

using Devart.SytaTor;
using Devart.SytaTor.Utils;


using DbStringsRes = Devart.SytaTor.DbStringsRes;
using DbErrorsRes = Devart.SytaTor.DbErrorsRes;

namespace Devart.SytaTor.Wizards
{
	public class ExecuteScriptWizard : SchemaWizard
	{

		#region Fields

		/// <summary>
		/// Format string that ProgressFlow fills with the progress value; InitProgressMessage sets
		/// it before each run.
		/// </summary>
		protected string progressMessage = string.Empty;
		/// <summary>
		/// Terminal message for the run: Abort sets it, and so do a cancelled or fatal error and a
		/// Failed event. Null or empty means nothing stopped the run.
		/// </summary>
		protected string errorMessage;
		/// <summary>
		/// Incremented on every Error event, including errors the user chose to ignore.
		/// </summary>
		protected int errorCount;
		protected string restoreBeginHeader;
		/// <summary>
		/// Set only when the extension compares equal to ".zip" (case-sensitive). It switches the
		/// finish-page option and AfterWork from opening the script to opening its folder.
		/// </summary>
		protected bool openFolderAfterError;
		private string databaseCaption;
		private bool createDbIfNotExists;
		/// <summary>
		/// Created anew in each DoExecuteInternal call; Dispose detaches the handlers and disposes
		/// it.
		/// </summary>
		private Restore restore;
		#endregion

        private Icon icon;

		#region Constructors, destructors

		public ExecuteScriptWizard()
		{
			CanCheckTransaction = true;
			Name = "ExecuteScriptWizard";
			Caption = SR.ExecuteScriptWizard_Caption;
			// Because the wizard is not modal, OutputMessage does not activate the output window
			// at start.
			IsModal = false;
			actionText = SR.ExecuteScriptWizard_ActionText;

			needsNavigationButtons = false;

			HeaderImageId = 810;
			this.MinimalSizeCorrection = new Point(0, -50);
		}

		protected override void Dispose(bool disposing)
		{
			// The handlers are detached before disposal, so the disposed Restore no longer calls
			// into this wizard.
			if (disposing && restore != null)
			{
				Subscribe(false);
				restore.Dispose();
				restore = null;
			}
			base.Dispose(disposing);
		}
		#endregion

		#region SR.IWizard Members

		public override bool Sizable
		{
			get
			{
				return true;
			}
		}

        public override bool IsNavigationSupported
		{
			get
			{
				return true;
			}
		}
		#endregion

		#region Properties

		public string DatabaseCaption
		{
			get { return databaseCaption; }
			set { databaseCaption = value; }
		}

		public virtual bool AllowDatabaseCreation
		{
			get
			{
				return false;
			}
		}

		internal bool CreateDbIfNotExists
		{
			get
			{
				return createDbIfNotExists;
			}
			set
			{
				createDbIfNotExists = value;
			}
		}

		protected virtual string OutputDoneMessage
		{
			get
			{
                return ProviderSR.ExecutionFinished;
			}
		}

		protected override bool IsAsynchronous
		{
			get { return true; }
		}

		protected override Icon Icon
		{
			get
			{
				if (icon == null)
				{
					icon = Devart.SytaTor.Resources.Resources.ExecuteScriptIcon;
				}

				return icon;
			}
		}

		protected bool FinalCheckBoxVisible
		{
			// Example: a run stopped by Abort has errorCount 0 but errorMessage set to UserAbort,
			// so the option is shown.
			get { return errorCount != 0 || !string.IsNullOrEmpty(errorMessage); }
		}

		protected virtual bool InitDatabase
		{
			get { return false; }
		}

		private bool FinalCheckBoxEnabled
		{
			// Disabled while an editor already holds the file, because AfterWork then activates
			// that editor and ignores the option.
			get { return alreadyOpenedDoc == null && FinalCheckBoxVisible; }
		}

		protected virtual string ExecutionAbortedText
		{
			get { return SR.UserAbort; }
		}

		protected virtual string ExecutionSucceededText
		{
			get { return SR.ExecuteScriptFinishPage_Successfully; }
		}

		protected virtual string ExecutionFailedText
		{
			get { return SR.ExecuteScriptFinishPage_Failed; }
		}

		protected virtual string ExecutionAbortPartText
		{
			get { return SR.FileExecution; }
		}

		protected virtual string FilePageDescription
		{
			get { return SR.ExecuteScriptFilePage_Description; }
		}
		#endregion

		#region Methods

		#region WorkFlow methods

		protected override void RegisterPages()
		{
			RegisterPage(typeof(ExecuteScriptConnectionPage), "PageExecuteScriptFile", SR.ExecuteScriptFilePage_Caption, FilePageDescription, DbHelpKeywords.ExecuteScriptFilePage);
			RegisterPage(typeof(ProgressPage), "PageProgress", SR.ExecuteScriptProgressPage_Caption, SR.ProgressPage_Description, DbHelpKeywords.ExecuteScriptFilePage);
			RegisterPage(typeof(FinishPage), "PageFinish", SR.FinishPage_Caption, Devart.SytaTor.DbStringsRes.FinishPage_Description, DbHelpKeywords.ExecuteScriptFilePage);
		}

		protected override WizardPage CreatePage()
		{

			WizardPage page = base.CreatePage();
			if (page is ExecuteScriptConnectionPage)
				((ExecuteScriptConnectionPage)page).InitDatabase = InitDatabase;

			return page;
		}

		protected override bool CanShowPage(bool forward, string currentPageId, string candidateId)
		{
            // Forward moves are always allowed; only backward moves depend on the base rules.
            return forward || base.CanShowPage(forward, currentPageId, candidateId);
		}

		protected override UISequenceSteps GetUISequenceStep(string pageId)
		{
			if ("PageExecuteScriptFile" == pageId)
				return UISequenceSteps.Execute;
			if ("PageProgress" == pageId)
				return UISequenceSteps.Update;
			return base.GetUISequenceStep(pageId);
		}
		#endregion

		protected virtual void InitProgressMessage()
		{
			progressMessage = SR.ExecutingScript;
			// Reads the connection's name, so ConnectionSupport.DataConnection must be set before
			// execution.
			restoreBeginHeader = string.Format(SR.SqlDocument_ExecutionStarted, ConnectionSupport.DataConnection.Name);
		}

		protected override void DoExecuteInternal()
		{
			restore = ServiceManager.GetContainer(ConnectionSupport.Provider).Resolve<Restore>();
			restore.Moniker = Caption;
			restore.ConnectionSupport = ConnectionSupport;
			// Choosing the "as in script" entry leaves Database on the Restore unset.
			if (DatabaseName != ProviderSR.AsInScript)
			{
				restore.Database = DatabaseName;
			}

			restore.CreateDbIfNotExists = createDbIfNotExists;

			restore.SetFileInfo(FileName, fileEncoding);

			// errorMessage is cleared, and earlier error-list entries for this file are removed,
			// so only this run's errors are reported and marked.
			errorMessage = null;
			ServiceManager.ErrorList.RemoveErrors(FileName);
			InitProgressMessage();
			OutputMessage(true);

			// Handlers are attached before Start so that events raised once the operation begins
			// reach them.
			Subscribe(true);

			if (Path.GetExtension(FileName) == ".zip")
				openFolderAfterError = true;

			restore.Start(false);
		}

		public override void Abort()
		{
			// Before execution starts the wizard aborts without asking; afterwards the user must
			// confirm, and only a started run is cancelled.
			if (!ExecutionStarted || ServiceManager.Messages.AskQuestionFormatted(Window, string.Format(SR.AbortQuestion, ExecutionAbortPartText)))
			{
				base.Abort();
				// Setting UserAbort makes the final option visible and makes OutputMessage write
				// the abort line.
				errorMessage = SR.UserAbort;
				if (ExecutionStarted)
				{
					restore.Cancel();
				}
			}
		}

		public override bool IsPropertySupported(string propertyName)
		{
			switch (propertyName)
			{
				case "EnabledOpenResult":
				case "VisibleOpenResult":
				case "OpenResult":
				case "OpenResultText":
					return true;
				case "OpenResultDescription":
					return FinalCheckBoxVisible;
				default:
					return base.IsPropertySupported(propertyName);
			}
		}

		public override object GetProperty(string propertyName)
		{
			if (propertyName == "VisibleOpenResult")
				return FinalCheckBoxVisible;

			if (propertyName == "EnabledOpenResult")
				return FinalCheckBoxEnabled;

			if (propertyName == "OpenResultText")
			{
				return openFolderAfterError ? SR.OpenFolderAfterImport : SR.OpenSourceFile;
			}
			if (propertyName == "OpenResultDescription")
			{
				return openFolderAfterError ? SR.RestoreFinishPage_CheckOpenFolder : SR.RestoreFinishPage_CheckOpenScript;
			}

			return base.GetProperty(propertyName);
		}

		protected override string GetFinalHeaderText()
		{
			// Abort is checked first, then a clean run. Example: two ignored errors with no
			// terminal message give the failed header.
			if (Aborted)
				return ExecutionAbortedText;
			if (string.IsNullOrEmpty(errorMessage) && errorCount == 0)
				return ExecutionSucceededText;
			return ExecutionFailedText;
		}

		protected override string GetFinalResultText()
		{
			// With no terminal message, the count of ignored errors is reported; a clean run has
			// no description.
			if (string.IsNullOrEmpty(errorMessage) && errorCount > 0)
				return string.Format(CultureInfo.CurrentCulture, DbStringsRes.FinishPage_MessageErrorsOccured, errorCount);
			// Here errorMessage is set or errorCount is 0. Example: three errors, the third
			// cancelled, give the see-output text instead of that single message.
			if (errorCount > 1)
				return SR.RestoreFinishPage_RestoreFailSeeOutputMsg;
			// With at most one error, an aborted run shows no description; otherwise the terminal
			// message is shown.
			return Aborted ? string.Empty : errorMessage;
		}

		protected override void AfterWork(bool success)
		{
			base.AfterWork(success);

			// Each entry in the shared error list becomes a marker in the open editor, with the
			// list's SyncRoot held during the loop. The editor is then activated instead of
			// opening anything.
			alreadyOpenedDoc = FindDocument();
			if (alreadyOpenedDoc != null)
			{
				lock (ServiceManager.ErrorList.SyncRoot)
				{
					for (int i = 0; i < ServiceManager.ErrorList.Count; i++)
						((ConnectedDocument)alreadyOpenedDoc).CreateErrorMarker(ServiceManager.ErrorList[i]);
				}

				alreadyOpenedDoc.Window.Activate();
			}
			else if (OpenResultFile)
			{
				if (openFolderAfterError)
				{
					// Opens the archive's folder in the system shell rather than loading the
					// archive as a document.
					Process.Start(Path.GetDirectoryName(FileName));
				}
				else
				{
					IDocument doc = ServiceManager.Documents.CreateDocument(FileName, "Code", Guid.Empty, true, null, null, null, false);
					// SqlDocument instances load through LoadUnchecked; other document types use
					// the plain Load.
					if (doc is SqlDocument)
						((SqlDocument)doc).LoadUnchecked(FileName);
					else
						doc.Load(FileName);

					ServiceManager.Windows.CreateDocumentWindow(doc).Activate();
				}
			}
		}

		protected override bool IsPageValid(string pageId)
		{
			if (!base.IsPageValid(pageId))
				return false;

			// The file and connection page: the file must exist and the connection answer.
			if (pageId == "PageExecuteScriptFile")
			{
				try
				{
					// ValidatePath may rewrite fileName through ref. Any result other than Exists
					// rejects the page with a warning.
					if (FileUtils.ValidatePath(ref fileName, null, ValidatePathOptions.CheckExists) != ValidatePathResult.Exists)
					{
						ServiceManager.Messages.ShowWarning(null, string.Format(CultureInfo.CurrentCulture, Devart.Shell.ErrorsRes.FileNotExists, fileName));
						return false;
					}
					else
					{
						// Stores the folder under "DbImportFolder" so it can be offered as a
						// starting folder later.
						RegUtils.SetDirectoryToRegistry(Path.GetDirectoryName(fileName), "DbImportFolder");
					}
				}
				catch (ArgumentException argEx)
				{
					// A malformed path raises ArgumentException, which is wrapped and passed to
					// the shell's exception handling instead of propagating.
					ServiceManager.HandleException(this, new MessageException(argEx.Message, argEx));
					return false;
				}

				if (!CheckConnection())
					return false;

				// Remembered for AfterWork and FinalCheckBoxEnabled. An unmodified editor is saved
				// without asking; a modified one is saved only if the user agrees, otherwise the
				// page stays.
				alreadyOpenedDoc = FindDocument();
				if (alreadyOpenedDoc != null)
				{
					if (!alreadyOpenedDoc.Modified || ServiceManager.Messages.AskQuestion(null, string.Format(SR.BackupWizard_SaveAndProceed, FileName)))
					{
						ServiceManager.Documents.SaveDocument(alreadyOpenedDoc);
					}
					else
					{
						return false;
					}
				}
			}
			return true;
		}

		protected override bool IsWizardValid()
		{
			if (base.IsWizardValid())
			{
				// Opens the file once to prove it can be read and always closes it.
				// ArgumentException and IOException become warnings; other exception types are not
				// caught here.
				StreamReader sr = null;
				try
				{
					sr = new StreamReader(FileName);
					return true;
				}
				catch (ArgumentException argEx)
				{
					ServiceManager.Messages.ShowWarning(Window, argEx.Message);
					return false;
				}
				catch (IOException ioEx)
				{
					ServiceManager.Messages.ShowWarning(Window, ioEx.Message);
					return false;
				}
				finally
				{
					if (sr != null)
						sr.Close();
				}
			}

			return false;
		}

		protected virtual void OutputMessage(bool start)
		{
			if (start)
			{
				if (IsModal)
					ServiceManager.Output.Window.Activate();
				ServiceManager.Output.SetScroll("General", true);
				ServiceManager.Output.StartGroup("General", restoreBeginHeader, false);
				ServiceManager.Output.OutputString("General", string.Format(SR.RestoringFile, FileName));
			}
			else
			{
				// Example: after Abort, errorMessage equals UserAbort, so the abort line is
				// written and the error-count report is skipped.
				if (errorMessage != null && errorMessage == SR.UserAbort)
					ServiceManager.Output.OutputString("General", string.Format(SR.AbortMessage));
				if (errorMessage == null || errorMessage == string.Empty)
					ServiceManager.Output.OutputString("General", string.Format(SR.ReportMessage, errorCount));
				// The group opened at start is always closed, whatever the outcome.
				ServiceManager.Output.EndGroup("General", OutputDoneMessage, false);
			}
		}

		internal void SetProviderGuid(Guid providerGuid)
		{
			if (providerGuid == Guid.Empty)
				throw new ArgumentException("The provider guid can not be empty.");
			Provider = providerGuid;
		}
		#endregion

		#region Event handlers

		private void Subscribe(bool subscribe)
		{
			if (subscribe)
			{
				restore.Progress += new EventHandler<ProgressEventArgs>(ProgressFlow);
				restore.Error += new EventHandler<BackupErrorEventArgs>(execution_Error);
				restore.Failed += new EventHandler<AsyncExceptionEventArgs>(execution_Failed);
				restore.Done += new EventHandler<AsyncOperationEventArgs>(execution_Done);
				restore.Completed += new EventHandler<AsyncOperationEventArgs>(execution_Completed);
			}
			else
			{
				restore.Error -= new EventHandler<BackupErrorEventArgs>(execution_Error);
				restore.Progress -= new EventHandler<ProgressEventArgs>(ProgressFlow);
				restore.Failed -= new EventHandler<AsyncExceptionEventArgs>(execution_Failed);
				restore.Done -= new EventHandler<AsyncOperationEventArgs>(execution_Done);
				restore.Completed -= new EventHandler<AsyncOperationEventArgs>(execution_Completed);
			}
		}

		private void ProgressFlow(object sender, ProgressEventArgs e)
		{
			// The progress value is truncated to an int for the progress bar and formatted with
			// invariant culture into the message.
			OnProgress(new WizardProgressEventArgs((int)e.Progress, string.Format(CultureInfo.InvariantCulture, progressMessage, e.Progress)));
		}

		private void execution_Error(object sender, BackupErrorEventArgs e)
		{
			errorCount++;

			// A fatal error, or one already marked Cancel, becomes the terminal message without a
			// prompt and forces the operation to cancel.
			if (ConnectionSupport.IsFatalError(e.Exception) || e.DialogResult == ErrorAction.Cancel)
			{
				this.errorMessage = e.Exception.Message;
				ServiceManager.Messages.ShowError(null, e.Exception.Message);
				e.DialogResult = ErrorAction.Cancel;
				return;
			}

			// Ignore-all is sticky: once any answer was Always, later errors are ignored without
			// prompting.
			ignoreAll = ignoreAll || e.DialogResult == ErrorAction.Always;
			if (ignoreAll)
			{
				e.DialogResult = ErrorAction.Always;
				return;
			}

			// This local shadows the errorMessage field; the prompt text includes line and column
			// only when a position is known.
			string errorMessage;
			if (e.LinePosition > 0)
				errorMessage = string.Format(CultureInfo.CurrentCulture, DbErrorsRes.AskIgnoreErrorWithPosition, e.Exception.Message, e.LineNumber, e.LinePosition);
			else
				errorMessage = string.Format(CultureInfo.CurrentCulture, DbErrorsRes.AskIgnoreError, e.Exception.Message);

			// An object is passed to the prompt only when the error names exactly one.
			IDbObject dbObject = e.DbObjects != null && e.DbObjects.Length == 1 ? e.DbObjects[0] : null;
			e.DialogResult = AskQuestion(e.Exception.Message, dbObject, errorMessage, ignoreAll, allowRetry);
			if (e.DialogResult == ErrorAction.Cancel)
			{
				if (e.LinePosition > 0)
					this.errorMessage = string.Format(CultureInfo.CurrentCulture, SR.ErrorWithPosition, e.LineNumber, e.LinePosition, e.Exception.Message);
				else
					this.errorMessage = string.Format(CultureInfo.CurrentCulture, DbErrorsRes.ErrorGeneral, e.Exception.Message);
			}
			else if (e.DialogResult == ErrorAction.Always)
				ignoreAll = true;
		}

		private void execution_Completed(object sender, AsyncOperationEventArgs e)
		{
			// Starts a refresh of the first registered connection whose name matches, and only
			// when a hierarchy exists.
			if (ConnectionSupport.Hierarchy != null)
			{
				foreach (IDataConnection connection in ServiceManager.GetService<IDataConnectionService>())
				{
					if (connection.Name == ConnectionSupport.DataConnection.Name)
					{
						connection.ParentHierarchy.StartRefresh(connection);
						return;
					}
				}
			}
		}

		private void execution_Done(object sender, AsyncOperationEventArgs e)
		{
			if (restore != null)
			{
				Subscribe(false);
			}

			// Failure is checked before cancellation, so a run with any error or terminal message
			// is marked failed.
			if (!string.IsNullOrEmpty(errorMessage) || errorCount > 0)
				wizardResult.State |= WizardResultState.ExecutionFailed;
			else if (Aborted || ((IAsyncOperation)sender).CancelRequested)
				wizardResult.State |= WizardResultState.ExecutionCanceled;

			OutputMessage(false);
			OnExecutionDone(new WizardExecutionDoneEventArgs());
		}

		private void execution_Failed(object sender, AsyncExceptionEventArgs e)
		{
			// Cancellation exceptions are not recorded as a terminal message.
			if (e.Exception != null && !(e.Exception is OperationCanceledException))
				errorMessage = e.Exception.Message;
		}
		#endregion

	}
}
