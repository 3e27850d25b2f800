/*
 * Runs a SQL script file, or a .zip archive, against a chosen connection and database as a
 * non-modal, asynchronous wizard with a file page, a progress page and a finish page. Page
 * validation checks the file, the connection and any unsaved editor copy of the script;
 * DoExecuteInternal then resolves a Restore object, configures it and starts it. Restore events
 * feed back into the wizard: errors are counted and may prompt the user, progress drives the
 * progress page, and Done writes the closing output and ends execution. The error count and last
 * error text shared by these handlers decide the result state, the finish-page messages and
 * whether the finish page offers to open the script or its folder.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;
using System.Globalization;
using System.Text;
using System.IO;
using DevExpress.XtraEditors;

using Devart.Shell.Common.Document;
using Devart.Shell.Common.Utils;
using Devart.Shell;
using Devart.Shell.Wizards;
using Devart.SytaTor;
using Devart.SytaTor.Interfaces.SchemaTools;
using Devart.SytaTor.Utils;
using Devart.SytaTor.SchemaTools.Wizards.Views;
using Devart.SytaTor.UI.CommandLineSettingsEditor;
using Devart.SytaTor.Wizards;

namespace Devart.SytaTor.SchemaTools
{
    public class ExecuteScriptWizard : SytaTorWizard
    {
        /// <summary>
        /// Set on a fatal error, a user-chosen abort or a user abort of the wizard; reset to null
        /// at the start of each run. Any non-empty value marks the run as failed.
        /// </summary>
        private string lastError;
        /// <summary>
        /// Incremented once per Restore error event, whatever the user chooses for that error.
        /// </summary>
        private int errorsCount;
        protected string progressMessage;
        protected string restoreBeginHeader;
        /// <summary>
        /// When true the error prompt also offers Retry; the constructor sets it to true.
        /// </summary>
        protected bool allowRetry;
        private string fileName;
        /// <summary>
        /// True when the script file has a ".zip" extension; switches the finish-page option from
        /// opening the file to opening its folder.
        /// </summary>
        private bool zipFile;
        /// <summary>
        /// Value of the finish-page open-result check box, stored through SetProperty.
        /// </summary>
        private bool openResult;
        /// <summary>
        /// Guard so that only the first InitialObject assignment fills DatabaseName and
        /// ConnectionSupport.
        /// </summary>
        private bool dbObjectsAlreadyExist;
        /// <summary>
        /// Once set, every later non-fatal error is answered IgnoreAll without showing a prompt.
        /// </summary>
        protected bool ignoreAll;
        /// <summary>
        /// SQL editor document already showing the script file, if any; refreshed during page
        /// validation and again after the run.
        /// </summary>
        private IDocument openDocument;
        private Restore restore;
        private string databaseName;
        private Encoding fileEncoding;
        private string password;

        /// <summary>
        /// Starts non-modal with an empty database name and Retry enabled for error prompts.
        /// </summary>
        public ExecuteScriptWizard(IIocContainer container) : base(container)
        {
            this.Name = "ExecuteScriptWizard";
            this.Caption = SR.ExecuteScriptWizard_Caption;
            this.IsModal = false;
            this.actionText = SR.ExecuteScriptWizard_ActionText;
            this.needsNavigationButtons = false;
            this.HeaderImageId = 810;
            this.progressMessage = string.Empty;
            this.allowRetry = true;
            this.DatabaseName = string.Empty;
            MinimalSizeCorrection = new System.Drawing.Point(0, -50);
        }

		/// <summary>
		/// Events are unsubscribed before the Restore object is disposed, so no handler of this
		/// wizard stays attached to it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && restore != null)
            {
                SubscribeRestoreEvents(false);
            	restore.Dispose();
                restore = null;
            }
            base.Dispose(disposing);
		}

        public string DatabaseName
        {
            get { return databaseName; }
            set { databaseName = value; }
        }

        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        public Encoding FileEncoding
        {
            get { return fileEncoding; }
            set { fileEncoding = value; }
        }

        public override bool Sizable
        {
            get { return true; }
        }

        /// <summary>
        /// Offered only when the "ExecuteScriptCmd" feature is available and the shell is not a
        /// Community edition.
        /// </summary>
        protected override bool AllowSaveToCommandLine
        {
            get { return ServiceManager.Features.IsAvailable("ExecuteScriptCmd") && ServiceManager.Shell.IdeType != IdeType.Community; }
        }

        public override void SaveAsCommandLine()
        {
            // Saving the current page's state first copies its edits into the wizard properties
            // that are read into the parameters below.
            CurrentPage.SaveState();

            var initialParameters = new ExecuteCommandLineParameters
            {
                Connection = ConnectionSupport,
                DatabaseName = this.DatabaseName,
                InputFile = this.FileName,
                Encoding = this.FileEncoding
            };

            var builder = Container.Resolve<ExecuteCmdEditorBuilder>(this.Container, initialParameters);

            using (var editorForm = new CmdSettingsEditorForm(builder.EditorModel, 810, UISR.ExecuteScript))
            {
                editorForm.ShowDialog(Window);
            }
        }

        public override bool IsNavigationSupported
        {
            get { return true; }
        }

        public string ConnectionName
        {
            // Null when no connection is set; a connection with no DataConnection is named by
            // ConnectionNameUtils.GetDisplayName instead of DataConnection.Name.
            get { return ConnectionSupport == null ? null : (ConnectionSupport.DataConnection == null) ? ConnectionNameUtils.GetDisplayName(ConnectionSupport) : ConnectionSupport.DataConnection.Name; }
            set
            {
                // The lookup runs only when the name differs from the current one; the first
                // connection with a matching name wins, and an unknown name leaves
                // ConnectionSupport unchanged.
                if (ConnectionSupport == null || ConnectionSupport.DataConnection == null || value != ConnectionSupport.DataConnection.Name)
                {
                    foreach (IDataConnection conn in ServiceManager.GetService<IDataConnectionService>().GetConnections())
                        if (conn.Name == value)
                        {
                            ConnectionSupport = conn.ConnectionSupport;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Empty here; the wizard itself never reads it.
        /// </summary>
        public virtual string DatabaseCaption
        {
            get { return string.Empty; }
        }

        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        public virtual string SingleDatabaseExecutionWarning
        {
            get { return string.Empty; }
        }
		
		protected virtual string OutputDoneMessage
		{
			get { return ProviderSR.ExecutionFinished; }
		}
        
		protected override bool IsAsynchronous
		{
			get { return true; }
		}
		/// <summary>
		/// True only when the run had errors or a last error message and FileUtils.GetFileLength
		/// reports no more than 50 for the script file.
		/// </summary>
		protected bool FinalCheckBoxVisible
		{
			get
			{
				return (errorsCount != 0 || !String.IsNullOrEmpty(lastError)) && FileUtils.GetFileLength(FileName) <= 50;
			}
		}

        protected override object InitialObject
        {
            set
            {
                // The base value is always stored; only the first assignment goes on to fill the
                // database and connection.
                base.InitialObject = value;

                if (this.dbObjectsAlreadyExist)
                    return;

                this.dbObjectsAlreadyExist = true;

                var dbObj = base.InitialObject as IDbObject;

                // A non-IDbObject initial value throws, but only on the first assignment, after
                // the guard flag is already set.
                if (dbObj == null)
                    throw new InvalidOperationException();

                // With a single object selected its owner is the database to use; otherwise the
                // initial object is itself taken as the database.
                DatabaseName = base.SingleObjectSelected ? dbObj.Owner : dbObj.Name;
                ConnectionSupport = dbObj.ConnectionSupport;
            }
        }

        /// <summary>
        /// Disabled while the script is open in an editor, because AfterWork shows that document
        /// anyway.
        /// </summary>
        private bool EnableOpenResultCheckBox()
        {
            return (this.openDocument == null) && this.FinalCheckBoxVisible;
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
            get { return Devart.SytaTor.SR.FileExecution; }
        }

        protected virtual string FilePageDescription
        {
            get { return SR.ExecuteScriptFilePage_Description; }
        }

        protected override void RegisterPages()
        {
            // The file page uses the ExecuteScriptConnectionPage view under the id
            // "PageExecuteScriptFile"; all three pages share one help keyword.
            base.RegisterPage(typeof(ExecuteScriptConnectionPage), "PageExecuteScriptFile", SR.ExecuteScriptFilePage_Caption, FilePageDescription, DbHelpKeywords.ExecuteScriptFilePage);
            base.RegisterPage(typeof(ProgressPage), "PageProgress", SR.ExecuteScriptProgressPage_Caption, SR.ProgressPage_Description, DbHelpKeywords.ExecuteScriptFilePage);
            base.RegisterPage(typeof(FinishPage), "PageFinish", SR.FinishPage_Caption, DbStringsRes.FinishPage_Description, DbHelpKeywords.ExecuteScriptFilePage);
        }

        protected override bool CanShowPage(bool forward, string currentPageId, string candidateId)
        {
            // Moving forward is always allowed; only backward moves are left to the base rules.
            return forward || base.CanShowPage(forward, currentPageId, candidateId);
        }

        protected override UISequenceSteps GetUISequenceStep(string pageId)
        {
            if (pageId == "PageExecuteScriptFile")
                return UISequenceSteps.Settings;
            if (pageId == "PageProgress")
                return UISequenceSteps.Progress;
            return base.GetUISequenceStep(pageId);
        }

        protected virtual void InitProgressMessage()
        {
            // Braces in the path are doubled because OnProgress passes this text to string.Format;
            // for example a path containing "{1}" becomes "{{1}}" and formats back to "{1}"
            // instead of being read as a placeholder.
            progressMessage = FileUtils.GetShortPath(FileName, 150).Replace("{", "{{").Replace("}", "}}") + Environment.NewLine +
                Devart.SytaTor.SR.ExecutingScript;
            // Needs ConnectionSupport to be set; the header is used as the title of the output
            // group opened by OutputMessage(true).
            restoreBeginHeader = String.Format(Devart.SytaTor.SR.SqlDocument_ExecutionStarted, ConnectionSupport.GetDefaultName());
        }

        protected virtual void TuneRestore(Restore restore)
        {
            restore.Moniker = base.Caption;
            restore.ConnectionSupport = ConnectionSupport;
            restore.Database = DatabaseName;
            // The password is handed to Restore together with the file name and encoding.
            restore.SetFileInfo(FileName, FileEncoding, Password);
        }

        protected override void DoExecuteInternal()
        {
            // A fresh Restore is resolved from the provider's container for every run.
            restore = (Restore)ServiceManager.GetContainer(Provider).Resolve<IRestore>();
            TuneRestore(restore);

            lastError = null;

            // Errors left in the error list for this file by an earlier run are cleared, so
            // AfterWork marks only this run's errors.
            ServiceManager.ErrorList.RemoveErrors(FileName);
            // Must run before OutputMessage(true), which writes restoreBeginHeader.
            InitProgressMessage();
            OutputMessage(true);

            // Handlers are attached before Start so that no progress, error or done event is
            // missed.
            SubscribeRestoreEvents(true);
            if (Path.GetExtension(FileName) == ".zip")
                zipFile = true;
            // Start is called with false; from here on the event handlers below drive the wizard.
            restore.Start(false);
        }
        
        public override void Abort()
        {
			// While running, the user must confirm; before start the wizard aborts directly; after
			// it has finished, nothing happens.
			if (ExecutionStarted && !ExecutionFinished)
			{
				if (ServiceManager.Messages.AskQuestion(Window, string.Format(SR.AbortQuestion, ExecutionAbortPartText)))
				{
					restore.Cancel();
					base.Abort();
					// Stored so that OutputMessage(false) writes the abort line and the result
					// counts as not successful.
					lastError = SR.UserAbort;
				}
			}
			else if (!ExecutionStarted)
			{
				base.Abort();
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
                // The description is exposed only when the open-result check box is visible.
                case "OpenResultDescription":
                    return this.FinalCheckBoxVisible;
                default:
                    return base.IsPropertySupported(propertyName);
            }
        }

        public override void SetProperty(string propertyName, object value)
        {
            if (propertyName == "OpenResult")
                this.openResult = (bool)value;
            else if (propertyName == "WizardPropertyDatabase")
                this.DatabaseName = (string)value;
            else
                base.SetProperty(propertyName, value);
        }

        public override object GetProperty(string propertyName)
        {
            if (propertyName == "VisibleOpenResult")
                return this.FinalCheckBoxVisible;
            if (propertyName == "EnabledOpenResult")
                return this.EnableOpenResultCheckBox();
            if (propertyName == "OpenResult")
                return this.openResult;
            // For a zip archive the option opens the containing folder instead of the script.
            if (propertyName == "OpenResultText")
            {
                if (!zipFile)
                    return SR.OpenSourceFile;
                return SR.OpenFolderAfterImport;
            }
            if (propertyName == "OpenResultDescription")
            {
                if (!zipFile)
                    return SR.RestoreFinishPage_CheckOpenScript;
                return SR.RestoreFinishPage_CheckOpenFolder;
            }
            return base.GetProperty(propertyName);
        }

        protected override void SetResultMessages()
        {
            this.wizardResult.Summary = this.GetResultMessage();
            this.wizardResult.Description = this.GetDetailMessage();
        }

        private string GetResultMessage()
        {
            // Checked first, so an aborted run reports the abort text even if errors were also
            // counted.
            if (this.Aborted)
                return this.ExecutionAbortedText;
            if (string.IsNullOrEmpty(this.lastError) && this.errorsCount == 0)
                return this.ExecutionSucceededText;
            return this.ExecutionFailedText;
        }

        private string GetDetailMessage()
        {
            // With no last error the detail is the error count, capped in text: 3 errors gives
            // "3", 1500 gives "1000+".
            if (string.IsNullOrEmpty(this.lastError))
                return string.Format((IFormatProvider)CultureInfo.CurrentCulture, DbStringsRes.FinishPage_MessageErrorsOccured, errorsCount >= 1000 ? "1000+" : this.errorsCount.ToString());
            // More than one error points the user to the output window instead of repeating a
            // single message.
            if (this.errorsCount > 1)
                return SR.RestoreFinishPage_RestoreFailSeeOutputMsg;
            // A single error that did not come from a user abort is shown as its own text; an
            // aborted run gets an empty detail.
            if (!this.Aborted)
                return this.lastError;
            return string.Empty;
        }

        protected override void AfterWork(bool success)
        {
			base.AfterWork(success);

            // Looked up again because the script may have been opened or closed while the run was
            // going on.
            openDocument = GetOpenDocument();

            // Show
            if (openDocument != null)
            {
				var executableDoc = (ExecutableDocument)openDocument;
				// Every error recorded for the document's moniker becomes an error marker in that
				// editor before its window is shown.
				ServiceManager.ErrorList.GetErrors(((Document)executableDoc).Moniker).ForEach(error => executableDoc.CreateErrorMarker(error));
                openDocument.Window.Show();
            }
            else if (openResult)
            {
                if (zipFile)
                {
                    // For an archive the folder holding it is opened through the operating system
                    // shell.
                    System.Diagnostics.Process.Start(Path.GetDirectoryName(FileName));
                }
                else
                {
                    // Otherwise the script is opened in a new document with the "Code" view.
                    IDocument document = ServiceManager.Documents.CreateDocument(FileName, new DocumentData { View = "Code" });
                    IDocumentWindow documentWindow = ServiceManager.Windows.CreateDocumentWindow(document);
                    documentWindow.Show();
                }
            }
        }

        protected override bool IsPageValid(string pageId)
        {
            if (!base.IsPageValid(pageId))
                return false;
            if (pageId == "PageSchemaConnection" || pageId == "PageExecuteScriptFile")
            {
                try
                {
                    // ValidatePath takes the field by reference, so it can rewrite the stored file
                    // name before the existence check.
                    ValidatePathResult fileValidationResult = FileUtils.ValidatePath(ref fileName, null, ValidatePathOptions.CheckFileExists);
                    if (fileValidationResult != ValidatePathResult.FileExists)
                    {
                        ServiceManager.Messages.ShowWarning(null, string.Format((IFormatProvider)CultureInfo.CurrentCulture, Devart.Shell.ErrorsRes.FileNotExists, this.fileName));
                        return false;
                    }
                }
                catch (ArgumentException ex)
                {
                    ServiceManager.HandleException(this, new MessageException(ex.Message, (Exception)ex));
                    return false;
                }
                // A missing or failing connection makes the page invalid before any editor
                // document is touched.
                if (!this.CheckConnection())
                    return false;

                openDocument = GetOpenDocument();

                if (openDocument != null)
                {
                    // An unmodified open document is saved without asking; a modified one is saved
                    // only after the user agrees, and a refusal keeps the wizard on this page.
                    if (!openDocument.Modified || ServiceManager.Messages.AskQuestion(null, string.Format(SR.BackupWizard_SaveAndProceed, this.FileName)))
                    {
                        ServiceManager.Documents.SaveDocument(openDocument);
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
                StreamReader file = null;
                try
                {
                    // Opening a reader checks that the file can be read before execution; the
                    // reader is always closed in the finally block.
                    file = new StreamReader(FileName);
                    // On success the script's folder is stored under "SchemaExportFolder".
                    RegUtils.SetDirectoryToRegistry(Path.GetDirectoryName(FileName), "SchemaExportFolder");
                    return true;
                }
                catch (ArgumentException ex)
                {
                    ServiceManager.Messages.ShowWarning(Window, ex.Message);
                    return false;
                }
                catch (IOException ex)
                {
                    ServiceManager.Messages.ShowWarning(Window, ex.Message);
                    return false;
                }
                finally
                {
                    if (file != null)
                        file.Close();
                }
            }
            return false;
        }

        protected virtual void OutputMessage(bool start)
        {
            if (start)
            {
				// The output window is brought forward only for a modal wizard; the constructor
				// makes this wizard non-modal.
				if (this.IsModal)
					((IWindow)ServiceManager.Windows.FindToolWindow(ToolWindows.Output)).Show();
                ServiceManager.Output.SetScroll("General", true);
                // Opens the output group that OutputMessage(false) closes with EndGroup.
                ServiceManager.Output.BeginGroup("General", restoreBeginHeader, false);
                ServiceManager.Output.OutputString("General", String.Format(Devart.SytaTor.SR.RestoringFile, FileName), false);
            }
            else
            {
                // The abort line is written only when the last error is exactly the user-abort
                // text set by Abort.
                if (lastError != null && lastError == SR.UserAbort)
                    ServiceManager.Output.OutputString("General", String.Format(SR.AbortMessage), false);
                // The error-count report appears only when no last error was recorded, with the
                // same "1000+" cap used on the finish page.
                if (lastError == null || lastError == string.Empty)
                    ServiceManager.Output.OutputString("General", String.Format(Devart.SytaTor.SR.ReportMessage,
                        errorsCount >= 1000 ? "1000+" : errorsCount.ToString()), false);

				ServiceManager.Output.EndGroup("General", this.OutputDoneMessage, false);
            }
        }

        /// <summary>
        /// Returns the first open SQL document whose moniker equals the file name exactly, or null.
        /// </summary>
        private IDocument GetOpenDocument()
        {
            string moniker = FileName;
            foreach (IDocument doc in ServiceManager.Documents)
                if (doc is ISqlDocument && doc.Moniker == moniker)
                    return doc;
            return null;
        }

        private void SubscribeRestoreEvents(bool subscribe)
        {
            if (subscribe)
            {
                restore.Progress += new EventHandler<ProgressEventArgs>(OnProgress);
                restore.Error += new EventHandler<SchemaExportErrorEventArgs>(OnError);
                restore.Done += new EventHandler<AsyncOperationEventArgs>(OnDone);
                restore.Completed += new EventHandler<AsyncOperationEventArgs>(OnCompleted);
            }
            else
            {
                // Removing a newly created delegate works because delegates are compared by target
                // object and method.
                restore.Error -= new EventHandler<SchemaExportErrorEventArgs>(OnError);
                restore.Progress -= new EventHandler<ProgressEventArgs>(OnProgress);
                restore.Done -= new EventHandler<AsyncOperationEventArgs>(OnDone);
                restore.Completed -= new EventHandler<AsyncOperationEventArgs>(OnCompleted);
            }
        }

        private void OnProgress(object sender, ProgressEventArgs e)
        {
            // The progress value is cast to an integer for the progress bar and formatted into
            // progressMessage with the invariant culture.
            OnProgress(new WizardProgressEventArgs((int)e.Progress, string.Format(CultureInfo.InvariantCulture, progressMessage, e.Progress)));
        }

        /// <summary>
        /// Shows a warning and returns false when no connection is chosen; an open connection is
        /// pinged and a closed one opened.
        /// </summary>
        private bool CheckConnection()
        {
            if (ConnectionSupport == null)
            {
                ServiceManager.Messages.ShowWarning(Window, ProviderSR.ErrorWizardNoConnection, DbStringsRes.ManageConnectionsItem);
                return false;
            }
            try
            {
                if (ConnectionSupport.IsOpen)
                    ConnectionSupport.Ping();
                else
                    ConnectionSupport.Open();

                return true;
            }
            catch (DbException ex)
            {
                ServiceManager.HandleException(this, ex);
                return false;
            }
        }

        private ErrorAction AskUserAction(string errMessage, IDbObject notValidObj, string message, bool ignoreAll, bool allowRetry)
        {            
            // With Retry the buttons are Yes, No, Retry, Ignore All at indexes 0 to 3; without it
            // Ignore All moves to index 2.
            string[] buttons;
            if (allowRetry)
                buttons = new string[] {GlossaryRes.YesButton, GlossaryRes.NoButton, GlossaryRes.RetryButton, GlossaryRes.IgnoreAllErrors};
            else
                buttons = new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton, GlossaryRes.IgnoreAllErrors };

            int errorAction = ServiceManager.Messages.ShowMessage(null, message, ServiceManager.Messages.DefaultCaption, buttons, 0, 1, MessageIcon.Warning);

            // Yes means ignore this error and continue.
            if (errorAction == 0)
                return ErrorAction.Ignore;

            // No means abort the run.
            if (errorAction == 1)
                return ErrorAction.Abort;

            // Index 3, or index 2 when Retry is not offered, means ignore all later errors; only
            // index 2 with Retry offered reaches Retry.
            if (errorAction == 3 || !allowRetry)
                return ErrorAction.IgnoreAll;

            return ErrorAction.Retry;
        }

        private void OnError(object sender, SchemaExportErrorEventArgs e)
        {
            this.errorsCount++;
            // Fatal connection errors, or errors already marked Abort, stop the run without a
            // prompt and record the error with its line and position.
            if (ConnectionSupport.IsFatalError(e.Exception) || e.DialogResult == ErrorAction.Abort)
            {
                lastError = string.Format((IFormatProvider)CultureInfo.CurrentCulture, SR.ErrorWithPosition, e.LineNumber, e.LinePosition, e.Exception.Message);
				ServiceManager.Messages.ShowError(null, lastError);
                e.DialogResult = ErrorAction.Abort;
            }
            else
            {
                // IgnoreAll from Restore or from an earlier answer latches the flag for the rest
                // of the run.
                this.ignoreAll |= (e.DialogResult == ErrorAction.IgnoreAll);
                if (this.ignoreAll)
                {
                    e.DialogResult = ErrorAction.IgnoreAll;
                }
                else
                {
                    // The line and position are included only when the position is positive.
                    string message = e.LinePosition > 0
                        ? string.Format((IFormatProvider)CultureInfo.CurrentCulture, DbErrorsRes.AskIgnoreErrorWithPosition, e.Exception.Message, e.LineNumber, e.LinePosition)
                        : string.Format((IFormatProvider)CultureInfo.CurrentCulture, DbErrorsRes.AskIgnoreError, e.Exception.Message);

                    IDbObject notValidObj = e.DbObjects != null && e.DbObjects.Length == 1 ? e.DbObjects[0] : null;
                    e.DialogResult = this.AskUserAction(e.Exception.Message, notValidObj, message, this.ignoreAll, this.allowRetry);
                    // An abort chosen by the user becomes the last error, with position when
                    // known, so the run ends as failed.
                    if (e.DialogResult == ErrorAction.Abort)
                        this.lastError = e.LinePosition > 0 ? string.Format((IFormatProvider)CultureInfo.CurrentCulture, SR.ErrorWithPosition, e.LineNumber, e.LinePosition, e.Exception.Message) : string.Format((IFormatProvider)CultureInfo.CurrentCulture, DbErrorsRes.ErrorGeneral, e.Exception.Message);
                    else if (e.DialogResult == ErrorAction.IgnoreAll)
                        this.ignoreAll = true;
                }
            }
        }

        // Refresh connection
        private void OnCompleted(object sender, EventArgs e)
        {
            if (ServiceManager.Container.IsRegistered<IExplorerService>())
            {
                var explorer = ServiceManager.Container.Resolve<IExplorerService>();
                IHierarchy dtgHierarchy = explorer.GetHierarchy(ConnectionSupport);
                if (dtgHierarchy != null)
                {
                    foreach (IDataConnection dataConnection in ServiceManager.GetService<IDataConnectionService>().GetConnections())
                    {
                        // Matching is by connection name; the loop stops at the first match
                        // whether or not a node is found.
                        if (dataConnection.Name == ConnectionSupport.DataConnection.Name)
                        {
                            INode connectionNode = explorer.HierarchyWindow.FindNode(dataConnection);
                            if (connectionNode != null)
                                connectionNode.ParentHierarchy.StartRefresh(connectionNode);
                            return;
                        }
                    }
                }
            }
        }

        private void OnDone(object sender, AsyncOperationEventArgs e)
        {
            // Handlers are detached first, so Restore sends no more events to the wizard after it
            // reports done.
            if (restore != null)
                SubscribeRestoreEvents(false);
            // Errors take precedence over cancellation: a run with any error is marked failed, and
            // only an error-free run that was aborted or cancelled is marked canceled.
            if (!string.IsNullOrEmpty(this.lastError) || this.errorsCount > 0)
                this.wizardResult.State |= WizardResultState.Failed;
            else if (this.Aborted || ((IAsyncOperation)sender).CancelRequested)
                this.wizardResult.State |= WizardResultState.Canceled;
            this.OutputMessage(false);
            // Output is closed before the base wizard is told that execution is done.
            base.OnExecutionDone(new WizardExecutionDoneEventArgs());
        }
    }
}
