/*
 * Builds the add-profile dialog's behaviour on the layout inherited from AddProfileDialogBase by
 * wiring its controls to an AddProfileViewModel through the DevExpress MVVMContext. Commands,
 * two-way bindings and error triggers keep the form and the view model in step, and OK stays
 * enabled only while IsValid is true.
 */
using System.Linq.Expressions;
using System.Windows.Forms;
using Devart.ComponentModel.MVVM;
using Devart.SytaTor.UI.OptionsProfileDialog.ViewModel;
using Devart.Shell.Controls;
using Devart.Windows.Forms;
using Devart.Windows.Forms.XtraEditors;
using DevExpress.Utils.MVVM;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Mask;

namespace Devart.SytaTor.UI.OptionsProfileDialog.Views {
    internal class AddProfileDialog : AddProfileDialogBase {
        public AddProfileDialog(IViewModelInfo viewModelInfo) {
            this.Name = "AddProfileDialog";
            this.Text = Devart.SytaTor.UIRes.AddProfileDialog_this_Text;

            // These settings decide how the view model is built, so they must be set before
            // fluent.ViewModel is first read below.
            mvvmContext.ViewModelType = viewModelInfo.ModelType;
            mvvmContext.ViewModelConstructorParameters = viewModelInfo.ModelConstructorParameters;
            MVVMContextFluentAPI<AddProfileViewModel> fluent = mvvmContext.OfType<AddProfileViewModel>();
            // Buttons[0] is the editor's first button; both commands receive the dialog itself as
            // their parameter.
            fluent.BindCommand(((ButtonEdit)filePathEdit).Properties.Buttons[0], viewModel => viewModel.SelectFilePath(null), viewModel => this);
            fluent.BindCommand(okButton, viewModel => viewModel.ApplyChanges(null), viewModel => this);
            fluent.SetBinding(profileNameEdit, ed => ed.Text, viewModel => viewModel.ProfileName);
            fluent.SetBinding(filePathEdit, ed => ed.Text, viewModel => viewModel.FilePath);
            fluent.SetBinding(activateCheck, chb => chb.Checked, viewModel => viewModel.Activate);
            fluent.SetBinding(okButton, bt => bt.Enabled, viewModel => viewModel.IsValid);
            // Title example: ProfileName "Dev" gives "'Dev' - " followed by the resource title,
            // while null or empty leaves the plain title.
            fluent.SetBinding(this, dlg => dlg.Text, viewModel => viewModel.ProfileName, profileName => {
                if (string.IsNullOrEmpty(profileName)) {
                    return Devart.SytaTor.UIRes.AddProfileDialog_this_Text;
                }
                return "'" + profileName + "' - " + Devart.SytaTor.UIRes.AddProfileDialog_this_Text;
            });

            // Shows any errors already present when the dialog is built; the triggers below then
            // refresh them whenever the view model's error properties change.
            errorProvider.SetError(profileNameEdit, fluent.ViewModel.ProfileNameError);
            errorProvider.SetError(filePathEdit, fluent.ViewModel.FilePathError);

            fluent.SetTrigger(viewModel => viewModel.ProfileNameError, OnProfileNameErrorChanged);
            fluent.SetTrigger(viewModel => viewModel.FilePathError, OnFilePathErrorChanged);
        }

        private void OnProfileNameErrorChanged(string error) {
            errorProvider.SetError(profileNameEdit, error);
        }

        private void OnFilePathErrorChanged(string error) {
            errorProvider.SetError(filePathEdit, error);
        }
    }
}
