/*
 * Builds the Perforce repository editor panel: server URL, user name and password, a workspace
 * picker with a New button, a mapping picker and a repository name, laid out in nested table
 * panels. An MVVMContext creates a RepositoryEditorPerforceViewModel from the container and
 * repository info given to the constructor. Fluent bindings then tie editor values and Enabled
 * states to view-model properties, and triggers push view-model error texts into a
 * DXErrorProvider. The lookup editors ask the view model for suggestions only after it validates
 * the inputs they depend on, and the combo boxes refill their lists from the view model each time
 * they open.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Forms;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell;
using Devart.Windows.Forms;
using Devart.Windows.Forms.XtraEditors;
using DevExpress.Utils.MVVM;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;

namespace Devart.SytaTor.VersionControl.UI
{
  /// <summary>
  /// Perforce form of RepositoryEditorControl; its ViewModel is whatever view model mvvmContext
  /// currently holds.
  /// </summary>
  internal class RepositoryEditorPerforceControl : RepositoryEditorControl
  {
    /// <summary>
    /// Creates and owns the view model; every binding, trigger and command below resolves through
    /// it.
    /// </summary>
    private readonly MVVMContext mvvmContext;
    /// <summary>
    /// Shows view-model error texts beside the server URL, user, workspace, mapping and repository
    /// name editors.
    /// </summary>
    private readonly DXErrorProvider errorProvider;
    /// <summary>
    /// These three editors are fields because event handlers and error setters reach them after
    /// construction; all other controls stay constructor locals owned by the layout.
    /// </summary>
    private readonly DComboBoxEdit cbServerUrl;
    private readonly DComboBoxEdit cbUserName;
    private readonly DLookUpEdit edWorkspace;

    #region Constructors

    /// <summary>
    /// Builds controls first, then lays them out, then binds them, so every control exists before
    /// fluent bindings reference it.
    /// </summary>
    public RepositoryEditorPerforceControl(IIocContainer container, IRepositoryInfo repositoryInfo)
    {   
      #region Init Component

      Name = "RepositoryEditorSvn";
      Dock = DockStyle.Fill;
      errorProvider = new DXErrorProvider();
      
      Devart.Windows.Forms.DTableLayoutPanel tlpMain;
      Devart.Windows.Forms.XtraEditors.DLabelControl lbServerUrl, lbUserName, lbPassword;
      Devart.Windows.Forms.XtraEditors.DPasswordEdit edPassword;
      Devart.Windows.Forms.DTableLayoutPanel tlpWorkspace;
      Devart.Windows.Forms.XtraEditors.DSeparator lbWorkspace;
      DevExpress.XtraEditors.Controls.EditorButton enStartSearchWorkspace;
      Devart.Windows.Forms.XtraEditors.DSimpleButton btNewWorkspace;
      Devart.Windows.Forms.XtraEditors.DLabelControl lbSelectedMap, lbRepositoryName;
      Devart.Windows.Forms.XtraEditors.DLookUpEdit cbMapping;
      Devart.Windows.Forms.XtraEditors.DTextEdit edRepositoryName;
      
      // The two constructor parameters are passed, in this order, to the view model's constructor
      // when the context creates it.
      mvvmContext = new MVVMContext
      {
        ContainerControl = this,
        ViewModelType = typeof ( RepositoryEditorPerforceViewModel ),
        ViewModelConstructorParameters = new object[]
        {
          container,
          repositoryInfo
        }
      };
      tlpMain = new Devart.Windows.Forms.DTableLayoutPanel
      {
        Name = "tlpMain"
      };
      lbServerUrl = new Devart.Windows.Forms.XtraEditors.DLabelControl
      {
        Name = "lbServerUrl",
        Text = VersionControlSR.ServerUrlPerforce
      };
      cbServerUrl = new Devart.Windows.Forms.XtraEditors.DComboBoxEdit
      {
        Name = "cbServerUrl"
      };
      // The example URL is shown as a prompt only while the box is empty.
      cbServerUrl.Properties.NullValuePrompt = VersionControlSR.ServerUrlExamplePerforce;
      // The drop-down list is filled on demand when opened, not here.
      cbServerUrl.QueryPopUp += this.OnServerUrlQueryPopUp;
      lbUserName = new Devart.Windows.Forms.XtraEditors.DLabelControl
      {
        Name = "lbUserName",
        Text = VersionControlSR.UserName
      };
      lbPassword = new Devart.Windows.Forms.XtraEditors.DLabelControl
      {
        Name = "lbPassword",
        Text = VersionControlSR.Password
      };
      cbUserName = new Devart.Windows.Forms.XtraEditors.DComboBoxEdit
      {
        Name = "cbUserName"
      };
      cbUserName.QueryPopUp += this.OnUserNameQueryPopUp;
      edPassword = new Devart.Windows.Forms.XtraEditors.DPasswordEdit
      {
        Name = "edPassword"
      };
      tlpWorkspace = new Devart.Windows.Forms.DTableLayoutPanel
      {
        Name = "tlpWorkspace"
      };
      lbWorkspace = new Devart.Windows.Forms.XtraEditors.DSeparator(VersionControlSR.Workspace, DevExpress.Utils.HorzAlignment.Default)
      {
        Name = "lbWorkspace"
      };
      edWorkspace = new Devart.Windows.Forms.XtraEditors.DLookUpEdit
      {
        Name = "edWorkspace"
      };
      // Glyph button inside the workspace editor; Ctrl+R triggers it as well, and it is bound
      // below to RefreshWorkspaces.
      enStartSearchWorkspace = new DevExpress.XtraEditors.Controls.EditorButton(ButtonPredefines.Glyph)
      {
        ImageOptions = 
        {
          Image = ServiceManager.Images.GetImage(43, 14, 14, SkinColors.Dark)
        },
        Shortcut = new DevExpress.Utils.KeyShortcut(( Keys.R | Keys.Control) )
      };
      edWorkspace.Properties.Buttons.Add(enStartSearchWorkspace);
      edWorkspace.Properties.NullText = string.Empty;
      // A single "Name" column plus ValueMember "Name" makes EditValue the Name value of the
      // chosen workspace, so suggested items need a Name member.
      edWorkspace.Properties.Columns.Add(new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name"));
      edWorkspace.Properties.ShowHeader = false;
      edWorkspace.Properties.ShowFooter = false;
      edWorkspace.Properties.ValueMember = "Name";
      // Text typed by the user that matches no suggested workspace is not taken as the editor's
      // value.
      edWorkspace.Properties.AcceptEditorTextAsNewValue = DevExpress.Utils.DefaultBoolean.False;
      // With AutoSuggest, the list comes from QuerySuggestions set in the AutoSuggest handler.
      edWorkspace.Properties.SearchMode = DevExpress.XtraEditors.Controls.SearchMode.AutoSuggest;
      edWorkspace.AutoSuggest += new DevExpress.XtraEditors.Controls.LookUpEditAutoSuggestEventHandler(this.OnWorkspaceAutoSuggest);
      btNewWorkspace = new Devart.Windows.Forms.XtraEditors.DSimpleButton
      {
        Name = "btNewWorkspace",
        Text = VersionControlSR.New
      };
      lbSelectedMap = new Devart.Windows.Forms.XtraEditors.DLabelControl
      {
        Name = "lbSelectedMap",
        Text = VersionControlSR.Mapping
      };
      cbMapping = new Devart.Windows.Forms.XtraEditors.DLookUpEdit
      {
        Name = "cbMapping"
      };
      cbMapping.Properties.NullText = string.Empty;
      cbMapping.Properties.SearchMode = DevExpress.XtraEditors.Controls.SearchMode.AutoSuggest;
      cbMapping.AutoSuggest += new DevExpress.XtraEditors.Controls.LookUpEditAutoSuggestEventHandler(this.OnMappingAutoSuggest);
      // Three columns, with the one at index 2 given the whole percent share so the mapping editor
      // takes the remaining width.
      tlpWorkspace.InitColumnStyles(3, new (int, ColumnStyle)[]
        {
          (2, new ColumnStyle(SizeType.Percent, 100f))
        });
      tlpWorkspace.InitRowStyles(3, Array.Empty<(int, RowStyle)>());
      tlpWorkspace.SuspendLayout();
      // Row 0 holds the separator and row 1 the workspace editor, both spanning all three columns;
      // row 2 holds the New button, the mapping label and the mapping editor.
      tlpWorkspace.SetColumnSpan(lbWorkspace, 3);
      tlpWorkspace.SetColumnSpan(edWorkspace, 3);
      tlpWorkspace.Controls.Add(Paddings.Indent(lbWorkspace, AnchorStyles.Top, 1), 0, 0);
      tlpWorkspace.Controls.Add(edWorkspace, 0, 1);
      tlpWorkspace.Controls.Add(btNewWorkspace, 0, 2);
      tlpWorkspace.Controls.Add(lbSelectedMap, 1, 2);
      tlpWorkspace.Controls.Add(Paddings.Stick(cbMapping, AnchorStyles.Left), 2, 2);
      tlpWorkspace.ResumeLayout();
      
      lbRepositoryName = new Devart.Windows.Forms.XtraEditors.DLabelControl
      {
        Name = "lbRepositoryName",
        Text = VersionControlSR.RepositoryName_Text
      };
      edRepositoryName = new Devart.Windows.Forms.XtraEditors.DTextEdit
      {
        Name = "edRepositoryName"
      };
      tlpMain.SuspendLayout();
      // Two equal columns put user name and password side by side; spanned controls cover both.
      tlpMain.InitColumnStyles(2, new (int, ColumnStyle)[]
        {
          (0, new ColumnStyle(SizeType.Percent, 50f)),
          (1, new ColumnStyle(SizeType.Percent, 50f))
        });
      // Eight rows with row 6 taking the percent share, so extra height goes to the row of the
      // repository name label; row 5 stays empty.
      tlpMain.InitRowStyles(8, new (int, RowStyle)[]
        {
          (6, new RowStyle(SizeType.Percent, 100f))
        });
      tlpMain.SetColumnSpan(lbServerUrl, 2);
      tlpMain.SetColumnSpan(cbServerUrl, 2);
      tlpMain.SetColumnSpan(lbRepositoryName, 2);
      tlpMain.SetColumnSpan(tlpWorkspace, 2);
      tlpMain.SetColumnSpan(edRepositoryName, 2);
      tlpMain.Controls.Add(lbServerUrl, 0, 0);
      tlpMain.Controls.Add(Paddings.Stick(cbServerUrl, AnchorStyles.Top), 0, 1);
      tlpMain.Controls.Add(lbUserName, 0, 2);
      tlpMain.Controls.Add(lbPassword, 1, 2);
      tlpMain.Controls.Add(Paddings.Stick(cbUserName, AnchorStyles.Top), 0, 3);
      tlpMain.Controls.Add(Paddings.Stick(edPassword, AnchorStyles.Top), 1, 3);
      tlpMain.Controls.Add(tlpWorkspace, 0, 4);
      tlpMain.Controls.Add(lbRepositoryName, 0, 6);
      tlpMain.Controls.Add(Paddings.Stick(edRepositoryName, AnchorStyles.Top), 0, 7);
      tlpMain.ResumeLayout();
      Controls.Add(tlpMain);
      
      #endregion

      MVVMContextFluentAPI<RepositoryEditorPerforceViewModel> fluent = mvvmContext.OfType<RepositoryEditorPerforceViewModel>();
      fluent.SetBinding(cbServerUrl, cb => cb.Text, vm => vm.ServerUri);
      // Each error text is applied once from the view model's current value and then tracked by a
      // trigger; without the initial call an error present before binding would stay hidden until
      // it changed.
      errorProvider.SetError(cbServerUrl, fluent.ViewModel.ServerUriErrorText);
      fluent.SetTrigger(viewModel => viewModel.ServerUriErrorText, new Action<string>(this.SetServerUriError));
      // When an existing link is being modified, the server URL, repository name and workspace
      // inputs are disabled together with their labels.
      fluent.SetBinding(cbServerUrl, cb => cb.Enabled, vm => vm.IsNotModifyingExistingLink);
      fluent.SetBinding(lbServerUrl, lb => lb.Enabled, vm => vm.IsNotModifyingExistingLink);
      fluent.SetBinding(edRepositoryName, ed => ed.Text, vm => vm.NameViewModel.Name);
      errorProvider.SetError(edRepositoryName, fluent.ViewModel.NameViewModel.NameErrorText);
      fluent.SetTrigger(viewModel => viewModel.NameViewModel.NameErrorText, new Action<string>(val => errorProvider.SetError(edRepositoryName, val)));
      fluent.SetBinding(edRepositoryName, ed => ed.Enabled, vm => vm.IsNotModifyingExistingLink);
      fluent.SetBinding(lbRepositoryName, lb => lb.Enabled, vm => vm.IsNotModifyingExistingLink);
      fluent.SetBinding(cbUserName, cb => cb.Text, vm => vm.AuthenticationViewModel.User);
      errorProvider.SetError(cbUserName, fluent.ViewModel.AuthenticationViewModel.UserErrorText);
      fluent.SetTrigger(viewModel => viewModel.AuthenticationViewModel.UserErrorText, new Action<string>(this.SetUserError));
      fluent.SetBinding(edPassword, ed => ed.EditValue, vm => vm.AuthenticationViewModel.Password, null, null);
      fluent.SetBinding(edWorkspace, ed => ed.EditValue, vm => vm.Workspace, null, null);
      fluent.SetBinding(edWorkspace, ed => ed.Enabled, vm => vm.IsNotModifyingExistingLink);
      // With no parameter expression, the button and its Ctrl+R shortcut run RefreshWorkspaces
      // with no argument.
      fluent.BindCommand(enStartSearchWorkspace, viewModel => viewModel.RefreshWorkspaces(), ( Expression<Func<RepositoryEditorPerforceViewModel, object>> )null);
      errorProvider.SetError(edWorkspace, fluent.ViewModel.WorkspaceSetErrorText);
      fluent.SetTrigger(viewModel => viewModel.WorkspaceSetErrorText, new Action<string>(this.SetWorkspaceError));
      // The null in the method expression is a placeholder; the form returned by FindForm() is
      // supplied as the command parameter.
      fluent.BindCommand(btNewWorkspace, viewModel => viewModel.NewWorkspace(null), viewModel => this.FindForm());
      errorProvider.SetError(cbMapping, fluent.ViewModel.MappingsErrorText);
      fluent.SetTrigger(viewModel => viewModel.MappingsErrorText, new Action<string>(val => errorProvider.SetError(cbMapping, val)));
      // The mapping editor is bound twice: its item index to SelectedMapping and its value to
      // EditValue.
      fluent.SetBinding(cbMapping, cb => cb.ItemIndex, vm => vm.SelectedMapping);
      fluent.SetBinding(cbMapping, cb => cb.EditValue, vm => vm.EditValue);
      // MappingEnabled switches the mapping editor and its label on and off together.
      fluent.SetBinding(cbMapping, cb => cb.Enabled, vm => vm.MappingEnabled);
      fluent.SetBinding(lbSelectedMap, lb => lb.Enabled, vm => vm.MappingEnabled);
    }
    
    #endregion
    
    /// <summary>
    /// Only an explicit dispose releases the owned context and error provider; base disposal runs
    /// last.
    /// </summary>
    protected override void Dispose(bool disposing)
    {   
      if ( disposing )
      {
        mvvmContext.Dispose();
        errorProvider.Dispose();
      }
      base.Dispose(disposing);
    }

    #region UI

    /// <summary>
    /// Exposes the Perforce view model under the base view-model type.
    /// </summary>
    public override RepositoryEditorViewModel ViewModel => PerforceViewModel;
    
    /// <summary>
    /// Reads the view model from the context on every access rather than caching it.
    /// </summary>
    private RepositoryEditorPerforceViewModel PerforceViewModel => mvvmContext.GetViewModel<RepositoryEditorPerforceViewModel>();

    /// <summary>
    /// Workspace suggestions are supplied only when validation at the Browse level passes;
    /// otherwise QuerySuggestions is left unset.
    /// </summary>
    private void OnWorkspaceAutoSuggest(object sender, LookUpEditAutoSuggestEventArgs e)
    {   
      if ( PerforceViewModel.Validate(ValidationType.Browse) )
      {
        e.QuerySuggestions = PerforceViewModel.GetWorkspacesProvider();
      }
    }
    
    /// <summary>
    /// Mappings need the stricter Connect-level validation before a suggestion provider is
    /// supplied.
    /// </summary>
    private void OnMappingAutoSuggest(object sender, LookUpEditAutoSuggestEventArgs e)
    {   
      if ( PerforceViewModel.Validate(ValidationType.Connect) )
      {
        e.QuerySuggestions = PerforceViewModel.GetMappingsProvider();
      }
    }

    /// <summary>
    /// The list is cleared and rebuilt on every opening, so it reflects the current Urls and
    /// earlier entries do not accumulate; the popup is never cancelled.
    /// </summary>
    private void OnServerUrlQueryPopUp(object sender, CancelEventArgs e)
    {   
      cbServerUrl.Properties.Items.Clear();
      foreach ( string url in PerforceViewModel.Urls )
      {   
        cbServerUrl.Properties.Items.Add(url);
      }
    }
    
    /// <summary>
    /// Same rebuild as the server list, sourced from the view model's Users on every opening.
    /// </summary>
    private void OnUserNameQueryPopUp(object sender, CancelEventArgs e)
    {   
      cbUserName.Properties.Items.Clear();
      foreach ( string user in PerforceViewModel.Users )
      {   
        cbUserName.Properties.Items.Add(user);
      }
    }

    #endregion

    /// <summary>
    /// Trigger target: forwards the current server URI error text to the error provider.
    /// </summary>
    private void SetServerUriError(string error)
    {   
      errorProvider.SetError(cbServerUrl, error);
    }

    /// <summary>
    /// Trigger target for the user name error text.
    /// </summary>
    private void SetUserError(string error)
    {   
      errorProvider.SetError(cbUserName, error);
    }

    /// <summary>
    /// Trigger target for the workspace error text.
    /// </summary>
    private void SetWorkspaceError(string error)
    {   
      errorProvider.SetError(edWorkspace, error);
    }
  }
}
