/*
 * Runs a wizard that installs a test framework script into a chosen SQL Server database.
 * RunInstall builds the wizard with a connection and database name, and each of those setters
 * re-evaluates the Forward button through HasRequiredInputs; it then executes the wizard. All
 * page, wizard and execution validity checks defer to that same method. DoExecuteInternal runs the
 * repository service's script asynchronously, relays its progress to the wizard, and writes the
 * outcome into wizardResult before signalling completion.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;
using DatabaseWizardPages;
using Devart.SytaTor;
using Devart.SytaTor.Controls;
using Devart.SytaTor.SqlServer;
using Devart.SytaTor.TestSupport;
using Devart.SytaTor.TestSupport.SqlServer;
using Devart.SytaTor.Utils;
using Devart.SytaTor.Wizards;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Wizards;
using MetadataServices;
using ProgressReporting;
using SupportFiles;

namespace InstallTestFramework.Wizards
{
    internal class InstallTestFrameworkWizard : SytaTorWizard
    {
        #region Private Fields

        private readonly IRepositoryService _testSupportRepository;
        private string _database;

        #endregion

        #region Constructors

        /// <summary>
        /// Private, so instances are created only through RunInstall; the repository service is
        /// fetched once here and returned by GetTestSupportService.
        /// </summary>
        private InstallTestFrameworkWizard()
        {
            Name = "InstallTestFrameworkWizard";

            _testSupportRepository = ServiceManager.GetService<IRepositoryService>();

            actionText = TestSupportSR.InstallTestFrameworkAction;
            allowBackOut = false;
            needsNavigationButtons = false;

            Provider = Devart.Shell.Constants.SqlProviderId;
            Caption = TestSupportSR.InstallTestFrameworkCaption;
            HeaderImage = Devart.Shell.Utils.MiscUtils.GetImage(GetType().Assembly, "InstallFramework.png");
        }

        #endregion

        #region Public Properties

        public override IDataConnectionSupport ConnectionSupport
        {
            get { return base.ConnectionSupport; }
            // Unlike Database, this setter updates the Forward button on every assignment, even
            // when the value is unchanged.
            set
            {
                base.ConnectionSupport = value;
                SetButtonsState(WizardButtons.Forward, HasRequiredInputs());
            }
        }

        internal string Database
        {
            get { return _database; }
            set
            {
                // Assigning the same value again skips the button update.
                if (value != _database)
                {
                    _database = value;
                    SetButtonsState(WizardButtons.Forward, HasRequiredInputs());
                }
            }
        }

        #endregion

        #region Public Method
        
        /// <summary>
        /// The null check comes first, so IsSupportedServer is never called without a connection;
        /// an empty or null Database, such as "", yields false and disables Forward.
        /// </summary>
        public bool HasRequiredInputs()
        {
            return ConnectionSupport != null && SupportResources.IsSupportedServer(ConnectionSupport) && !string.IsNullOrEmpty(Database);
        }
        #endregion

        #region Internal Methods

        internal IRepositoryService GetTestSupportService()
        {
            return _testSupportRepository;
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Reports asynchronous execution, matching DoExecuteInternal being async void: it returns
        /// to its caller at the first await and signals the end through OnExecutionDone.
        /// </summary>
        protected override bool IsAsynchronous
        {
            get { return true; }
        }

        #endregion

        #region Private Methods

        private void sqlScript_OnProgress(object sender, ProgressEventArgs e)
        {
            // The tracker's progress is cast to int, and every update carries the same
            // installing-framework text.
            OnProgress(new WizardProgressEventArgs((int)e.Progress, TestSupportSR.InstallingTestFramework));
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// ValidateLaysense(0) runs only when the shell's product info implements ILaysenseInfo;
        /// the object initializer then runs the ConnectionSupport setter before the Database
        /// setter.
        /// </summary>
        public static WizardResult RunInstall(IDataConnectionSupport connectionSupport, string database)
        {
            ILaysenseInfo laysenseInfo = ServiceManager.Shell.ProductInfo as ILaysenseInfo;
            if (laysenseInfo != null)
                laysenseInfo.ValidateLaysense(0);

            var wizard = new InstallTestFrameworkWizard()
            {
                ConnectionSupport = connectionSupport,
                Database = database
            };

            return wizard.Execute();
        }

        #endregion

        #region Protected Methods

        protected override async void DoExecuteInternal()
        {
            var progressTracker = new ProgressTracker();
            progressTracker.ProgressChanged += sqlScript_OnProgress;

            bool isError = false;
            string description = TestSupportSR.InstallTestFrameworkFailedDescription;

            try
            {
                // Cancel stays disabled while the script runs; finally turns it back on whether
                // the script succeeds, reports an error or throws.
                SetButtonsState(WizardButtons.Cancel, false);

                RepositoryResult result = await GetTestSupportService().ExecuteScript(ConnectionSupport, Database, progressTracker);

                // A DbException, or an error with no exception, becomes the shown description:
                // ErrorText first, then the exception message, else the default failure text. Any
                // other exception is rethrown into the catch below, so it is traced and handled
                // while the description keeps the default text.
                if ((isError = result.IsError))
                {
                    if (result.Exception is DbException || result.Exception == null)
                        description = !string.IsNullOrEmpty(result.ErrorText)
                            ? result.ErrorText
                            : result.Exception != null ? result.Exception.Message : description;
                    else
                        throw result.Exception;
                }
            }
            catch (Exception ex)
            {
                // isError is set here because the exception may come from ExecuteScript itself,
                // before the assignment from result.IsError has run.
                isError = true;
                ServiceManager.TraceException(this, ex);
                ServiceManager.HandleException(this, ex);
            }
            finally
            {
                SetButtonsState(WizardButtons.Cancel, true);
            }

            // The result is filled after finally, so every path, including a caught exception,
            // produces one state, summary and description; the success text embeds
            // SupportResources.FrameworkVersion.
            if (isError)
            {
                wizardResult.State = WizardResultState.Error;
                wizardResult.Summary = TestSupportSR.InstallTestFrameworkFailed;
                wizardResult.Description = description;
            }
            else
            {
                wizardResult.State = WizardResultState.Succeeded;
                wizardResult.Summary = TestSupportSR.InstallTestFrameworkSucceded;
                wizardResult.Description = string.Format(TestSupportSR.InstallTestFrameworkDescription, SupportResources.FrameworkVersion);
            }

            // Completion is raised last, after wizardResult has been filled.
            OnExecutionDone(new WizardExecutionDoneEventArgs());
        }
        #endregion

        #region Overriding

        /// <summary>
        /// Page changes are not blocked here; readiness is expressed through the three validity
        /// overrides below.
        /// </summary>
        protected override bool CanShowPage(bool next, string pageName, string nextPageName)
        {
            return true;
        }

        protected override bool IsPageValid(string name)
        {
            return HasRequiredInputs();
        }

        protected override bool IsWizardValid()
        {
            return HasRequiredInputs();
        }

        protected override bool CanExecuteNow()
        {
            return HasRequiredInputs();
        }

        /// <summary>
        /// These names must match those given in RegisterPages; FinishPage and any other name fall
        /// back to the base mapping.
        /// </summary>
        protected override UISequenceSteps GetUISequenceStep(string pageName)
        {
            if (pageName == "TargetPage")
                return UISequenceSteps.WorkingPage;
            if (pageName == "ProgressPage")
                return UISequenceSteps.ResultsPage;

            return base.GetUISequenceStep(pageName);
        }

        /// <summary>
        /// The target page uses FrameworkCheckPage, and each page gets its own help keyword; the
        /// finish page has an empty description.
        /// </summary>
        protected override void RegisterPages()
        {
            RegisterPage(typeof(FrameworkCheckPage), "TargetPage", TestSupportSR.TargetPage, TestSupportSR.TargetPageDescription, DbHelpKeywords.InstallTestFrameworkTargetPage);
            RegisterPage(typeof(ProgressPage), "ProgressPage", TestSupportSR.InstallProgressPage, TestSupportSR.InstallProgressPageDescription, DbHelpKeywords.InstallTestFrameworkProgressPage);
            RegisterPage(typeof(FinishPage), "FinishPage", TestSupportSR.InstallTestFrameworkCaption, string.Empty, DbHelpKeywords.InstallTestFrameworkFinishPage);
        }

        #endregion
    }
}
