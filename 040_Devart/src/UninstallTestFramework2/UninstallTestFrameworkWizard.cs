/*
 * Uninstalls the test framework from one database over a given connection, with no input pages.
 * The constructor stores the connection and database name and then starts execution at once. All
 * wizard buttons are disabled when the form loads. The asynchronous uninstall reports progress
 * under one fixed caption, and any thrown exception or error result becomes a failed wizardResult.
 * On success, the form's close-on-finish flag is passed along with execution done.
 */
using System;
using Devart.SytaTor;
using Devart.SytaTor.SqlServer;
using Devart.SytaTor.TestSupport.SqlServer;
using Devart.Shell;
using Devart.Shell.Wizards;
using MetadataServices;
using ProgressReporting;
using WizardBase;

namespace UninstallTestFramework2
{
	internal class UninstallTestFrameworkWizard : ManagedWizardBase
	{
		private IDataConnectionSupport connectionSupport;

		private string database;

		public UninstallTestFrameworkWizard(IDataConnectionSupport connectionSupport, string database)
		{
			this.connectionSupport = connectionSupport;
			this.database = database;
			base.Name = "UninstallTestFrameworkWizard";
			allowBackOut = false;
			needsNavigationButtons = false;
			base.Provider = Constants.SqlProviderId;
			actionText = TestSupportSR.UninstallTestFrameworkAction;
			base.Caption = TestSupportSR.UninstallTestFrameworkCaption;
			// This has to come after the fields are assigned, because DoExecuteInternal reads
			// connectionSupport and database.
			DoExecute();
		}

		protected override bool IsAsynchronous
		{
			get
			{
				return true;
			}
		}

		protected override WizardForm CreateWizardForm()
		{
			// The base class creates a FinishPageWizardForm; this override only adds the Load
			// handler.
			WizardForm form = base.CreateWizardForm();
			form.Load += OnWizardFormLoad;
			return form;
		}

		protected override bool CanExecuteNow()
		{
			// There is no validation, since the connection and database are fixed at construction.
			return true;
		}

		protected override async void DoExecuteInternal()
		{
			ProgressTracker repory = new ProgressTracker();
			repory.ProgressChanged += OnProgressChanged;
			IRepositoryService service = ServiceManager.GetService<IRepositoryService>();
			RepositoryResult rep;
			try
			{
				rep = await service.UninstallTestFramework(connectionSupport, database, repory);
			}
			catch (Exception ex)
			{
				wizardResult.Description = ex.Message;
				wizardResult.Summary = TestSupportSR.UninstallFailed;
				wizardResult.State = WizardResultState.ExecutionFailded;
				OnExecutionDone(new WizardExecutionDoneEventArgs());
				return;
			}
			if (rep.IsError)
			{
				wizardResult.Description = rep.ErrorText;
				wizardResult.Summary = TestSupportSR.UninstallFailed;
				wizardResult.State = WizardResultState.ExecutionFailded;
				OnExecutionDone(new WizardExecutionDoneEventArgs());
			}
			else
			{
				wizardResult.Summary = TestSupportSR.FrameworkUninstalled;
				wizardResult.State = WizardResultState.Success;
				// Only success passes the form's close-on-finish flag; failure paths use the
				// default event arguments.
				OnExecutionDone(new WizardExecutionDoneEventArgs(null, GetWizardForm().IsCloseOnFinish()));
			}
		}

		protected override UISequenceSteps GetUISequenceStep(string pageName)
		{
			switch (pageName)
			{
			case "ProgressPage":
				return UISequenceSteps.Preview;
			case "FinishPage":
				return UISequenceSteps.End;
			default:
				return base.GetUISequenceStep(pageName);
			}
		}

		protected override bool CanShowPage(bool forward, string currentPage, string nextPage)
		{
			return true;
		}

		protected override void RegisterPages()
		{
			RegisterPage(typeof(ProgressPage), "ProgressPage", TestSupportSR.UninstallingTestFramework, TestSupportSR.UninstallingTestFrameworkDescription, "HelpKeyword");
			RegisterPage(typeof(FinishPage), "FinishPage", Devart.SytaTor.SR.FinishPage_Caption, DbStringsRes.FinishPage_Description, "HelpKeyword");
		}

		private void OnWizardFormLoad(object sender, EventArgs e)
		{
			// Every button is disabled as soon as the form loads, so the user cannot interact
			// while the uninstall runs.
			SetButtonsState(WizardButtons.All, enabled: false);
		}

		private void OnProgressChanged(object sender, Devart.SytaTor.ProgressEventArgs e)
		{
			// The tracker's own message is ignored; the text is always UninstallingTestFramework.
			OnProgress(new WizardProgressEventArgs((int)e.Progress, TestSupportSR.UninstallingTestFramework));
		}
	}
}
