/*
 * Builds the WinForms editor for a Mercurial repository link. The editor's state lives in a
 * RepositoryEditorMercurialViewModel that an MVVMContext creates from the container and the
 * repository info. If MercurialClient.HasHgInstallied is false, the editor shows only a centered
 * message and creates no inputs. Otherwise it lays out the server URL, the local-folder option and
 * the repository name in a table and binds each control to view-model properties. It also wires
 * the browse button and the URL drop-down to view-model commands, and shows the name's error text
 * on the name field. Dispose releases the context and, if one was created, the error provider.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.MVVM;
using DevExpress.XtraEditors.Controls;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell;
using Devart.Windows.Forms;
using Devart.Windows.Forms.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;

namespace Devart.SytaTor.VersionControl.UI
{
  internal class RepositoryEditorMercurial : RepositoryEditorBase
  {
    private readonly MVVMContext viewModelBindingSet;
    /// <summary>
    /// Stays null when Mercurial is missing, because the constructor returns before creating it.
    /// </summary>
    private readonly DXErrorProvider dxErrorProvider;

    public RepositoryEditorMercurial(IIocContainer container, IRepositoryInfo ri)
    {
      Name = nameof(RepositoryEditorMercurial);
      Dock = DockStyle.Fill;

      // The view model is built with the container and the repository info, in that order.
      viewModelBindingSet = new MVVMContext
      {
        ContainerControl = this,
        ViewModelType = typeof(RepositoryEditorMercurialViewModel),
        ViewModelConstructorParameters = new object[] { container, ri }
      };

      if (!MercurialClient.HasHgInstallied)
      {
        var lbNoHg = new DLabelControl
        {
          AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None,
          Dock = DockStyle.Fill,
          Text = VersionControlSR.NoHg
        };
        lbNoHg.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
        lbNoHg.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;

        Controls.Add(lbNoHg);
        // Returning here leaves the editor with no bindings and no error provider.
        return;
      }

      dxErrorProvider = new DXErrorProvider();

      var repositoryName = new DTextEdit
      {
        Name = "edRepositoryName",
      };

      var localPathButtonEdit = new DButtonEdit
      {
        Name = "edLocal"
      };
      var useLocalCheckEdit = new DCheckEdit
      {
        Name = "chkUseExisting",
        Text = VersionControlRes.RepositoryEditorMercurial_chkUseExisting_Properties_Caption
      };
      var repositoryNameLabel = new DLabelControl
      {
        Name = "lbRepositoryName",
        Text = VersionControlSR.RepositoryName_Text
      };
      var serverUriLabel = new DLabelControl
      {
        Name = "lbServerUrl",
        Text = VersionControlRes.RepositoryEditorMercurial_lbServerUrl_Text
      };

      var tableLayoutPanel = new DTableLayoutPanel
      {
        Name = "tlpMain"
      };

      var serverUriComboBoxEdit = new DComboBoxEdit { Name = "cbServerUrl" };

      serverUriComboBoxEdit.Properties.NullValuePrompt = VersionControlRes.RepositoryEditorMercurial_lbServerUrlExample_Text;

      // Captures the name field so the trigger below can refresh its error icon whenever the error
      // text changes.
      void UpdateErrorProvider(string val) { dxErrorProvider.SetError(repositoryName, val); }

      var viewModel = viewModelBindingSet.OfType<RepositoryEditorMercurialViewModel>();

      tableLayoutPanel.SuspendLayout();

      // Two columns, with the second one stretched so the path editor fills the rest of row 2.
      tableLayoutPanel.InitColumnStyles(2,
        (1, new ColumnStyle { SizeType = SizeType.Percent, Width = 100 })
      );
      // Row 3 holds no control and takes all spare height, so the name label and field sit at the
      // bottom.
      tableLayoutPanel.InitRowStyles(6,
        (3, new RowStyle(SizeType.Percent, 100.0f))
      );

      // The URL and name fields span both columns, while row 2 splits into the checkbox and the
      // path editor.
      tableLayoutPanel.SetColumnSpan(serverUriComboBoxEdit, 2);
      tableLayoutPanel.SetColumnSpan(repositoryName, 2);

      tableLayoutPanel.Controls.Add(serverUriLabel, 0, 0);
      tableLayoutPanel.Controls.Add(serverUriComboBoxEdit.Stick(AnchorStyles.Top), 0, 1);

      tableLayoutPanel.Controls.Add(useLocalCheckEdit, 0, 2);
      tableLayoutPanel.Controls.Add(localPathButtonEdit, 1, 2);

      tableLayoutPanel.Controls.Add(repositoryNameLabel, 0, 4);
      tableLayoutPanel.Controls.Add(repositoryName.Stick(AnchorStyles.Top), 0, 5);

      tableLayoutPanel.ResumeLayout();

      Controls.Add(tableLayoutPanel);

      viewModel.SetBinding(serverUriComboBoxEdit, cb => cb.Text, x => x.ServerUri);
      // The URL box and the path editor are enabled by separate view-model flags driven by the
      // use-existing checkbox.
      viewModel.SetBinding(serverUriComboBoxEdit, cb => cb.Enabled, x => x.IsNotUsingLocalRepository);
      viewModel.SetBinding(useLocalCheckEdit, cb => cb.Checked, x => x.IsUsingLocalRepository);
      viewModel.SetBinding(localPathButtonEdit, ed => ed.Enabled, x => x.IsEdLocalEnabled);
      viewModel.SetBinding(repositoryName, ed => ed.Text, x => x.NameViewModel.Name);
      viewModel.SetBinding(localPathButtonEdit, ed => ed.Text, x => x.LocalFolder);
      // Disables the whole editor while an existing link is being modified.
      viewModel.SetBinding(this, re => re.Enabled, x => x.IsNotModifyingExistingLink);

      // The browse button runs SetLocalFolder with the parent form, found by FindForm when the
      // button is clicked.
      viewModel.BindCommand(localPathButtonEdit.Properties.Buttons[0], x => x.SetLocalFolder(null),
        x => FindForm());

      // Fills the URL list only when the drop-down is about to open, by passing the combo's item
      // collection to InitUrls.
      viewModel
        .WithEvent(serverUriComboBoxEdit, nameof(serverUriComboBoxEdit.QueryPopUp))
        .EventToCommand(x => x.InitUrls(null), args => serverUriComboBoxEdit.Properties.Items);

      // Sets the error from the current text first, so an error that is already present shows
      // before any change.
      dxErrorProvider.SetError(repositoryName, viewModel.ViewModel.NameViewModel.NameErrorText);
      viewModel.SetTrigger(x => x.NameViewModel.NameErrorText, new Action<string>(UpdateErrorProvider));
    }

    /// <summary>
    /// Returns the instance the context created, exposed as the base view-model type.
    /// </summary>
    public override RepositoryEditorViewModel ViewModel =>
      viewModelBindingSet.GetViewModel<RepositoryEditorMercurialViewModel>();

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        viewModelBindingSet.Dispose();

        // Uses the null-conditional operator because the provider only exists when Mercurial is
        // installed.
        dxErrorProvider?.Dispose();
      }

      base.Dispose(disposing);
    }
  }
}
