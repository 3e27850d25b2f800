/*
 * Hosts an EditProfileViewModel in a resizable dialog through a DevExpress MVVMContext attached in
 * the constructor. Initialize must run before use: it sets the view model type and constructor
 * arguments, then DoInitialize binds the caption to Title. Closing with Cancel while changes exist
 * asks for confirmation, and disposal also disposes any created view model.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Forms;
using DevExpress.Utils.MVVM;
using Devart.SytaTor.UI.OptionsProfileDialog.ViewModel;
using Devart.SytaTor.UI.OptionsProfileDialog;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Core.Mvvm;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.UI.OptionsProfileDialog
{
  public class OptionsProfileEditDialog
    : SizeableDialog
  {
    protected MVVMContext mvvmContext;
    public OptionsProfileEditDialog()
    {
#pragma warning disable 612,618
      LayoutInfo = LayoutInfo.LocationInParent | LayoutInfo.Size;
#pragma warning restore 612,618
      mvvmContext = new MVVMContext();
      mvvmContext.BeginInit();
      mvvmContext.ContainerControl = this;
      mvvmContext.EndInit();
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
      if (disposing)
      {
        // Guarded so that disposal only touches a view model that was actually created.
        if (mvvmContext.IsViewModelCreated)
        {
          this.mvvmContext.GetViewModel<EditProfileViewModel>().Dispose();
        }
        mvvmContext.Dispose();
      }
    }

    public void Initialize(IViewModelInfo viewModelInfo)
    {
      this.mvvmContext.ViewModelType = viewModelInfo.ModelType;
      this.mvvmContext.ViewModelConstructorParameters = viewModelInfo.ModelConstructorParameters;
      this.DoInitialize(this.mvvmContext.OfType<EditProfileViewModel>());
    }

    /// <summary>
    /// Overrides that add bindings should call base to keep the title binding.
    /// </summary>
    protected virtual void DoInitialize(MVVMContextFluentAPI<EditProfileViewModel> fluent)
    {
      fluent.SetBinding(this, dlg => dlg.Text, viewModel => viewModel.Title);
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      // Only a Cancel result with pending changes prompts; other results close without asking.
      if (mvvmContext.GetViewModel<EditProfileViewModel>().HasChanges && DialogResult == DialogResult.Cancel)
      {
        e.Cancel = !ShowCloseDialogWarning();
      }
      base.OnClosing(e);
    }

    private bool ShowCloseDialogWarning()
    {
      // True only when Yes, the first button, is picked, letting the close proceed.
      return ServiceManager.Messages.ShowMessage(this, UIRes.ProfileOptionsPage_CancelWarning_Msg, null,
        new[] {GlossaryRes.YesButton, GlossaryRes.NoButton}, 0, 1, MessageIcon.Question) == 0;
    }
  }
}
