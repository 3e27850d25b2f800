/*
 * Shows an "Add Profile" dialog for a profile name, a file path and an activate flag, and leaves
 * the logic to an AddProfileViewModel. The MVVM context creates that view model from the type and
 * constructor parameters passed in. The constructor builds the layout, swaps the designer text for
 * localized resources, and then wires the controls to the view model. Editor values are bound to
 * view model properties. OK and the path editor's button run view model commands, while OK's
 * enabled state, the title and the error icons follow the view model.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.MVVM;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using Devart.SytaTor.UI.OptionsProfileDialog.ViewModel;
using Devart.Shell.Controls;
using Devart.Shell.Core.Mvvm;
using Devart.Shell.UI.XtraEditors;
using static Devart.SytaTor.UIRes;

namespace Devart.SytaTor.UI.OptionsProfileDialog {
    /// <summary>
    /// The "Add Profile" dialog.
    /// </summary>
    internal class AddProfileDialog:SizeableDialog {
        private IContainer components;
        private LabelControl lbProfileName;
        private LabelControl lbPath;
        private DSimpleButton btOk;
        private DSimpleButton btCancel;
        private TextEdit edProfileName;
        private ButtonEdit edFilePath;
        private TableLayoutPanel tlpMain;
        private TableLayoutPanel tlpButtons;
        private BorderControl borderControl;
        private CheckEdit chbActivate;
        private MVVMContext mvvmContext;
        private DXErrorProvider errorProvider;

        /// <summary>
        /// Order matters here: LocalizeForm must run after InitializeComponent because it
        /// overwrites the designer text. The view model type and parameters must be set before the
        /// fluent API first reads the view model.
        /// </summary>
        public AddProfileDialog(IViewModelInfo viewModelInfo,string helpKeyword=null) {
            InitializeComponent();
            LocalizeForm();
            HelpKeyword=helpKeyword;
            edProfileName.Properties.MaxLength=80;
            mvvmContext.ViewModelType=viewModelInfo.ModelType;
            mvvmContext.ViewModelConstructorParameters=viewModelInfo
                .ModelConstructorParameters;
            MVVMContextFluentAPI<AddProfileViewModel> fluent = mvvmContext.OfType<AddProfileViewModel>();
            // Buttons[0] is the single editor button added in InitializeComponent. Both commands
            // receive this dialog as their parameter.
            fluent.BindCommand(edFilePath.Properties.Buttons[0],
                (x) => x.SelectFilePath(null), x => this);
            fluent.BindCommand(btOk, (x) => x.ApplyChanges(null), x => this);
            fluent.SetBinding(edProfileName, ed=>ed.Text,
                vm => vm.ProfileName);
            fluent.SetBinding(edFilePath, ed=>ed.Text,
                vm => vm.FilePath);
            fluent.SetBinding(chbActivate, chb=>chb.Checked,
                vm => vm.Activate);
            fluent.SetBinding(btOk, bt=>bt.Enabled,vm=>vm.IsValid);
            // For example, the name "Dev" gives the title "'Dev' - " followed by the localized
            // title. A null or empty name shows the localized title alone.
            fluent.SetBinding(this, dlg => dlg.Text, vm => vm.ProfileName,
                profileName => string.IsNullOrEmpty(profileName)
                    ? AddProfileDialog_this_Text
                    : "'"+profileName+"' - "+AddProfileDialog_this_Text);
            // The errors are set once from the view model's current state, and the triggers below
            // update them when those properties change.
            errorProvider.SetError(edProfileName,
                fluent.ViewModel.ProfileNameError);
            errorProvider.SetError(edFilePath,
                fluent.ViewModel.FilePathError);
            fluent.SetTrigger(x => x.ProfileNameError,
                a => errorProvider.SetError(edProfileName, a));
            fluent.SetTrigger(x => x.FilePathError,
                a => errorProvider.SetError(edFilePath, a));
        }

        /// <summary>
        /// The components container owns mvvmContext and errorProvider, so disposing it releases
        /// both.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing&&(components!=null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Designer

        private void InitializeComponent() {
            components=new Container();
            mvvmContext=new MVVMContext(components);
            errorProvider=new DXErrorProvider(components);
            tlpMain=new TableLayoutPanel();
            lbProfileName=new LabelControl();
            lbPath=new LabelControl();
            edProfileName=new TextEdit();
            edFilePath=new ButtonEdit();
            chbActivate=new CheckEdit();
            tlpButtons=new TableLayoutPanel();
            btCancel=new DSimpleButton();
            btOk=new DSimpleButton();
            borderControl=new BorderControl();
            ((ISupportInitialize)mvvmContext).BeginInit();
            ((ISupportInitialize)errorProvider).BeginInit();
            tlpMain.SuspendLayout();
            ((ISupportInitialize)edProfileName).BeginInit();
            ((ISupportInitialize)edProfileName.Properties).BeginInit();
            ((ISupportInitialize)edFilePath).BeginInit();
            ((ISupportInitialize)edFilePath.Properties).BeginInit();
            ((ISupportInitialize)chbActivate).BeginInit();
            ((ISupportInitialize)chbActivate.Properties).BeginInit();
            tlpButtons.SuspendLayout();
            SuspendLayout();
            // mvvmContext
            mvvmContext.ContainerControl=this;
            // errorProvider
            errorProvider.ContainerControl=this;
            // tlpMain
            tlpMain.AutoSize=true;
            tlpMain.AutoSizeMode=AutoSizeMode.GrowAndShrink;
            tlpMain.ColumnCount=2;
            tlpMain.ColumnStyles.Add(new ColumnStyle());
            tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,100f));
            tlpMain.Controls.Add(lbProfileName,0,0);
            tlpMain.Controls.Add(lbPath,0,1);
            tlpMain.Controls.Add(edProfileName,1,0);
            tlpMain.Controls.Add(edFilePath,1,1);
            tlpMain.Controls.Add(chbActivate,1,2);
            tlpMain.Dock=DockStyle.Fill;
            tlpMain.Location=new Point(0,0);
            tlpMain.Margin=new Padding(0);
            tlpMain.Name="tlpMain";
            tlpMain.Padding=new Padding(12);
            tlpMain.RowCount=3;
            tlpMain.RowStyles.Add(new RowStyle());
            tlpMain.RowStyles.Add(new RowStyle());
            tlpMain.RowStyles.Add(new RowStyle(SizeType.Percent,100f));
            tlpMain.Size=new Size(354,94);
            tlpMain.TabIndex=0;
            // lbProfileName
            lbProfileName.Anchor=AnchorStyles.Left;
            lbProfileName.Location=new Point(12,15);
            lbProfileName.Margin=new Padding(0,0,4,8);
            lbProfileName.Name="lbProfileName";
            lbProfileName.Size=new Size(31,13);
            lbProfileName.TabIndex=0;
            lbProfileName.Text="&Name:";
            // lbPath
            lbPath.Anchor=AnchorStyles.Left;
            lbPath.Location=new Point(12,43);
            lbPath.Margin=new Padding(0,0,4,8);
            lbPath.Name="lbPath";
            lbPath.Size=new Size(45,13);
            lbPath.TabIndex=4;
            lbPath.Text="File &Path:";
            // edProfileName
            edProfileName.Anchor=AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right;
            edProfileName.Location=new Point(61,12);
            edProfileName.Margin=new Padding(0,0,0,8);
            edProfileName.Name="edProfileName";
            edProfileName.Size=new Size(281,20);
            edProfileName.TabIndex=1;
            // edFilePath
            edFilePath.Anchor=AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right;
            edFilePath.Location=new Point(61,40);
            edFilePath.Margin=new Padding(0,0,0,8);
            edFilePath.Name="edFilePath";
            edFilePath.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton()});
            edFilePath.Size=new Size(281,20);
            edFilePath.TabIndex=3;
            // chbActivate
            chbActivate.Location=new Point(61,68);
            chbActivate.Margin=new Padding(0,0,0,8);
            chbActivate.Name="chbActivate";
            chbActivate.Properties.AutoWidth=true;
            chbActivate.Properties.Caption="&Set Active";
            chbActivate.Size=new Size(71,19);
            chbActivate.TabIndex=4;
            // tlpButtons
            tlpButtons.AutoSize=true;
            tlpButtons.AutoSizeMode=AutoSizeMode.GrowAndShrink;
            tlpButtons.ColumnCount=2;
            tlpButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,100f));
            tlpButtons.ColumnStyles.Add(new ColumnStyle());
            tlpButtons.Controls.Add(btCancel,1,1);
            tlpButtons.Controls.Add(btOk,0,1);
            tlpButtons.Controls.Add(borderControl,0,0);
            tlpButtons.Dock=DockStyle.Bottom;
            tlpButtons.Location=new Point(0,94);
            tlpButtons.Margin=new Padding(0,8,0,0);
            tlpButtons.Name="tlpButtons";
            tlpButtons.RowCount=2;
            tlpButtons.RowStyles.Add(new RowStyle());
            tlpButtons.RowStyles.Add(new RowStyle(SizeType.Percent,100f));
            tlpButtons.Size=new Size(354,40);
            tlpButtons.TabIndex=9;
            // btCancel
            btCancel.Anchor=AnchorStyles.Top|AnchorStyles.Right;
            btCancel.CausesValidation=false;
            btCancel.DialogResult=DialogResult.Cancel;
            btCancel.Location=new Point(271,9);
            btCancel.Margin=new Padding(0,8,8,8);
            btCancel.Name="btCancel";
            btCancel.TabIndex=8;
            btCancel.Text="&Cancel";
            // btOk
            btOk.Anchor=AnchorStyles.Top|AnchorStyles.Right;
            btOk.Location=new Point(188,9);
            btOk.Margin=new Padding(0,8,8,8);
            btOk.Name="btOk";
            btOk.TabIndex=7;
            btOk.Text="&OK";
            // borderControl
            borderControl.Anchor=AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right;
            tlpButtons.SetColumnSpan(borderControl,3);
            borderControl.Location=new Point(0,0);
            borderControl.Margin=new Padding(0);
            borderControl.Name="borderControl";
            borderControl.Size=new Size(354,1);
            borderControl.TabIndex=9;
            // AddProfileDialog
            AcceptButton=btOk;
            AccessibleRole=AccessibleRole.Dialog;
            AutoScaleDimensions=new SizeF(6f,13f);
            CancelButton=btCancel;
            ClientSize=new Size(354,134);
            Controls.Add(tlpMain);
            Controls.Add(tlpButtons);
            FormBorderStyle=FormBorderStyle.FixedDialog;
            Name="AddProfileDialog";
            Text="Add Profile";
            ((ISupportInitialize)mvvmContext).EndInit();
            ((ISupportInitialize)errorProvider).EndInit();
            tlpMain.ResumeLayout(false);
            tlpMain.PerformLayout();
            ((ISupportInitialize)edProfileName.Properties).EndInit();
            ((ISupportInitialize)edProfileName).EndInit();
            ((ISupportInitialize)edFilePath.Properties).EndInit();
            ((ISupportInitialize)edFilePath).EndInit();
            ((ISupportInitialize)chbActivate.Properties).EndInit();
            ((ISupportInitialize)chbActivate).EndInit();
            tlpButtons.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion

        #region Localization

        /// <summary>
        /// Replaces the designer text with UIRes strings, including the base title that the title
        /// binding also uses.
        /// </summary>
        private void LocalizeForm() {
            lbProfileName.Text=AddProfileDialog_lbProfileName_Text;
            lbPath.Text=AddProfileDialog_lbPath_Text;
            chbActivate.Properties.Caption=AddProfileDialog_chbActivate_Properties_Caption;
            btCancel.Text=AddProfileDialog_btCancel_Text;
            btOk.Text=AddProfileDialog_btOk_Text;
            Text=AddProfileDialog_this_Text;
        }
        #endregion
    }
}
