/*
 * A wizard page that asks for a settings file name and a directory, and for Import or Reset also
 * asks whether the current settings should be saved first. It reads the ActionType from the
 * wizard's property bag. On a reloading visit it sets the description, the radio visibility, a
 * generated file name and the default path. After that, text edits, the radio choice and Browse
 * decide whether Next or Finish is enabled. SaveState writes the path, the file name and the save
 * flag back to the property bag and hands checkFileName to UserSettingsWizard.
 */
using Devart.Shell.Common.Utils;
using Devart.Shell.IocService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;
using System.IO;

namespace Devart.Shell.Wizards
{
	internal partial class SaveSettingsPage : WizardPage
	{
		/// <summary>
		/// Set to true by text edits and by a reloading visit, and cleared after a Browse dialog is
		/// accepted; SaveState passes it to the wizard as CheckFileName.
		/// </summary>
		private bool checkFileName = false;

		#region Constructors.

		public SaveSettingsPage(IWizard wizard) : base(wizard)
		{
			InitializeComponent();
			InitializeStrings();
			SubscribeEvents();
			rbSave.Font = VisualStyleConstants.FontUIBold;
			rbDontSave.Font = VisualStyleConstants.FontUIBold;
		}

		#endregion

		#region Internal Properties.

		private bool PathEmpty
		{
			get
			{
				// True when either box is null or empty; a name made only of spaces counts as
				// filled.
				return string.IsNullOrEmpty(tbFileName.Text) || string.IsNullOrEmpty(tbPath.Text);
			}
		}

		#endregion

		#region Event Handling.

		private void btnBrowse_Click(object sender, EventArgs e)
		{
			if ((Wizard as UserSettingsWizard).ShowSettingsDialog(DialogType.SaveDialog, tbPath.Text, tbFileName.Text))
			{
				tbFileName.Text = (Wizard as IPropertyProvider).GetProperty("WizardPropertySettingsFileName").ToString();
				tbPath.Text = (Wizard as IPropertyProvider).GetProperty("WizardPropertySettingsPath").ToString();
				// Cleared last, because the two assignments above raise TextChanged, which would
				// set the flag back to true.
				checkFileName = false;
			}
		}
		
		private void TextBox_TextChanged(object sender, EventArgs e)
		{
			SetNextFinishButtonState(!PathEmpty);
			checkFileName = true;
		}

		#endregion

		#region Protected Methods.

		protected override void LoadStateInternal(bool reload)
		{
			base.LoadStateInternal(reload);
			SetNextFinishButtonState(true);
			Wizard.SetButtonsState(WizardButtons.BackButton, true);
			// When reload is false, the texts, radios and flag keep their current values and only
			// the buttons are refreshed.
			if (!reload) return;
			checkFileName = true;
			ActionType actionType = (ActionType)(Wizard as IPropertyProvider).GetProperty("WizardPropertyActionType");
			if (actionType == ActionType.Import) lbDescription.Text = ShellRes.SaveSettingsPage_lbDescription_Text;
			else if (actionType == ActionType.Reset) lbDescription.Text = ShellSR.SaveSettingsPage_lbDescription_TextLoadDefault;
			// Filling the texts in UpdateControlsContent raises TextChanged, so the buttons are
			// recomputed against the new file name and path.
			UpdateControls(actionType);
			UpdateControlsContent(actionType);
		}

		public override void SaveState()
		{
			base.SaveState();
			(Wizard as IPropertyProvider).SetProperty("WizardPropertySettingsPath", tbPath.Text);
			(Wizard as IPropertyProvider).SetProperty("WizardPropertySettingsFileName", tbFileName.Text);
			(Wizard as IPropertyProvider).SetProperty("WizardPropertySettingsNeedSave", rbSave.Checked);
			(Wizard as UserSettingsWizard).CheckFileName = checkFileName;
		}

		#endregion

		#region Private Methods.

		private void InitializeStrings()
		{
			lbDescription.Text = ShellRes.SaveSettingsPage_lbDescription_Text;
			lbFileNameDescription.Text = ShellRes.SaveSettingsPage_lbFileNameDescription_Text;
			lbPathDescription.Text = ShellRes.SaveSettingsPage_lbPathDescription_Text;
			btnBrowse.Text = ShellRes.SaveSettingsPage_btnBrowse_Text;
			rbSave.Properties.Caption = ShellRes.SaveSettingsPage_rbSave_Properties_Caption;
			rbDontSave.Properties.Caption = ShellRes.SaveSettingsPage_rbDontSave_Properties_Caption;
		}

		private void SetNextFinishButtonState(bool enable)
		{
			ActionType actionType = (ActionType)(Wizard as IPropertyProvider).GetProperty("WizardPropertyActionType");
			// Export and Reset end on this page with Finish, while Import goes on with Next to the
			// settings selection. Any other action type leaves both buttons unchanged.
			if (actionType == ActionType.Export || actionType == ActionType.Reset)
			{
				Wizard.SetButtonsState(WizardButtons.NextButton, false);
				Wizard.SetButtonsState(WizardButtons.FinishButton, (enable && (!PathEmpty || !rbSave.Checked)));
			}
			else if (actionType == ActionType.Import)
			{
				Wizard.SetButtonsState(WizardButtons.FinishButton, false);
				Wizard.SetButtonsState(WizardButtons.NextButton, (enable && (!PathEmpty || !rbSave.Checked)));
			}
		}

		private void UpdateControls(ActionType actionType)
		{
			// The radios and the description are hidden for Export, yet rbSave is still checked,
			// so SaveState records WizardPropertySettingsNeedSave as true.
			rbSave.Visible = rbDontSave.Visible = lbDescription.Visible = (actionType == ActionType.Import || actionType == ActionType.Reset);
			rbSave.Checked = true;
			if (actionType == ActionType.Import)
				rbDontSave.Text = ShellSR.UserSettingsImportDontSave;
			else if (actionType == ActionType.Reset)
				rbDontSave.Text = ShellSR.UserSettingsResetDontSave;
		}

		private void rbSave_CheckedChanged(object sender, EventArgs e)
		{
			SetBrowseControlsState(rbSave.Checked);
			// Choosing not to save enables the button regardless of the boxes; choosing to save
			// requires both a file name and a path.
			SetNextFinishButtonState(rbSave.Checked ? (!string.IsNullOrEmpty(tbFileName.Text) && !string.IsNullOrEmpty(tbPath.Text)) : true);
		}

		private void SetBrowseControlsState(bool enabled)
		{
			tbFileName.Enabled = tbPath.Enabled = lbFileNameDescription.Enabled = lbPathDescription.Enabled = btnBrowse.Enabled = enabled;
		}

		private void UpdateControlsContent(ActionType actionType)
		{
			tbFileName.Text = GenerateFileName(actionType);
			tbPath.Text = (string)(Wizard as IPropertyProvider).GetProperty("WizardPropertySettingsPath");
		}

		private string GenerateFileName(ActionType actionType)
		{
			DateTime now = DateTime.Now;
			string separator = "-";
			// For Export the base name is "Exported-" plus the date as yyyy-MM-dd in invariant
			// culture; for Import and Reset it is "CurrentSettings-" plus the date.
			string fileName = (actionType == ActionType.Export ? "Exported" : "CurrentSettings") + separator +
				now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
			string directory = (string)(Wizard as IPropertyProvider).GetProperty("WizardPropertySettingsPath");
			string filter = "*.settings";
			var fileNames = new List<string>(FileUtils.GetFiles(directory, filter, false));
			// If the directory holds any .settings file, a numeric suffix is always added, even
			// when the bare dated name is not taken.
			if (fileNames.Count > 0)
			{
				string tempName = null;
				int fileIndex = 1;
				while (true)
				{
					tempName = fileName + separator + fileIndex;
					// Example: with X-1.settings and X-2.settings listed, indexes 1 and 2 match
					// and X-3 is chosen. The match is an exact, case-sensitive comparison against
					// the combined path.
					if (!fileNames.Contains(Path.Combine(directory, tempName + ".settings")))
					{
						fileName = tempName;
						break;
					}
					fileIndex++;
				}
			}
			return fileName + ".settings";
		}

		private void SubscribeEvents()
		{
			rbSave.CheckedChanged += new EventHandler(rbSave_CheckedChanged);
			btnBrowse.Click += new EventHandler(btnBrowse_Click);
			tbFileName.TextChanged += new EventHandler(TextBox_TextChanged);
			tbPath.TextChanged += new EventHandler(TextBox_TextChanged);
		}

		#endregion
	}
}
