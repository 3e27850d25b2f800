/*
 * Builds the command-line variant of the repository editor panel and connects it to its view
 * model. A one-column, seven-row table holds, in order, a database-folder button edit, a read-only
 * preset combo box, a plain text editor that fills the only stretching row, and a repository-name
 * text box. A DevExpress MVVMContext creates a RepositoryEditorCommandLineViewModel from the text
 * editor and the repository info. Two-way bindings sync the folder, name and preset index, while
 * triggers push the view model's error texts into a DXErrorProvider. The context and the error
 * provider live as long as the control and are released in Dispose.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Windows.Forms;
using Devart.Windows.Forms.XtraEditors;
using DevExpress.Utils.MVVM;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Repository;

namespace Devart.SytaTor.VersionControl.UI.RepositoryEditor
{
    /// <summary>
    /// Lets hosting code reach the editor's view model through the RepositoryEditorViewModel base
    /// type, whichever concrete editor control it holds.
    /// </summary>
    internal abstract class RepositoryEditorControlBase : ScalableControl
    {
        public abstract RepositoryEditorViewModel ViewModel { get; }
    }

    internal class RepositoryEditorCommandLine : RepositoryEditorControlBase
    {
        public RepositoryEditorCommandLine(IIocContainer container, IRepositoryInfo repositoryInfo)
        {
            this.Name = "RepositoryEditorCommandLine";
            this.Dock = DockStyle.Fill;
            DTableLayoutPanel dTableLayoutPanel = new DTableLayoutPanel
            {
                Name = "tlpMain"
            };
            // Paired with ResumeLayout below, so the table is laid out once after all seven rows
            // are filled, not after each Add.
            dTableLayoutPanel.SuspendLayout();
            dTableLayoutPanel.InitColumnStyles(1, new global::System.ValueTuple<int, ColumnStyle>[]
            {
                new global::System.ValueTuple<int, ColumnStyle>(0, new ColumnStyle(SizeType.Percent, 100f))
            });
            // Row 4 is the only row given a percent style, and the text editor goes there, so it
            // takes up whatever height the other rows leave.
            dTableLayoutPanel.InitRowStyles(7, new global::System.ValueTuple<int, RowStyle>[]
            {
                new global::System.ValueTuple<int, RowStyle>(4, new RowStyle(SizeType.Percent, 100f))
            });
            DLabelControl c = new DLabelControl
            {
                Name = "lbDatabaseFolder",
                Text = VersionControlSR.DatabaseFolder
            };
            dTableLayoutPanel.Controls.Add(c, 0, 0);
            DButtonEdit dButtonEdit = new DButtonEdit
            {
                Name = "edDatabaseFolder"
            };
            ((ButtonEdit)dButtonEdit).Properties.NullValuePrompt = VersionControlSR.DatabaseFolderExampleCmd;
            dTableLayoutPanel.Controls.Add(Paddings.Stick(dButtonEdit, AnchorStyles.Top), 0, 1);
            DLabelControl c2 = new DLabelControl
            {
                Name = "lbConfig",
                Text = VersionControlSR.CommandLineConfig
            };
            dTableLayoutPanel.Controls.Add(c2, 0, 2);
            DComboBoxEdit dComboBoxEdit = new DComboBoxEdit
            {
                Name = "cbConfig"
            };
            RepositoryItemComboBox properties = dComboBoxEdit.Properties;
            // The text box is disabled, so the user can only choose one of the preset items. The
            // binding at the end of the constructor then maps that choice to PresetSelectedIndex.
            properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            properties.Items.AddRange(RepositoryEditorCommandLineViewModel.Presets);
            dTableLayoutPanel.Controls.Add(Paddings.Stick(dComboBoxEdit, AnchorStyles.Top), 0, 3);
            // The editor is created with no document view. The same instance is later passed to
            // the view model's constructor, so the view model works with the text the user sees.
            ITextEditor textEditor = (ITextEditor)ServiceManager.TextEditors.CreateEditor(TextEditorType.Text, (IDocumentView)null);
            ((IPropertyProvider)textEditor).SetProperty("Inplaced", true);
            Control control = (Control)textEditor;
            control.Margin = Paddings.DefaultMargin;
            // Anchoring on all four sides makes the editor stretch with the percent-sized row.
            dTableLayoutPanel.Controls.Add(Paddings.Stick(control, AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right), 0, 4);
            DLabelControl c3 = new DLabelControl
            {
                Name = "lbRepositoryName",
                Text = VersionControlSR.RepositoryName
            };
            dTableLayoutPanel.Controls.Add(c3, 0, 5);
            DTextEdit dTextEdit = new DTextEdit
            {
                Name = "edRepositoryName"
            };
            dTableLayoutPanel.Controls.Add(Paddings.Stick(dTextEdit, AnchorStyles.Top), 0, 6);
            dTableLayoutPanel.ResumeLayout();
            base.Controls.Add(dTableLayoutPanel);
            this._dxErrorProvider = new DXErrorProvider();
            // The constructor parameters are passed in this order, text editor then repository
            // info, so they must match a constructor of RepositoryEditorCommandLineViewModel.
            MVVMContext context = (this._viewModelContext = new MVVMContext
            {
                ContainerControl = this,
                ViewModelType = typeof(RepositoryEditorCommandLineViewModel),
                ViewModelConstructorParameters = new object[]
                {
                    textEditor,
                    repositoryInfo
                }
            });
            MVVMContextFluentAPI<RepositoryEditorCommandLineViewModel> mvvmcontextFluentAPI = context.OfType<RepositoryEditorCommandLineViewModel>();
            mvvmcontextFluentAPI.SetBinding<DButtonEdit, string>(dButtonEdit, (DButtonEdit ed) => ed.Text, (RepositoryEditorCommandLineViewModel viewModel) => viewModel.LocalFolderViewModel.Folder);
            // While IsNotModifyingExistingLink is false, both the folder and name fields are
            // disabled. The same property drives both.
            mvvmcontextFluentAPI.SetBinding<DButtonEdit, bool>(dButtonEdit, (DButtonEdit ed) => ed.Enabled, (RepositoryEditorCommandLineViewModel viewModel) => viewModel.IsNotModifyingExistingLink);
            // Binds the first button of the edit to BrowseDatabaseFolder. The null in the command
            // expression is only a placeholder; at execution time the third lambda supplies the
            // argument, which is the form that hosts this control, found by FindForm.
            mvvmcontextFluentAPI.BindCommand((ISupportCommandBinding)((ButtonEdit)dButtonEdit).Properties.Buttons[0], (RepositoryEditorCommandLineViewModel viewModel) => viewModel.BrowseDatabaseFolder((Form)null), (RepositoryEditorCommandLineViewModel viewModel) => this.FindForm());
            // Sets the error from the view model's current folder error text straight away, so the
            // indicator matches its state without waiting for the trigger below.
            this._dxErrorProvider.SetError(dButtonEdit, mvvmcontextFluentAPI.ViewModel.LocalFolderViewModel.FolderErrorText);
            mvvmcontextFluentAPI.SetTrigger<string>((RepositoryEditorCommandLineViewModel viewModel) => viewModel.LocalFolderViewModel.FolderErrorText, delegate(string val)
            {
                this._dxErrorProvider.SetError(dButtonEdit, val);
            });
            mvvmcontextFluentAPI.SetBinding<DTextEdit, string>(dTextEdit, (DTextEdit ed) => ed.Text, (RepositoryEditorCommandLineViewModel viewModel) => viewModel.NameViewModel.Name);
            mvvmcontextFluentAPI.SetBinding<DTextEdit, bool>(dTextEdit, (DTextEdit ed) => ed.Enabled, (RepositoryEditorCommandLineViewModel viewModel) => viewModel.IsNotModifyingExistingLink);
            // Seeds the name error the same way as the folder error before the trigger takes over.
            this._dxErrorProvider.SetError(dTextEdit, mvvmcontextFluentAPI.ViewModel.NameViewModel.NameErrorText);
            mvvmcontextFluentAPI.SetTrigger<string>((RepositoryEditorCommandLineViewModel viewModel) => viewModel.NameViewModel.NameErrorText, delegate(string val)
            {
                this._dxErrorProvider.SetError(dTextEdit, val);
            });
            mvvmcontextFluentAPI.SetBinding<DComboBoxEdit, int>(dComboBoxEdit, (DComboBoxEdit cb) => cb.SelectedIndex, (RepositoryEditorCommandLineViewModel viewModel) => viewModel.PresetSelectedIndex);
        }

        /// <summary>
        /// Returns the view model instance that the MVVMContext created, typed as the shared base
        /// class for callers.
        /// </summary>
        public override RepositoryEditorViewModel ViewModel
        {
            get
            {
                return this._viewModelContext.GetViewModel<RepositoryEditorViewModel>();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only when called with disposing true are the context and the error provider
            // released, before the base control is torn down.
            if (disposing)
            {
                this._viewModelContext.Dispose();
                this._dxErrorProvider.Dispose();
            }
            base.Dispose(disposing);
        }

        private readonly MVVMContext _viewModelContext;

        private readonly DXErrorProvider _dxErrorProvider;
    }
}
