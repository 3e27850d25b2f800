/*
 * Wraps an options control as a wizard page. The constructor builds the control and fills it from
 * the wizard's transfer settings. On load, its view is docked into the page. Each state load
 * refills it, and saving the state calls its ApplySettings.
 */
using System;
using System.Windows.Forms;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
	internal class OptionsTransferPage : Shell.Wizards.WizardPage
	{
		private OptionsTransferControl data;
		private DatabaseTransferWizard parentWizard;


		public OptionsTransferPage(Shell.IWizard wizard) : base(wizard)
		{
			parentWizard = (DatabaseTransferWizard)wizard;
			data = new OptionsTransferControl(this);
			// Casting the wizard first makes GetTransferSettings reachable; a wizard of any other
			// type throws InvalidCastException here.
			data.InitializeData(parentWizard.GetTransferSettings());
		}


		public OptionsTransferControl Data
		{
			get
			{
				return data;
			}
		}

		protected override bool CanContinue
		{
			get
			{
				return data.ValidatePage();
			}
		}

		protected override void Dispose(bool isDisposing)
		{
			if (data != null)
			{
				data.Dispose();
				data = null;
			}
			base.Dispose(isDisposing);
		}

		protected override void OnLoad(System.EventArgs e)
		{
			Control tabCtrl = data.View;
			tabCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Controls.Add(tabCtrl);
			data.SortersFilterInit();
			base.OnLoad(e);
		}

		protected override void LoadStateInternal(bool firstTime)
		{
			// Finish starts disabled on every load; Refresh later enables it once the control
			// validates.
			base.Wizard.SetButtonsState(Shell.WizardButtons.Finish, false);

			data.InitializeData(parentWizard.GetTransferSettings());
			data.SortersFilterInit();
		}

		public override void SaveState()
		{
			data.ApplySettings();
		}

		public override void Refresh()
		{
			// Finish follows CanContinue, which is the control's own ValidatePage result.
			base.Wizard.SetButtonsState(Shell.WizardButtons.Finish, CanContinue);
			Data.View.Refresh();
			base.Refresh();
		}
	}
}
