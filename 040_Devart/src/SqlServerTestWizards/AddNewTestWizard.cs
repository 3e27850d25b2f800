/*
 * Adds a new test procedure to a test class in a SQL Server database, first making sure a
 * supported test framework is installed there. ShowAddTestWizard builds and runs the wizard, and
 * DoExecuteInternal does the work. It loads the installed framework, asks whether to install or
 * update it when needed, and runs the install script. It then creates the class schema when it is
 * absent and finally creates the test. Each step records its outcome in the shared wizardResult
 * and ends execution through OnExecutionDone. After a successful finish, OnExecutedSuccesfully
 * opens the created procedure.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using DatabaseModels;
using Devart.SytaTor;
using Devart.SytaTor.Repository;
using Devart.SytaTor.SqlServer;
using Devart.SytaTor.TestSupport.SqlServer;
using Devart.SytaTor.TestSupport.SqlServer.UI.Wizards.Pages;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Wizards;
using MetadataServices;
using ProgressAggregation;
using SqlTestGeneration;
using SupportFiles;
using WizardBase;

namespace SqlServerTestWizards
{
    internal class AddNewTestWizard : ManagedWizardBase
    {
        /// <summary>
        /// Fetched once in the constructor; every database call in the wizard goes through this
        /// instance.
        /// </summary>
        private IRepositoryService _testRepository;

        private string _database;
        private string _testClassName;
        private string _testName;
        /// <summary>
        /// Kept after execution so OnExecutedSuccesfully can open the created object once the
        /// wizard has closed.
        /// </summary>
        private RepositoryResult<IDbObjectModel> _repositoryResult;

        /// <summary>
        /// Only the class name comes in; the test name stays null until SetTestName is called, so
        /// IsValidState is false until then.
        /// </summary>
        private AddNewTestWizard(IDataConnectionSupport conn, string database, string testClassName)
        {
            var _with1 = this;
            _with1.ConnectionSupport = conn;
            _with1.Database = database;
            _with1.SetObjectName(testClassName);

            _testRepository = ServiceManager.GetService<IRepositoryService>();

            _with1.Name = "AddNewTestWizard";
            _with1.allowBackOut = false;
            _with1.needsNavigationButtons = false;
            _with1.Provider = Constants.SqlProviderId;
            _with1.actionText = TestSupportSR.AddTestAction;
            _with1.Caption = TestSupportSR.AddNewTestCaption;

        }

        /// <summary>
        /// When the shell's product info does not implement ILaysenseInfo, the check is skipped.
        /// The created test is opened only when Execute reports a successful finish.
        /// </summary>
        static public void ShowAddTestWizard(IDataConnectionSupport conn, string database, string testClassName)
        {
            var shell = ServiceManager.Shell.ProductInfo as ILaysenseInfo;
            shell?.ValidateLaysense(0);

            AddNewTestWizard wizard = new AddNewTestWizard(conn, database, testClassName);
            if (wizard.Execute().State == WizardResultState.WizardFinishedSuccesfully)
            {
                wizard.OnExecutedSuccesfully();
            }
        }

        /// <summary>
        /// Shows a question box over the main window and returns the user's answer.
        /// </summary>
        private bool AskConfirmation(string question)
        {
            return ServiceManager.Messages.AskQuestion(ServiceManager.MainWindow, question);
        }

        /// <summary>
        /// Formats resource strings with the current culture for messages shown to the user.
        /// </summary>
        private string Format(string format, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }

        /// <summary>
        /// Does nothing on success, so callers must still check IsError. On error, the description
        /// prefers ErrorText, then the exception message, then the formatted default naming the
        /// test.
        /// </summary>
        private void CheckOperationResult(RepositoryResult operationResult)
        {
            if (operationResult.IsError)
            {
                wizardResult.State = WizardResultState.WizardFinishedWithError;
                wizardResult.Summary = TestSupportSR.CreateTestFailed;
                wizardResult.Description = !string.IsNullOrEmpty(operationResult.ErrorText) ? operationResult.ErrorText
                        : operationResult.Exception != null ? operationResult.Exception.Message : Format(TestSupportSR.CreateTestFailedDescription, GetTestName());

                base.OnExecutionDone(new WizardExecutionDoneEventArgs(operationResult.Exception, false));
            }
        }

        /// <summary>
        /// Compares schema names with the class name ignoring case, so "Tests" matches "tests".
        /// Returns true when the schema already exists or when the creation script succeeds.
        /// </summary>
        private async Task<bool> ValidateTestClassAndMethodNameAsync(IProgress progressTarget)
        {
            IList<IDbObjectModel> classes = await _testRepository.LoadSchemas(ConnectionSupport, Database);
            if (classes.FirstOrDefault(t => string.Equals(t.Name, GetObjectName(), StringComparison.OrdinalIgnoreCase)) == null)
            {
                RepositoryResult operationResult = await _testRepository.ExecuteScriptForDatabase(ConnectionSupport, Database, GetObjectName(), progressTarget);
                CheckOperationResult(operationResult);

                return !operationResult.IsError;
            }
            return true;
        }

        /// <summary>
        /// Declared async void, so the caller cannot await it or see its exceptions. That is why
        /// failures are caught here, shown to the user, and the wizard is offered again through
        /// ExecuteAgain.
        /// </summary>
        private async void AddNewTestAsync(IProgress progressTarget)
        {
            try
            {
                _repositoryResult = await _testRepository.CreateTestObject(ConnectionSupport, Database, GetObjectName(), GetTestName(), progressTarget);
                // On error this already ends execution with an error state, so only the success
                // branch below must finish the wizard.
                CheckOperationResult(_repositoryResult);

                if (!_repositoryResult.IsError)
                {
                    wizardResult.State = WizardResultState.WizardFinishedSuccesfully;
                    wizardResult.Summary = TestSupportSR.CreateTestSucceded;
                    wizardResult.Description = Format(TestSupportSR.CreateTestSuccededDescription, GetTestName());

                    // Whether the window closes depends on the form's close-on-finish setting.
                    this.OnExecutionDone(new WizardExecutionDoneEventArgs(null, this.GetWizardForm().IsCloseOnFinish()));
                }
            }
            catch (Exception ex)
            {
                ServiceManager.Messages.ShowError(this.Window, ex);
                ExecuteAgain();
            }
        }

        /// <summary>
        /// Does nothing unless a result exists, it is not an error and it carries an object. The
        /// open call is not awaited.
        /// </summary>
        private void OnExecutedSuccesfully()
        {
            if (_repositoryResult != null && !_repositoryResult.IsError && _repositoryResult.Value != null)
                TestSupportHelpers.OpenTestProcedureAsync(_repositoryResult.Value);
        }

        /// <summary>
        /// The steps run in order: framework check, optional install or update, schema check, test
        /// creation. Each failure path returns early after OnExecutionDone.
        /// </summary>
        protected override async void DoExecuteInternal()
        {
            OnExecutionBegun(EventArgs.Empty);
            try
            {
            OnProgress(new WizardProgressEventArgs(1, TestSupportSR.CheckFrameworkMessage));

            TestDatabaseModel installedFramework = await _testRepository.LoadDatabase(ConnectionSupport, Database);

            bool frameworkRequired = false;
            bool installTestFramework = false;

            // A null model means no framework is installed; an unsupported secondary version means
            // it needs an update. Either way the user decides.
            if (installedFramework == null)
            {
                frameworkRequired = true;
                installTestFramework = AskConfirmation(TestSupportSR.AskInstallFramework);
            }
            else if (!SupportResources.IsSupportedVersion(installedFramework.GetSecondaryVersion()))
            {
                frameworkRequired = true;
                installTestFramework = AskConfirmation(TestSupportSR.AskUpdateFramework);
            }

            // The child weights 0.6, 0.1 and 0.3 add up to 1 and split the overall progress among
            // the three stages.
            WeightedProgressTracker wizardPogressTarget = new WeightedProgressTracker();

            IProgress installTestFrameworkProgress = wizardPogressTarget.CreateChild(0.6, TestSupportSR.InstallTestFramework);
            IProgress addClassToModelProgress = wizardPogressTarget.CreateChild(0.1, TestSupportSR.CreatingTestClassMessage);
            IProgress addMethodToModelProgress = wizardPogressTarget.CreateChild(0.3, TestSupportSR.CreatingTestMessage);

            wizardPogressTarget.ProgressChanged += this.OnOperationProgress;

            // The framework is needed but the user declined, so execution ends without touching
            // wizardResult.
            if (frameworkRequired && !installTestFramework)
            {
                OnExecutionDone(new WizardExecutionDoneEventArgs(null, true));
                return;
            }
            else if (installTestFramework)
            {
                bool shouldUpdateSucceded = false;
                string errorMessage = TestSupportSR.InstallTestFrameworkFailedDescription;
                try
                {
                    // Finish is disabled while the script runs; the finally block turns it back on
                    // even when the script throws.
                    SetButtonsState(WizardButtons.FINISH, false);
                    RepositoryResult operationResult = await _testRepository.ExecuteScript(ConnectionSupport, Database, installTestFrameworkProgress);
                    // Despite its name, shouldUpdateSucceded is true when the install failed.
                    shouldUpdateSucceded = operationResult.IsError;
                    if (shouldUpdateSucceded)
                    {
                        // Only non-database exceptions are rethrown to the catch below. Database
                        // errors become the message text instead.
                        if (operationResult.Exception != null && !(operationResult.Exception is DbException))
                            throw operationResult.Exception;
                        string exceptionData = !string.IsNullOrEmpty(operationResult.ErrorText) ? operationResult.ErrorText
                                : operationResult.Exception != null ? operationResult.Exception.Message : errorMessage;
                        errorMessage = exceptionData;
                    }
                }
                catch (Exception ex)
                {
                    shouldUpdateSucceded = true;
                    ServiceManager.TraceException(this, ex);
                    ServiceManager.HandleException(this, ex);
                }
                finally
                {
                    SetButtonsState(WizardButtons.FINISH, true);
                }
                if (shouldUpdateSucceded)
                {
                    wizardResult.State = WizardResultState.WizardFinishedWithError;
                    wizardResult.Summary = TestSupportSR.InstallTestFrameworkFailed;
                    wizardResult.Description = errorMessage;
                    OnExecutionDone(new WizardExecutionDoneEventArgs());
                    return;
                }
                // An interim success state; the schema and test steps overwrite it if they run.
                wizardResult.State = WizardResultState.WizardFinishedSuccesfully;
                wizardResult.Description = wizardResult.Summary = TestSupportSR.InstallTestFrameworkSucceded;

                // AddNewTestAsync is not awaited, so this method returns before the test exists
                // and the test step reports its own outcome.
                if (await ValidateTestClassAndMethodNameAsync(addClassToModelProgress))
                    AddNewTestAsync(addMethodToModelProgress);
                return;
            }
            else if (await ValidateTestClassAndMethodNameAsync(addClassToModelProgress))
                AddNewTestAsync(addMethodToModelProgress);
            }
            catch (Exception ex)
            {
                // This catches failures from loading, installing and schema checks. Exceptions
                // inside AddNewTestAsync never reach here.
                ServiceManager.TraceException(this, ex);
                wizardResult.State = WizardResultState.WizardFinishedWithError;
                wizardResult.Summary = TestSupportSR.CreateTestFailed;
                wizardResult.Description = ex.Message;
                OnExecutionDone(new WizardExecutionDoneEventArgs(ex, false));
            }
        }

        protected override void RegisterPages()
        {
            // These page names must match the strings in GetUISequenceStep.
            this.RegisterPage(typeof(AddTestPage), "AddTestPage", TestSupportSR.AddTestPage, TestSupportSR.AddTestPageDescription, DbHelpKeywords.NewTestAddTestPage);
            this.RegisterPage(typeof(ProgressPage), "ProgressPage", TestSupportSR.AddTestProgressPage, TestSupportSR.AddTestProgressPageDescription, DbHelpKeywords.NewTestProgressPage);
            this.RegisterPage(typeof(FinishPage), "FinishPage", SR.FinishPage_Caption, DbStringsRes.FinishPage_Description, DbHelpKeywords.NewTestFinishPage);
        }

        /// <summary>
        /// Navigation is never blocked; validity is enforced through IsPageValid and CanExecuteNow
        /// instead.
        /// </summary>
        protected override bool CanShowPage(bool direction, string targetPage, string activePage)
        {
            return true;
        }

        protected override bool IsPageValid(string pageName)
        {
            return this.IsValidState();
        }

        protected override bool IsWizardValid()
        {
            return this.IsValidState();
        }

        protected override bool CanExecuteNow()
        {
            return this.IsValidState();
        }

        /// <summary>
        /// Unknown page names fall back to the base mapping.
        /// </summary>
        protected override UISequenceSteps GetUISequenceStep(string pageName)
        {
            switch (pageName)
            {
                case "AddTestPage":
                    return UISequenceSteps.Configuration;
                case "ProgressPage":
                    return UISequenceSteps.Execution;
                case "FinishPage":
                    return UISequenceSteps.Results;
            }
            return base.GetUISequenceStep(pageName);
        }

        /// <summary>
        /// Tells the base wizard that execution is asynchronous, so it waits for OnExecutionDone
        /// rather than treating DoExecuteInternal's return as completion.
        /// </summary>
        protected override bool IsAsynchronous
        {
            get { return true; }
        }

        /// <summary>
        /// Forwards tracker progress to the wizard; the cast truncates any fraction, and Data must
        /// be a string or null.
        /// </summary>
        private void OnOperationProgress(object sender, ProgressEventArgs e)
        {
            this.OnProgress(new WizardProgressEventArgs((int)e.Progress, (string)e.Data));
        }

        /// <summary>
        /// All five conditions must hold: connection present, supported server, and non-empty
        /// database, test name and class name. Page, wizard and execute checks all use this.
        /// </summary>
        public bool IsValidState()
        {
            return this.ConnectionSupport != null && SupportResources.IsSupportedServer(this.ConnectionSupport) && !string.IsNullOrEmpty(this.Database) 
                && !string.IsNullOrEmpty(GetTestName()) && !string.IsNullOrEmpty(GetObjectName());
        }

        public override bool Sizable
        {
            get { return true; }
        }

        internal string Database
        {
            get { return _database; }
            set { _database = value; }
        }

        internal string GetTestName()
        {
            return _testName;
        }

        internal void SetTestName(string value)
        {
            _testName = value;
        }

        /// <summary>
        /// The object name is the test class name given to the constructor.
        /// </summary>
        internal string GetObjectName()
        {
            return _testClassName;
        }

        internal void SetObjectName(string value)
        {
            _testClassName = value;
        }

        /// <summary>
        /// Returns the same repository instance the wizard itself uses.
        /// </summary>
        internal IRepositoryService GetTestService()
        {
            return _testRepository;
        }
    }
}
