/*
 * A wizard page offering three mutually exclusive choices: export, import or reset. They are
 * radio-style check edits in one radio group. Every change in the selection calls UpdateButtons.
 * SaveState turns the checked option into an ActionType and stores it in the wizard's property bag
 * under WizardPropertyActionType, where later pages read it.
 */
using Devart.Shell.IocService;
using System;
using System.Windows.Forms;

namespace Devart.Shell.Wizards
{
	internal partial class MainSettingsPage : WizardPage
	{
		#region Constructors.

		public MainSettingsPage(IWizard wizard) : base(wizard)
		{
			InitializeComponent();
			// Runs after InitializeComponent so that resource strings replace the texts and
			// captions set in the designer.
			InitializeStrings();
			rbExport.Font = VisualStyleConstants.FontUIBold;
			rbImport.Font = VisualStyleConstants.FontUIBold;
			rbReset.Font = VisualStyleConstants.FontUIBold;
			rbExport.CheckedChanged += new EventHandler(rbExport_CheckedChanged);
			// All three options share one handler, so any change in the selection refreshes the
			// buttons.
			rbImport.CheckedChanged += new EventHandler(rbExport_CheckedChanged);
			rbReset.CheckedChanged += new EventHandler(rbExport_CheckedChanged);
		}

		#endregion

		#region Public Methods.

		public override void SaveState()
		{
			// Export is the fallback: when neither Import nor Reset is checked, Export is what
			// gets stored.
			ActionType actionType = ActionType.Export;
			if (rbImport.Checked) actionType = ActionType.Import;
			else if (rbReset.Checked) actionType = ActionType.Reset;
			(Wizard as IPropertyProvider).SetProperty("WizardPropertyActionType", actionType);
		}

		#endregion

		#region Protected Methods.

		protected override void LoadStateInternal(bool reload)
		{
			base.LoadStateInternal(reload);
			UpdateButtons();
			// No action runs from this page: Finish stays off, Next follows the choice.
			Wizard.SetButtonsState(WizardButtons.FinishButton, false);
		}

		#endregion

		#region Private Methods.

		private void InitializeStrings()
		{
			lbExportDescription.Text = ShellRes.MainSettingsPage_lbExportDescription_Text;
			lbImportDescription.Text = ShellRes.MainSettingsPage_lbImportDescription_Text;
			lbResetDescription.Text = ShellRes.MainSettingsPage_lbResetDescription_Text;
			rbExport.Properties.Caption = ShellRes.MainSettingsPage_rbExport_Properties_Caption;
			rbImport.Properties.Caption = ShellRes.MainSettingsPage_rbImport_Properties_Caption;
			rbReset.Properties.Caption = ShellRes.MainSettingsPage_rbReset_Properties_Caption;
		}

		#endregion

		#region Event Handling.

		private void rbExport_CheckedChanged(object sender, EventArgs e)
		{
			UpdateButtons();
		}

		#endregion
	}
}
