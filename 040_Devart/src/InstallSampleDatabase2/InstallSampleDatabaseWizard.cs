/*
 * Runs an asynchronous wizard that installs the test framework into the database named by
 * Database, over the wizard's ConnectionSupport. The wizard counts as valid only when a connection
 * exists, SupportResources accepts its server and Database is non-empty, and this one check gates
 * every page and execution. DoExecuteInternal relays ProgressTracker updates to the wizard's
 * progress, writes the outcome into wizardResult and then raises execution done. Three pages are
 * registered: target, progress and finish.
 */
using System;
using Devart.SytaTor;
using Devart.SytaTor.SqlServer;
using Devart.SytaTor.TestSupport.SqlServer;
using Devart.SytaTor.TestSupport.SqlServer.UI.Wizards.Pages;
using Devart.SytaTor.Utils;
using Devart.SytaTor.Wizards;
using Devart.Shell;
using Devart.Shell.Wizards;
using MetadataServices;
using ProgressReporting;
using SupportFiles;

namespace InstallSampleDatabase2
{
	internal class InstallSampleDatabaseWizard : SytaTorWizard
	{
		private string database;

		public string Database
		{
			get
			{
				return database;
			}
			set
			{
				database = value;
			}
		}

		protected override bool IsAsynchronous
		{
			get
			{
				return true;
			}
		}

		public InstallSampleDatabaseWizard()
		{
			base.Name = "InstallSampleDatabaseWizard";
			actionText = TestSupportSR.InstallTestFrameworkAction;
			// Going back is not allowed and the navigation buttons are hidden.
			allowBackOut = false;
			needsNavigationButtons = false;
			base.Provider = Constants.SqlProviderId;
			base.Caption = TestSupportSR.InstallSampleDatabaseCaption;
		}

		protected override async void DoExecuteInternal()
		{
			// Cancel is disabled for the whole run, and nothing in this method turns it back on.
			SetButtonsState(WizardButtons.Cancel, enabled: false);
			ProgressTracker progress = new ProgressTracker();
			progress.ProgressChanged += OnProgressChanged;
			// Progress must be subscribed before this call so that updates from the start of the
			// install reach the progress page.
			RepositoryResult rep = await ServiceManager.GetService<IRepositoryService>().InstallTestFramework(ConnectionSupport, Database, progress);
			// Each branch fills State, Summary and Description, so the finish page always gets a
			// complete result.
			if (rep.IsError)
			{
				wizardResult.State = WizardResultState.ExecutionFailded;
				wizardResult.Summary = TestSupportSR.InstallSampleDatabaseFailed;
				wizardResult.Description = rep.ErrorText;
			}
			else
			{
				wizardResult.State = WizardResultState.Success;
				wizardResult.Summary = TestSupportSR.SampleDatabaseInstalled;
				// Database is the only format argument given to the success description.
				wizardResult.Description = string.Format(TestSupportSR.SampleDatabaseInstalledDescription, Database);
			}
			// This is raised only after wizardResult is filled, so listeners read the final
			// outcome.
			OnExecutionDone(new WizardExecutionDoneEventArgs());
		}

		protected override UISequenceSteps GetUISequenceStep(string pageName)
		{
			// The target page maps to the Data step and the progress page to Preview; other pages,
			// such as FinishPage, use the base mapping.
			switch (pageName)
			{
			case "TargetPage":
				return UISequenceSteps.Data;
			case "ProgressPage":
				return UISequenceSteps.Preview;
			default:
				return base.GetUISequenceStep(pageName);
			}
		}

		protected override bool CanShowPage(bool forward, string currentPage, string nextPage)
		{
			// Navigation is never blocked here; pages are gated through IsPageValid instead.
			return true;
		}

		protected override bool IsPageValid(string pageName)
		{
			// Every page shares the whole-wizard check: with a supported server and Database set
			// to "", the target page is invalid.
			return IsWizardValid();
		}

		protected override bool IsWizardValid()
		{
			if (ConnectionSupport != null && SupportResources.IsSupportedServer(ConnectionSupport))
			{
				return !string.IsNullOrEmpty(Database);
			}
			return false;
		}

		protected override bool CanExecuteNow()
		{
			return IsWizardValid();
		}

		protected override void RegisterPages()
		{
			RegisterPage(typeof(InstallSampleDatabaseTargetPage), "TargetPage", TestSupportSR.InstallSampleDatabaseCaption, TestSupportSR.InstallSampleDatabaseDescription, DbHelpKeywords.InstallSampleDatabaseTargetPage);
			RegisterPage(typeof(ProgressPage), "ProgressPage", TestSupportSR.InstallSampleDatabaseProgress, TestSupportSR.InstallSampleDatabaseProgressDescription, DbHelpKeywords.InstallSampleDatabaseProgressPage);
			RegisterPage(typeof(FinishPage), "FinishPage", TestSupportSR.InstallSampleDatabase, string.Empty, DbHelpKeywords.InstallSampleDatabaseFinishPage);
		}

		private void OnProgressChanged(object sender, Devart.SytaTor.ProgressEventArgs e)
		{
			// Passes the tracker's progress value and data on as wizard progress for the progress
			// page.
			OnProgress(new WizardProgressEventArgs((int)e.Progress, (string)e.Data));
		}
	}
}
