/*
 * Builds a WinForms panel that edits a Git repository's settings: a local folder picker, a warning
 * label and a repository name box, laid out in a single-column table. An MVVMContext creates a
 * RepositoryEditorGitViewModel from the IoC container and repository info. Fluent bindings push
 * the view model's name, folder, enabled flags and warning status into the controls. Triggers copy
 * the view model's error texts into a DXErrorProvider, and the folder editor's first button runs
 * the view model's SetLocalFolder command with the hosting form. This control owns the context and
 * the error provider and disposes them.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.MVVM;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Windows.Forms;
using Devart.Windows.Forms.Utils;
using Devart.Windows.Forms.XtraEditors;

namespace Devart.SytaTor.VersionControl.UI.RepositoryEditors
{
  internal class RepositoryEditorGit : RepositoryEditor
  {
    private readonly MVVMContext mvvmContex;
    private readonly DXErrorProvider errorProvider;

    public RepositoryEditorGit(IIocContainer iocContainer, IRepositoryInfo repositoryInfo)
    {
      Name = nameof (RepositoryEditorGit);
      Dock = DockStyle.Fill;
      MVVMContext mvvmContext = new MVVMContext();
      mvvmContext.ContainerControl = (ContainerControl) this;
      mvvmContext.ViewModelType = typeof (RepositoryEditorGitViewModel);
      // The array is passed in this order to the view model's constructor, so it must match a
      // constructor taking the container and then the repository info.
      mvvmContext.ViewModelConstructorParameters = new object[2]
      {
        (object) iocContainer,
        (object) repositoryInfo
      };
      this.mvvmContex = mvvmContext;
      this.errorProvider = new DXErrorProvider();
      DLabelControl label1 = new DLabelControl();
      label1.Name = "lbRepositoryFolder";
      label1.Text = VersionControlRes.RepositoryEditorGit_lbRepositoryFolder_Text;
      DStatusLabelControl statusLabelControl = new DStatusLabelControl();
      statusLabelControl.Name = "lbWarning";
      statusLabelControl.AllowHtmlString = true;
      ((LabelControl) statusLabelControl).HyperlinkClick += (HyperlinkClickEventHandler) ((sender, e) => MiscUtils.OpenLinkNewWindow(e.Link));
      DLabelControl label2 = new DLabelControl();
      label2.Name = "lbRepName";
      label2.Text = VersionControlSR.RepositoryName_Text;
      DTableLayoutPanel tableLayoutPanel = new DTableLayoutPanel();
      tableLayoutPanel.Name = "tlpMain";
      DTextEdit dtextEdit1 = new DTextEdit();
      dtextEdit1.Name = "edRepositoryName";
      DButtonEdit dbuttonEdit1 = new DButtonEdit();
      dbuttonEdit1.Name = "edLocal";
      // With validation off, moving focus into the folder editor does not validate the previously
      // focused control, such as the name box.
      dbuttonEdit1.CausesValidation = false;
      // Layout stays suspended while the five controls are added and is resumed once they are in
      // place.
      tableLayoutPanel.SuspendLayout();
      tableLayoutPanel.InitColumnStyles(1, (0, new ColumnStyle(SizeType.Percent, 100f)));
      // There are six rows: 0 folder label, 1 folder editor, 2 warning, 3 empty, 4 name label and
      // 5 name box. Row 3 takes 100% of the spare height, so it pushes the name label and box to
      // the bottom.
      tableLayoutPanel.InitRowStyles(6, (3, new RowStyle(SizeType.Percent, 100f)));
      tableLayoutPanel.Controls.Add((Control) label1, 0, 0);
      tableLayoutPanel.Controls.Add(((Control) dbuttonEdit1).Stick(AnchorStyles.Top), 0, 1);
      tableLayoutPanel.Controls.Add((Control) statusLabelControl, 0, 2);
      tableLayoutPanel.Controls.Add((Control) label2, 0, 4);
      tableLayoutPanel.Controls.Add(((Control) dtextEdit1).Stick(AnchorStyles.Top), 0, 5);
      tableLayoutPanel.ResumeLayout();
      this.Controls.Add((Control) tableLayoutPanel);
      MVVMContextFluentAPI<RepositoryEditorGitViewModel> fluentApi1 = this.mvvmContex.OfType<RepositoryEditorGitViewModel>();
      // The name label and the name box both follow CanSetRepositoryName, so they are enabled and
      // disabled together.
      fluentApi1.SetBinding<DLabelControl, bool>(label2, lb => lb.Enabled, viewModel => viewModel.CanSetRepositoryName);
      MVVMContextFluentAPI<RepositoryEditorGitViewModel> fluentApi2 = fluentApi1;
      DTextEdit dtextEdit2 = dtextEdit1;
      Expression<Func<DTextEdit, string>> targetProperty1 =  (ed => ed.Text);
      // The path goes through the nested NameViewModel, so the text box shows the name held by
      // that child view model.
      Expression<Func<RepositoryEditorGitViewModel, string>> sourceProperty1 =  (viewModel => viewModel.NameViewModel.Name);
      fluentApi2.SetBinding(dtextEdit2, targetProperty1, sourceProperty1);
      MVVMContextFluentAPI<RepositoryEditorGitViewModel> fluentApi3 = fluentApi1;
      DTextEdit dtextEdit3 = dtextEdit1;
      Expression<Func<DTextEdit, bool>> targetProperty2 =  (ed => ed.Enabled);
      Expression<Func<RepositoryEditorGitViewModel, bool>> sourceProperty2 =  (viewModel => viewModel.CanSetRepositoryName);
      fluentApi3.SetBinding(dtextEdit3, targetProperty2, sourceProperty2);
      MVVMContextFluentAPI<RepositoryEditorGitViewModel> fluentApi4 = fluentApi1;
      DLabelControl dlabelControl1 = label1;
      Expression<Func<DLabelControl, bool>> targetProperty3 =  (lb => lb.Enabled);
      // The folder label and the folder editor are both gated by CanSetLocalFolder.
      Expression<Func<RepositoryEditorGitViewModel, bool>> sourceProperty3 =  (viewModel => viewModel.CanSetLocalFolder);
      fluentApi4.SetBinding<DLabelControl, bool>(dlabelControl1, targetProperty3, sourceProperty3);
      MVVMContextFluentAPI<RepositoryEditorGitViewModel> fluentApi5 = fluentApi1;
      DButtonEdit dbuttonEdit2 = dbuttonEdit1;
      Expression<Func<DButtonEdit, string>> targetProperty4 =  (ed => ed.Text);
      Expression<Func<RepositoryEditorGitViewModel, string>> sourceProperty4 =  (viewModel => viewModel.LocalFolder);
      fluentApi5.SetBinding(dbuttonEdit2, targetProperty4, sourceProperty4);
      MVVMContextFluentAPI<RepositoryEditorGitViewModel> fluentApi6 = fluentApi1;
      DButtonEdit dbuttonEdit3 = dbuttonEdit1;
      Expression<Func<DButtonEdit, bool>> targetProperty5 =  (ed => ed.Enabled);
      Expression<Func<RepositoryEditorGitViewModel, bool>> sourceProperty5 =  (viewModel => viewModel.CanSetLocalFolder);
      fluentApi6.SetBinding(dbuttonEdit3, targetProperty5, sourceProperty5);
      MVVMContextFluentAPI<RepositoryEditorGitViewModel> fluentApi7 = fluentApi1;
      DStatusLabelControl statusLabelControl1 = statusLabelControl;
      Expression<Func<DStatusLabelControl, Status>> targetProperty6 =  (lb => lb.Status);
      Expression<Func<RepositoryEditorGitViewModel, Status>> sourceProperty6 =  (viewModel => viewModel.GitWarning);
      // The GitWarning status drives what the warning label shows.
      fluentApi7.SetBinding<DStatusLabelControl, Status>(statusLabelControl1, targetProperty6, sourceProperty6);
      // The current error text is applied directly here. The trigger on the next line then keeps
      // the error in step with NameErrorText.
      this.errorProvider.SetError((Control) dtextEdit1, fluentApi1.ViewModel.NameViewModel.NameErrorText);
      fluentApi1.SetTrigger<string>(viewModel => viewModel.NameViewModel.NameErrorText, val => this.errorProvider.SetError((Control) dtextEdit1, val));
      // The folder editor's error follows the view model's top-level ErrorText, not the name view
      // model's.
      this.errorProvider.SetError((Control) dbuttonEdit1, fluentApi1.ViewModel.ErrorText);
      fluentApi1.SetTrigger<string>(viewModel => viewModel.ErrorText, val => this.errorProvider.SetError((Control) dbuttonEdit1, val));
      MVVMContextFluentAPI<RepositoryEditorGitViewModel> fluentApi8 = fluentApi1;
      // The command is bound to the first button of the folder editor.
      EditorButton editorButton = ((ButtonEdit) dbuttonEdit1).Properties.Buttons[0];
      // The null Form is only a placeholder. At execution the query parameter below supplies the
      // form that hosts this control.
      Expression<Action<RepositoryEditorGitViewModel>> execute =  (viewModel => viewModel.SetLocalFolder((Form) null));
      Expression<Func<RepositoryEditorGitViewModel, object>> queryParameter =  (viewModel => this.FindForm());
      fluentApi8.BindCommand((ISupportCommandBinding) editorButton, execute, queryParameter);
    }

    /// <summary>
    /// Returns the view model instance held by the context, exposed through the base
    /// RepositoryEditorViewModel type.
    /// </summary>
    public override RepositoryEditorViewModel ViewModel => this.mvvmContex.GetViewModel<RepositoryEditorGitViewModel>();

    protected override void Dispose(bool disposing)
    {
      // The context and error provider are released only on explicit disposal, before the base
      // control cleans up.
      if (disposing)
      {
        this.mvvmContex.Dispose();
        this.errorProvider.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
