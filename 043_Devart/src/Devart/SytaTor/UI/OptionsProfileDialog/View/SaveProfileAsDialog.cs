/*
 * Dialog for saving the options as a named profile. The constructor creates the view model from
 * the given type and constructor parameters and binds the commands, the fields and the Save
 * button's enabled state to it. It also keeps the caption and the error marks on the name and path
 * fields in step with the view model.
 */
using Devart.ComponentModel.MVVM;
using Devart.SytaTor.UI.OptionsProfileDialog.ViewModel;
using Devart.Windows.Forms.XtraEditors;
using DevExpress.Utils.MVVM;
using DevExpress.XtraEditors;
using System;
using System.Linq.Expressions;
using System.Windows.Forms;


namespace Devart.SytaTor.UI.OptionsProfileDialog.View
{
    internal partial class SaveProfileAsDialog : CaptionForm
    {
        public SaveProfileAsDialog(IViewModelInfo vmi)
        {
            Name = "SaveProfileAsDialog";
            Text = UIRes.SaveProfileAsDialog_this_Text;

            mvvmContext.ViewModelType = vmi.ModelType;
            mvvmContext.ViewModelConstructorParameters = vmi.ModelConstructorParameters;

            MVVMContextFluentAPI<SaveProfileAsViewModel> fluent = mvvmContext.OfType<SaveProfileAsViewModel>();

            // The first button of the path editor runs SelectFilePath and the Save button runs
            // ApplyChanges; both receive this dialog as the command parameter.
            fluent.BindCommand(((ButtonEdit)dEdit_FilePath).Properties.Buttons[0], viewModel => viewModel.SelectFilePath(null), viewModel => this);
            fluent.BindCommand(simpleButton_Save, viewModel => viewModel.ApplyChanges(null), viewModel => this);

            fluent.SetBinding(dTextEdit_ProfileName, ed => ed.Text, viewModel => viewModel.ProfileName);
            fluent.SetBinding(dEdit_FilePath, ed => ed.Text, viewModel => viewModel.FilePath);
            fluent.SetBinding(dChb_RunProfileAfterCreation, chb => chb.Checked, viewModel => viewModel.Activate);
            fluent.SetBinding(simpleButton_Save, bt => bt.Enabled, viewModel => viewModel.IsValid);

            // An empty or null name shows the plain caption; a name such as Default gives
            // 'Default' - followed by the plain caption.
            fluent.SetBinding(this, dlg => dlg.Text, viewModel => viewModel.ProfileName, profileName => String.IsNullOrEmpty(profileName) ? UIRes.SaveProfileAsDialog_this_Text :
                                                                                                                                  String.Format("'{0}' - {1}", profileName, UIRes.SaveProfileAsDialog_this_Text));

            // The error marks are first set from the view model's current values; the triggers
            // below then update them whenever ProfileNameError or FilePathError changes.
            componentErrorProvider.SetError(dTextEdit_ProfileName, fluent.ViewModel.ProfileNameError);
            componentErrorProvider.SetError(dEdit_FilePath, fluent.ViewModel.FilePathError);

            fluent.SetTrigger(viewModel => viewModel.ProfileNameError, SetErrorProviderProfileNameTextBox  );
            fluent.SetTrigger(viewModel => viewModel.FilePathError   , SetErrorProviderProfileFileCtrlText);
        }
        
        
        private void SetErrorProviderProfileNameTextBox(string value)
        {
            componentErrorProvider.SetError(dTextEdit_ProfileName, value);
        }

        private void SetErrorProviderProfileFileCtrlText(string value)
        {
            componentErrorProvider.SetError(dEdit_FilePath, value);
        }
    }
}
