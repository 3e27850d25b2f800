/*
 * A wizard that installs a sample database on the connection in ConnectionSupport under the name
 * in Database. It registers target, progress and finish pages, and it counts as valid only while
 * the connection exists, answers a ping and a database name is set. Execution disables Cancel and
 * passes the installer service's progress to the wizard's progress event. It awaits the install,
 * fills wizardResult with either the error log or a success message, and raises OnExecutionDone.
 */
using System;
using System.Windows.Forms;

using Devart.SytaTor.Interfaces;
using Devart.SytaTor.SqlServer;
using Devart.SytaTor.Utils;
using Devart.SytaTor.Wizards;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.SytaTor.TestSupport.SqlServer.UI.Wizards.Pages;
using Devart.Shell.Wizards;

namespace SampleDatabaseWizards
{
    internal class SampleDatabaseWizard : SytaTorWizard
    {
        private string database;

        public SampleDatabaseWizard()
        {
            Name = "InstallSampleDatabaseWizard";
            actionText = TestSupportSR.InstallTestFrameworkAction;
            allowBackOut = false;
            needsNavigationButtons = false;
            Provider = Devart.Shell.Constants.SqlProviderId;
            Caption = TestSupportSR.InstallSampleDatabaseCaption;
        }

        public string Database
        {
            get { return database; }
            set { database = value; }
        }

        /// <summary>
        /// DoExecuteInternal hands control back to its caller at the await, so the end of the run
        /// is reported through OnExecutionDone rather than by the method returning.
        /// </summary>
        protected override bool IsAsynchronous
        {
            get { return true; }
        }

        protected async override void DoExecuteInternal()
        {
            SetButtonsState(WizardButtons.Cancel, false);
            var progressSink = new InstallProgressSink();
            // Each progress report from the installer goes through Dma_Progress to the wizard's
            // own progress event.
            progressSink.AddProgressHandler(new EventHandler<Devart.SytaTor.ProgressEventArgs>(Dma_Progress));
            var dma = ServiceManager.GetService<ISampleDatabaseInstaller>();
            InstallResult result = await dma.InstallSampleDatabase(ConnectionSupport, Database, progressSink);
            if (result.HasError())
            {
                wizardResult.State = WizardResultState.Error;
                wizardResult.Summary = TestSupportSR.InstallSampleDatabaseFailed;
                wizardResult.Description = result.GetLogString();
            }
            else
            {
                wizardResult.State = WizardResultState.Normal;
                wizardResult.Summary = TestSupportSR.SampleDatabaseInstalled;
                wizardResult.Description = string.Format(TestSupportSR.SampleDatabaseInstalledDescription, Database);
            }
            // Runs on both the error and success paths, after wizardResult has been filled in.
            OnExecutionDone(new WizardExecutionDoneEventArgs());
        }

        protected override UISequenceSteps GetUISequenceStep(string pageName)
        {
            switch (pageName)
            {
                case "TargetPage":
                    return UISequenceSteps.EnableNext;
                case "ProgressPage":
                    return UISequenceSteps.DisableCancel;
                default:
                    // Both named cases override the default step; any other page name, including
                    // FinishPage, falls back to the base behaviour.
                    return base.GetUISequenceStep(pageName);
            }
        }

        protected override bool CanShowPage(bool forward, string currentPageName, string nextPageName)
        {
            return true;
        }

        protected override bool IsPageValid(string pageName)
        {
            // Every page uses the same wizard-wide check, so no page can be valid while the
            // connection or database name is missing.
            return IsWizardValid();
        }

        protected override bool IsWizardValid()
        {
            // The null check comes first, so the ping is only attempted when a connection exists.
            return ConnectionSupport != null && 
                ConnectionValidator.PingGood(ConnectionSupport) &&
                !string.IsNullOrEmpty(Database);
        }

        protected override bool CanExecuteNow()
        {
            return IsWizardValid();
        }

        protected override void RegisterPages()
        {
            RegisterPage(typeof(InstallSampleDatabaseTargetPage), "TargetPage", TestSupportSR.InstallSampleDatabaseCaption, TestSupportSR.InstallSampleDatabaseDescription, DbHelpKeywords.InstallSampleDatabaseTargetPage);
            RegisterPage(typeof(ProgressPage), "ProgressPage", TestSupportSR.InstallSampleDatabaseProgress, TestSupportSR.InstallSampleDatabaseProgressDescription, DbHelpKeywords.InstallSampleDatabaseProgressPage);
            RegisterPage(typeof(FinishPage), "FinishPage", TestSupportSR.InstallSampleDatabaseCaption, string.Empty, DbHelpKeywords.InstallSampleDatabaseFinishPage);
        }

        private void Dma_Progress(object sender, Devart.SytaTor.ProgressEventArgs e)
        {
            // Progress is cast to Int32 and Data to string, so a Data value that isn't a string or
            // null throws here.
            base.OnProgress(new WizardProgressEventArgs((Int32)e.Progress, (string)e.Data));
        }
    }
}
