/*
 * Base for SQL Server wizards that run one generated script against the server (the restore wizard
 * derives from it). Subclasses supply the script generator, page texts, abort question and header
 * message. DoExecuteInternal hands the generated script to an ActionScriptExecutor, whose Started,
 * Info and Executed events drive progress reports and build the finish text. Info messages are
 * sorted into errors, percentage progress or summary lines. Executed then sets the result state
 * and closes the finish message, and SetResultMessages later copies that into wizardResult.
 * ExecuteAgain clears the collected messages and error count before a rerun.
 */
using DevExpress.Utils.Menu;
using Devart.SytaTor.SqlServer;
using Devart.SytaTor.SqlServer.DatabaseManagement;
using Devart.Shell;
using Devart.Shell.Wizards;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Devart.SytaTor.Wizards.SqlServer
{
    internal abstract class SqlBackupRestoreWizardBase : SytaTorWizard
    {
        /// <summary>
        /// One executor per wizard instance; its three event handlers are attached once, in the
        /// constructor.
        /// </summary>
        private readonly ActionScriptExecutor actionExecutor;
        /// <summary>
        /// finishMessage collects error lines and the closing count line. finishMessageSummary
        /// collects the other, non-percentage info lines, which are added to finishMessage only
        /// when the run ends with a Normal state.
        /// </summary>
        private readonly StringBuilder finishMessage = new StringBuilder();
        private readonly StringBuilder finishMessageSummary = new StringBuilder();
        /// <summary>
        /// Counts the calls to AddErrorMessage. Any nonzero value turns the final state into
        /// Failed.
        /// </summary>
        private int errorsCount;
        public SqlBackupRestoreWizardBase(IIocContainer container)
            : base(container)
        {
            this.actionExecutor = new ActionScriptExecutor(base.Container);
            this.actionExecutor.Started += new EventHandler<EventArgs<IScriptGenerator>>(this.actionExecutor_Started);
            this.actionExecutor.Executed += new EventHandler<EventArgs<MultiActionResult>>(this.actionExecutor_Executed);
            this.actionExecutor.Info += new EventHandler<EventArgs<ActionScriptExecutorInfo>>(this.actionExecutor_Info);
            InitMinimalSize();
            base.IsModal = false;
        }
        public override void ExecuteAgain()
        {
            // Setting Length to 0 empties each builder in place. Without this reset, a rerun would
            // add to the previous run's text, and old errors would still force a Failed state.
            this.finishMessage.Length = 0;
            this.finishMessageSummary.Length = 0;
            this.errorsCount = 0;
            base.ExecuteAgain();
        }

        protected override bool IsPageValid(string pageId)
        {
            // Every page check marks the wizard as modified, so Abort asks for confirmation once
            // any page has been validated, even before execution.
            base.SetModified();
            return base.IsPageValid(pageId);
        }

        protected override bool AllowShowAll
        {
            get
            {
                return true;
            }
        }

        protected override bool AllowNavigation
        {
            get
            {
                return true;
            }
        }
        public override bool AllowPreview
        {
            get
            {
                return true;
            }
        }

        protected override bool IsAsynchronous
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

        public override bool Sizable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Reads the screen DPI from a desktop Graphics object, asks the virtual
        /// GetMinimalSizeCorrection for a base value, then widens it by 15 for a Russian UI. For
        /// example, 96 dpi with Russian gives (75, 20) here.
        /// </summary>
        protected void InitMinimalSize()
        {
            using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                double dpi = graphics.DpiX;
                base.MinimalSizeCorrection = GetMinimalSizeCorrection((float)dpi);
            }
            if (ServiceManager.Shell.LocaleInfo.TwoLetterISOLanguageName.Equals("ru", StringComparison.InvariantCultureIgnoreCase))
            {
                base.MinimalSizeCorrection = new Point(base.MinimalSizeCorrection.X + 15, base.MinimalSizeCorrection.Y);
            }
        }

        /// <summary>
        /// At or below 96 dpi the correction is (60, 20); above that, for example at 120 dpi, it is
        /// (285, 175).
        /// </summary>
        protected virtual Point GetMinimalSizeCorrection(float dpi)
        {
            if (dpi <= 96f)
            {
                return new Point(60, 20);
            }
            return new Point(285, 175);
        }

        public override object GetProperty(string propertyName)
        {
            switch (propertyName)
            {
                case "RepeatTextVisible":
                    return true;
                case "RepeatText":
                    {
                        // A wizard named RestoreDatabaseWizard breaks out of the switch and gets
                        // the restore text below. Any other name gets the backup text.
                        if (!(base.Name == "RestoreDatabaseWizard"))
                        {
                            return MsSqlSR.BackupDatabaseFinishPage_BackupAgainText;
                        }
                        break;
                    }
                default:
                    return base.GetProperty(propertyName);
            }
            return MsSqlSR.RestoreDatabaseFinishPage_RestoreAgainText;
        }

        /// <summary>
        /// Must accept the same two names that GetProperty answers, so callers that check support
        /// first can read them.
        /// </summary>
        public override bool IsPropertySupported(string propertyName)
        {
            if (!(propertyName == "RepeatTextVisible") && !(propertyName == "RepeatText"))
            {
                return base.IsPropertySupported(propertyName);
            }
            return true;
        }

        protected override UISequenceSteps GetUISequenceStep(string pageId)
        {
            if (!(pageId == "PageProgress"))
            {
                return base.GetUISequenceStep(pageId);
            }
            return UISequenceSteps.NonCountablePage;
        }
        /// <summary>
        /// With immediate execution, moving forward may only land on the progress page. Without it,
        /// every forward candidate is allowed and the base is not asked. Backward moves are left to
        /// the base.
        /// </summary>
        protected override bool CanShowPage(bool forward, string currentPageId, string candidateId)
        {
            if (forward)
            {
                return !base.ImmediateExecution || candidateId == "PageProgress";
            }
            return base.CanShowPage(forward, currentPageId, candidateId);
        }

        protected override WizardForm CreateWizardForm()
        {
            SytaTorWizardForm result = (SytaTorWizardForm)base.CreateWizardForm();
            result.ScriptChangesButtonPopupMenu = this.CreateScriptChangesPopupMenu();
            return result;
        }

        private DXPopupMenu CreateScriptChangesPopupMenu()
        {
            DXPopupMenu dxpopupMenu = new DXPopupMenu();
            dxpopupMenu.Items.Add(new DXMenuItem(CommonServicesSR.ScriptChangesToQueryCmdText, delegate(object s, EventArgs e)
            {
                // Saving the current page's state first makes the previewed or copied script
                // reflect edits that have not been committed yet.
                base.CurrentPage.SaveState();
                base.Preview();
            }, ServiceManager.Images.GetImage(1116)));
            dxpopupMenu.Items.Add(new DXMenuItem(CommonServicesSR.ScriptChangesToClipboardCmdText, delegate(object s, EventArgs e)
            {
                base.CurrentPage.SaveState();
                Clipboard.SetText(this.GetScriptChanges());
            }, ServiceManager.Images.GetImage(1115)));
            return dxpopupMenu;
        }
        /// <summary>
        /// Subclasses register their own pages and then call this method, so progress and finish
        /// become the last two pages.
        /// </summary>
        protected override void RegisterPages()
        {
            RegisterPage(typeof(ProgressPage), "PageProgress", this.ProgressPageCaption, this.ProgressPageDescription, this.ProgressPageHelpKeyword);
            RegisterPage(typeof(FinishPage), "PageFinish", this.FinishPageCaption, this.FinishPageDescription, this.FinishPageHelpKeyword);
        }

        /// <summary>
        /// Results come back only through the executor's events. Progress is reset to 0 here before
        /// the Started handler reports again.
        /// </summary>
        protected override void DoExecuteInternal()
        {
            this.OnProgress(0, MsSqlSR.BackupWizardPreparing);
            IScriptGenerator script = this.CreateScriptGenerator();
            this.actionExecutor.Execute(new IScriptGenerator[]
            {
                script
            }, base.ConnectionSupport);
        }

        /// <summary>
        /// Builds a fresh generator on each call, as DoExecuteInternal does, so preview and
        /// execution both use the settings as they are at call time.
        /// </summary>
        protected override string GetScriptChanges()
        {
            return CreateScriptGenerator().Generate(base.ConnectionSupport.ServerInformation);
        }

        protected abstract IScriptGenerator CreateScriptGenerator();

        protected abstract string ProgressPageCaption
        {
            get;
        }
        protected abstract string ProgressPageDescription
        {
            get;
        }
        protected abstract string ProgressPageHelpKeyword
        {
            get;
        }
        protected abstract string FinishPageCaption
        {
            get;
        }
        protected abstract string FinishPageDescription
        {
            get;
        }
        protected abstract string FinishPageHelpKeyword
        {
            get;
        }

        /// <summary>
        /// GetHeaderMessage reads wizardResult.State, so the state must already be set by
        /// OnBackupOperationDone before this runs.
        /// </summary>
        protected override void SetResultMessages()
        {
            this.wizardResult.Summary = this.GetHeaderMessage();
            this.wizardResult.Description = this.finishMessage.ToString();
        }
        protected abstract string AbortQuestion
        {
            get;
        }
        public override void Abort()
        {
            // Asks only while execution is under way on the progress page, or once the wizard is
            // modified. If the question is declined, nothing is aborted.
            if ((base.ExecutionStarted && base.CurrentPageId == "PageProgress") || base.Modified)
            {
                if (ServiceManager.Messages.AskQuestion(base.Window, this.AbortQuestion))
                {
                    // Cancel is only called while the executor is running. An idle wizard goes
                    // straight to the base Abort.
                    if (this.actionExecutor.IsRunning)
                    {
                        this.actionExecutor.Cancel();
                    }
                    base.Abort();
                }
            }
            else
            {
                base.Abort();
            }
        }

        protected abstract string GetHeaderMessage();
        /// <summary>
        /// ISynchronizeInvoke.Invoke runs the base OnProgress on the thread that owns
        /// ServiceManager.AsyncOperations.Target and waits until it finishes.
        /// </summary>
        private void OnProgress(int progress, string message)
        {
            WizardProgressEventArgs args = new WizardProgressEventArgs(progress, message);
            ((ISynchronizeInvoke)ServiceManager.AsyncOperations.Target).Invoke(new MethodInvoker(delegate
            {
                base.OnProgress(args);
            }), null);
        }

        private void AddErrorMessage(string message)
        {
            this.errorsCount++;
            this.finishMessage.AppendLine(message);
        }

        private void OnBackupOperationDone(bool canceled)
        {
            if (canceled)
            {
                // A canceled run carries both flags, which is why subclasses must test Canceled
                // before Failed.
                this.wizardResult.State = (WizardResultState.Canceled | WizardResultState.Failed);
            }
            else if (this.errorsCount != 0)
            {
                this.wizardResult.State = WizardResultState.Failed;
            }
            else
            {
                this.wizardResult.State = WizardResultState.Normal;
            }
            // Summary lines are added only on a clean run. The count line is always added last;
            // for example, two errors give the message formatted with 2.
            if (this.wizardResult.State == WizardResultState.Normal && this.finishMessageSummary.Length > 0)
            {
                this.finishMessage.AppendLine(this.finishMessageSummary.ToString());
            }
            this.finishMessage.AppendLine(string.Format(MsSqlSR.BackupWizardFinishMessage, this.errorsCount));
        }

        private void actionExecutor_Started(object sender, EventArgs<IScriptGenerator> e)
        {
            this.OnProgress(0, MsSqlSR.BackupWizardExecuting);
        }

        private void actionExecutor_Executed(object sender, EventArgs<MultiActionResult> e)
        {
            // The exception is counted before OnBackupOperationDone runs, so a failing script ends
            // with a Failed state instead of Normal.
            if (e.Value.Exception != null)
            {
                this.AddErrorMessage(e.Value.Exception.Message);
            }
            this.OnBackupOperationDone(false);
            base.OnExecutionDone(new WizardExecutionDoneEventArgs());
        }

        private void actionExecutor_Info(object sender, EventArgs<ActionScriptExecutorInfo> e)
        {
            if (string.IsNullOrEmpty(e.Value.Message))
            {
                return;
            }
            if (e.Value.IsError)
            {
                this.AddErrorMessage(e.Value.Message);
                return;
            }
            // Looks for one to three digits at the start, followed by whitespace. "45 percent
            // processed." reports 45 as progress. "250 pages" matches but is above 100, so it goes
            // to the summary instead, and so does any message that does not start with digits.
            Regex regex = new Regex("^[0-9]{1,3}\\s");
            Match match = regex.Match(e.Value.Message);
            if (match.Success)
            {
                // Group 0 includes the trailing whitespace character, hence the Trim. With at most
                // three digits, Parse cannot overflow.
                int percent = int.Parse(match.Groups[0].Value.Trim());
                if (percent >= 0 && percent <= 100)
                {
                    this.OnProgress(percent, MsSqlSR.BackupWizardExecuting);
                    return;
                }
            }
            this.finishMessageSummary.AppendLine(e.Value.Message);
        }
    }

}
