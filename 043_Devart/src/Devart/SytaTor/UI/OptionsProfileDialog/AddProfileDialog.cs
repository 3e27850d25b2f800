/*
 * Builds the add-profile dialog by wiring its controls to an AddProfileViewModel through the view
 * context, using the model type and constructor parameters from the passed view-model info. The
 * name box, file box and activate check box stay bound to model properties, the OK button is
 * enabled only while the model reports IsValid, and the caption follows the profile name.
 * Validation errors are shown through the error provider: they are set once from the model and
 * then updated by triggers.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Devart.ComponentModel.MVVM;
using Devart.SytaTor.Controls;
using Devart.SytaTor.Resources;
using Devart.SytaTor.UI.OptionsProfileDialog.ViewModel;
using Devart.Shell;

using Devart.Windows.Forms.XtraEditors;

using DevExpress.Utils.Drawing;

namespace Devart.SytaTor.UI.OptionsProfileDialog
{
	internal class AddProfileDialog : AddProfileDialogBase
	{
		public AddProfileDialog(IViewModelInfo viewModelInfo)
		{
			Name = "AddProfileDialog";
			Text = global::Devart.SytaTor.UIRes.AddProfileDialog_this_Text;
			viewContext.ViewModelType = viewModelInfo.ModelType;
			viewContext.ViewModelConstructorParameters = viewModelInfo.ModelConstructorParameters;
			var viewModelContext = viewContext.OfType<AddProfileViewModel>();
			// The file box's first button runs SelectFilePath and OK runs ApplyChanges; in both
			// bindings the last lambda returns this dialog.
			viewModelContext.BindCommand(((DevExpress.XtraEditors.ButtonEdit)txtFile).Properties.Buttons[0], viewModel => viewModel.SelectFilePath(null), x => this);
			viewModelContext.BindCommand(btnOk, viewModel => viewModel.ApplyChanges(null), x => this);
			viewModelContext.SetBinding(txtName, ed => ed.Text, viewModel => viewModel.ProfileName);
			viewModelContext.SetBinding(txtFile, ed => ed.Text, viewModel => viewModel.FilePath);
			viewModelContext.SetBinding(chbAdd, chb => chb.Checked, viewModel => viewModel.Activate);
			viewModelContext.SetBinding(btnOk, bt => bt.Enabled, viewModel => viewModel.IsValid);
			// Example: a profile name of Daily gives a caption of 'Daily' - followed by the
			// resource title, while a null or empty name leaves the title alone.
			viewModelContext.SetBinding(this, dlg => dlg.Text, viewModel => viewModel.ProfileName, (string profileName) => string.IsNullOrEmpty(profileName) ? global::Devart.SytaTor.UIRes.AddProfileDialog_this_Text : "'" + profileName + "' - " + global::Devart.SytaTor.UIRes.AddProfileDialog_this_Text);
			// Sets the errors the model holds right now; the triggers below keep them in step with
			// later changes.
			errorProvider.SetError(txtName, viewModelContext.ViewModel.ProfileNameError);
			errorProvider.SetError(txtFile, viewModelContext.ViewModel.FilePathError);
			viewModelContext.SetTrigger(viewModel => viewModel.ProfileNameError, new Action<string>(IoProviderProfileErrorChanged));
			viewModelContext.SetTrigger(viewModel => viewModel.FilePathError, new Action<string>(StatusProfileErrorChanged));
		}

		/// <summary>
		/// Runs when ProfileNameError changes and shows the new text against the name box.
		/// </summary>
		private void IoProviderProfileErrorChanged(string ioProvider)
		{
			errorProvider.SetError(txtName, ioProvider);
		}

		/// <summary>
		/// Runs when FilePathError changes and shows the new text against the file box.
		/// </summary>
		private void StatusProfileErrorChanged(string status)
		{
			errorProvider.SetError(txtFile, status);
		}
	}
}
