/*
 * Runs a database script, built by a subclass, as an asynchronous wizard with progress and finish
 * pages. DoExecuteInternal gets a script generator from the subclass and hands it to an
 * ActionScriptExecutor, whose Started, Info and Executed events drive the progress display and the
 * final result. Info messages are sorted into errors, percentages and other text. Executed then
 * sets the result state from the error count and builds the report that SetResultMessages
 * publishes. ExecuteAgain clears that shared report state, and Abort asks for confirmation once
 * work has started or pages were changed.
 */
namespace sytaTor.SqlServer.DatabaseManagement.RestoreDatabase
{
    using System;
    using System.Text;
    using Devart.SytaTor.DbObjects.SqlServer;
    using Devart.SytaTor;
    using Devart.Shell;
    using Devart.Shell.Wizards;
    using DevExpress.Utils.Menu;
    using Devart.SytaTor.SqlServer.DatabaseManagement;
    using Devart.SytaTor.SqlServer;

    internal abstract class RestoreWizard : Devart.SytaTor.Wizards.SytaTorWizard
    {
        /// <summary>
        /// Holds the error lines and the closing summary line; user messages are merged in only on
        /// success.
        /// </summary>
        private StringBuilder _reportInfoBuilder = new StringBuilder();
        /// <summary>
        /// Collects non-error messages that are not percentages.
        /// </summary>
        private StringBuilder _userDefinedMessageBuilder = new StringBuilder();

        private ActionScriptExecutor _actionScriptExecutor;

        /// <summary>
        /// The executor is created and its events are subscribed once per wizard, so repeated runs
        /// reuse the same handlers.
        /// </summary>
        public RestoreWizard(IIocContainer container) : base(container)
        {
            _actionScriptExecutor = new ActionScriptExecutor(Container);
            _actionScriptExecutor.Started += new EventHandler<Devart.Shell.EventArgs<IScriptGenerator>>(ActionScriptExecutor_Started);
            _actionScriptExecutor.Executed += new EventHandler<Devart.Shell.EventArgs<MultiActionResult>>(ActionScriptExecutor_Executed);
            _actionScriptExecutor.Info += new EventHandler<Devart.Shell.EventArgs<ActionScriptExecutorInfo>>(ActionScriptExecutor_Info);
            CorrectMinimalSize();
            IsModal = false;
        }

        /// <summary>
        /// Example: at 120 DPI with a Russian UI culture the correction is (285 + 15, 175) = (300,
        /// 175); at 96 DPI with any other culture it stays (60, 20).
        /// </summary>
        protected void CorrectMinimalSize()
        {
            // FromHwnd(IntPtr.Zero) gives a Graphics for the screen, used only to read its
            // horizontal DPI; the using block releases it.
            using (var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                MinimalSizeCorrection = GetMinimalSizeCorrection(graphics.DpiX);
            }
            if (ServiceManager.Shell.Culture.TwoLetterISOLanguageName.Equals("ru", StringComparison.InvariantCultureIgnoreCase))
                MinimalSizeCorrection = new System.Drawing.Point(MinimalSizeCorrection.X + 15, MinimalSizeCorrection.Y);
        }

        /// <summary>
        /// Only a DPI strictly above 96 gets the larger correction; subclasses can override both
        /// values.
        /// </summary>
        protected virtual System.Drawing.Point GetMinimalSizeCorrection(float dpi)
        {
            return (dpi > 96) ? new System.Drawing.Point(285, 175) : new System.Drawing.Point(60, 20);
        }

        protected abstract string ProgressPageCaption { get; }
        protected abstract string ProgressPageDescription { get; }
        protected abstract string ProgressPageHelpKeyword { get; }

        protected abstract string FinishPageCaption { get; }
        protected abstract string FinishPageDescription { get; }
        protected abstract string FinishPageHelpKeyword { get; }

        protected abstract string AbortQuestion { get; }

        protected abstract string GetHeaderMessage();

        public override object GetProperty(string property)
        {
            switch (property)
            {
                case "RepeatTextVisible":
                    return true;
                case "RepeatText":
                    // The repeat caption depends on the wizard's Name: the restore text for
                    // "RestoreDatabaseWizard", the backup text for any other name.
                    if (this.Name == "RestoreDatabaseWizard")
                        return MsSqlSR.RestoreDatabaseFinishPage_RestoreAgainText;
                    else
                        return MsSqlSR.BackupDatabaseFinishPage_BackupAgainText;
                default:
                    return base.GetProperty(property);
            }
        }

        public override bool IsPropertySupported(string property)
        {
            if (property == "RepeatTextVisible" || property == "RepeatText")
                return true;
            return base.IsPropertySupported(property);
        }

        protected override Devart.Shell.UISequenceSteps GetUISequenceStep(string pageID)
        {
            if (pageID == "PageProgress")
                return Devart.Shell.UISequenceSteps.Processing;
            return base.GetUISequenceStep(pageID);
        }

        /// <summary>
        /// Going forward with ImmediateExecution, only the progress page may be shown, so the pages
        /// in between are skipped. Without it, every forward page is allowed and the base class is
        /// not consulted. Going back defers to the base.
        /// </summary>
        protected override bool CanShowPage(bool forward, string pageID, string nextPageID)
        {
            if (forward)
                return !ImmediateExecution || nextPageID == "PageProgress";
            return base.CanShowPage(forward, pageID, nextPageID);
        }

        protected override Devart.Shell.Wizards.WizardForm CreateWizardForm()
        {
            var result = (Devart.SytaTor.Wizards.SytaTorWizardForm)base.CreateWizardForm();
            result.ScriptChangesButtonPopupMenu = CreatePopupMenu();
            return result;
        }

        /// <summary>
        /// Both items save the current page's state before building the script, so the preview or
        /// clipboard text matches what has been entered so far.
        /// </summary>
        private DXPopupMenu CreatePopupMenu()
        {
            var result = new DXPopupMenu();
            result.Items.Add(new DXMenuItem(Devart.SytaTor.CommonServicesSR.ScriptChangesToQueryCmdText, new EventHandler((sender, e) =>
            {
                CurrentPage.SaveState();
                Preview();
            }), Devart.Shell.ServiceManager.Images.GetImage(1116)));
            result.Items.Add(new DXMenuItem(Devart.SytaTor.CommonServicesSR.ScriptChangesToClipboardCmdText, new EventHandler((sender, e) =>
            {
                CurrentPage.SaveState();
                System.Windows.Forms.Clipboard.SetText(GetScriptChanges());
            }), Devart.Shell.ServiceManager.Images.GetImage(1115)));
            return result;
        }

        /// <summary>
        /// Clears the report, the user messages and the error count, so a second run starts with an
        /// empty report and earlier errors cannot turn it into Failed.
        /// </summary>
        public override void ExecuteAgain()
        {           
            _reportInfoBuilder.Length = 0;
            _userDefinedMessageBuilder.Length = 0;
            _restoreErrorCount = 0;
            base.ExecuteAgain();
        }

        /// <summary>
        /// Each validation marks the wizard modified, which makes Abort ask for confirmation.
        /// </summary>
        protected override bool IsPageValid(string pageID)
        {
            SetModified();
            return base.IsPageValid(pageID);
        }

        public override bool AllowPreview { get { return true; } }
        protected override bool AllowShowAll { get { return true; } }
        protected override bool AllowNavigation { get { return true; } }
        protected override bool IsAsynchronous { get { return true; } }
        public override bool IsNavigationSupported { get { return true; } }
        public override bool Sizable { get { return true; } }

        #region Pages Registration

        protected override void RegisterPages()
        {
            RegisterPage(typeof(ProgressPage), "PageProgress", ProgressPageCaption, ProgressPageDescription,
                ProgressPageHelpKeyword);
            RegisterPage(typeof(FinishPage), "PageFinish", FinishPageCaption, FinishPageDescription, FinishPageHelpKeyword);
        }
        #endregion

        #region Backup Execution

        /// <summary>
        /// Invoke runs OnProgress synchronously on the thread that owns the async-operations
        /// target, and the caller waits until it returns.
        /// </summary>
        private void ReportProgress(int progress, string message)
        {
            ((System.ComponentModel.ISynchronizeInvoke)ServiceManager.AsyncOperations.Target).Invoke(new System.Windows.Forms.MethodInvoker(() =>
                OnProgress(new WizardProgressEventArgs(progress, message)))
            , null);
        }

        /// <summary>
        /// Progress is reset to 0 with a preparing message before the script is generated. Results
        /// come back through the executor events subscribed in the constructor.
        /// </summary>
        protected override void DoExecuteInternal()
        {
            ReportProgress(0, MsSqlSR.BackupWizardPreparing);

            var generator = CreateScriptGenerator();
            _actionScriptExecutor.Execute(new IScriptGenerator[] { generator }, this.ConnectionSupport);
        }

        protected abstract IScriptGenerator CreateScriptGenerator();

        /// <summary>
        /// Builds a fresh generator on each call, so the script reflects the wizard's state at that
        /// moment.
        /// </summary>
        protected override string GetScriptChanges()
        {
            return CreateScriptGenerator().Generate(ConnectionSupport.ServerInformation);
        }

        /// <summary>
        /// Counts the error lines added to the report; any non-zero count makes a non-aborted run
        /// Failed.
        /// </summary>
        int _restoreErrorCount = 0;

        private void AddToReport(string text)
        {
            _restoreErrorCount++;
            _reportInfoBuilder.AppendLine(text);
        }

        /// <summary>
        /// With abort the state is Canceled whatever the error count; otherwise it is Failed on any
        /// error, else Succeeded. User messages are added only on success, and the finish line with
        /// the error count is appended last in every case.
        /// </summary>
        private void MakeMessageAboutDone(bool abort)
        {
            if (abort)
                wizardResult.State = Devart.Shell.WizardResultState.Canceled;
            else
            {
                if (_restoreErrorCount > 0)
                    wizardResult.State = Devart.Shell.WizardResultState.Failed;
                else
                    wizardResult.State = Devart.Shell.WizardResultState.Succeeded;
            }

            if (wizardResult.State == Devart.Shell.WizardResultState.Succeeded && _userDefinedMessageBuilder.Length > 0)
                _reportInfoBuilder.AppendLine(_userDefinedMessageBuilder.ToString());

            _reportInfoBuilder.AppendLine(string.Format(MsSqlSR.BackupWizardFinishMessage, _restoreErrorCount));
        }

        protected override void SetResultMessages()
        {
            wizardResult.Summary = GetHeaderMessage();
            wizardResult.Description = _reportInfoBuilder.ToString();
        }

        private void ActionScriptExecutor_Started(object sender, EventArgs<IScriptGenerator> e)
        {
            ReportProgress(0, MsSqlSR.BackupWizardExecuting);
        }

        private void ActionScriptExecutor_Executed(object sender, EventArgs<MultiActionResult> e)
        {
            // An exception from the run counts as one more error before the result is computed and
            // execution is reported done.
            if (e.Value.Exception != null)
                AddToReport(e.Value.Exception.Message);

            MakeMessageAboutDone(false);
            OnExecutionDone(new WizardExecutionDoneEventArgs());
        }

        private void ActionScriptExecutor_Info(object sender, EventArgs<ActionScriptExecutorInfo> e)
        {
            if (!string.IsNullOrEmpty(e.Value.Message))
            {
                if (e.Value.IsError)
                    AddToReport(e.Value.Message);
                else
                {
                    // A message counts as progress when it starts with one to three digits
                    // followed by whitespace. Example: "45 percent processed" gives a progress
                    // report of 45. "250 pages" fails the 0 to 100 range and "1234 x" fails the
                    // pattern, so both are kept as user messages.
                    System.Text.RegularExpressions.Regex numberPattern = new System.Text.RegularExpressions.Regex(@"^[0-9]{1,3}\s");
                    var match = numberPattern.Match(e.Value.Message);
                    if (match.Success)
                    {
                        // Groups[0] is the whole match, including the trailing whitespace, hence
                        // Trim before parsing; at most three digits cannot overflow int.
                        int percent = int.Parse(match.Groups[0].Value.Trim());
                        if (percent >= 0 && percent <= 100)
                        {
                            ReportProgress(percent, MsSqlSR.BackupWizardExecuting);
                            return;
                        }
                    }
                    _userDefinedMessageBuilder.AppendLine(e.Value.Message);
                }
            }
        }

        public override void Abort()
        {
            // Confirmation is asked only when execution has started while on the progress page, or
            // when the wizard is modified. If the user declines, nothing is aborted. A running
            // executor is cancelled before the base abort.
            if (((ExecutionStarted && CurrentPageId == "PageProgress") || Modified))
            {
                if (Devart.Shell.ServiceManager.Messages.AskQuestion(Window, this.AbortQuestion))
                {
                    if (_actionScriptExecutor.IsRunning)
                    {
                        _actionScriptExecutor.Cancel();
                    }
                    base.Abort();
                }
            }
            else
            {
                base.Abort();
            }
        }

        #endregion
    }
}
