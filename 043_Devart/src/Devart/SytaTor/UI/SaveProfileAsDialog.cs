/*
 * Builds the Save Profile As dialog and wires its editors to a view model through a DevExpress
 * MVVM context. The view model type and its constructor arguments are set first, before any
 * binding or ViewModel access. Commands, two-way bindings, the window title and error display all
 * come after that. The error provider is filled once from the current errors, and triggers then
 * keep it up to date as the error properties change.
 */
#region

using System.Linq;
using DevExpress.Utils.MVVM;
using Devart.SytaTor.UI.OptionsProfileDialog.ViewModel;
using Devart.Shell.Core.Mvvm;
using Devart.Shell.UI.XtraEditors;

#endregion

namespace Devart.SytaTor.UI {
  internal class SaveProfileAsDialog : SaveProfileAsDialogBase {
    #region Constructors

    public SaveProfileAsDialog(IViewModelInfo viewModelInfo) {
      Name = "SaveProfileAsDialog";
      Text = UIRes.SaveProfileAsDialog_this_Text;
      // Set before OfType and ViewModel are used below, since the context creates its view model
      // from these values.
      _mvvmContext.ViewModelType = viewModelInfo.ModelType;
      _mvvmContext.ViewModelConstructorParameters = viewModelInfo.ModelConstructorParameters;

      var mvvmContext = _mvvmContext.OfType<SaveProfileAsViewModel>();
      // The first button of the file editor runs SelectFilePath, with this dialog as the
      // parameter.
      mvvmContext.BindCommand(tbFile.Properties.Buttons[0], viewModel => viewModel.SelectFilePath(null), viewModel => this);
      mvvmContext.BindCommand(btOK, viewModel => viewModel.ApplyChanges(null), viewModel => this);
      mvvmContext.SetBinding(teName, ed => ed.Text, viewModel => viewModel.ProfileName);
      mvvmContext.SetBinding(tbFile, ed => ed.Text, viewModel => viewModel.FilePath);
      mvvmContext.SetBinding(cbActivate, chb => chb.Checked, viewModel => viewModel.Activate);
      mvvmContext.SetBinding(btOK, bt => bt.Enabled, viewModel => viewModel.IsValid);
      // The title gets the profile name in front of it: a ProfileName of "Dev" gives "'Dev' - "
      // plus the base title. A null or empty name leaves just the base title.
      mvvmContext.SetBinding(this, dlg => dlg.Text, viewModel => viewModel.ProfileName,
                             profileName => string.IsNullOrEmpty(profileName) ? UIRes.SaveProfileAsDialog_this_Text : "'" + profileName + "' - " + UIRes.SaveProfileAsDialog_this_Text);
      // Shows any errors present at startup, because the triggers below only fire when a value
      // changes.
      _errorProvider.SetError(teName, mvvmContext.ViewModel.ProfileNameError);
      _errorProvider.SetError(tbFile, mvvmContext.ViewModel.FilePathError);
      mvvmContext.SetTrigger(viewModel => viewModel.ProfileNameError, x => _errorProvider.SetError(teName, x));
      mvvmContext.SetTrigger(viewModel => viewModel.FilePathError, x => _errorProvider.SetError(tbFile, x));
    }

    #endregion
  }
}
