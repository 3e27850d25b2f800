/*
 * Builds the fixed-size layout of the add-profile dialog in code: a two-column table of labelled
 * inputs, a one-pixel border line and a bottom row of buttons, plus a component container holding
 * the MVVM context and the error provider. The inputs, OK button, context and error provider are
 * kept in protected readonly fields so that a derived dialog can bind them once this constructor
 * has run. Dispose releases the container and what it holds.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Devart.Shell.Controls;
using Devart.Windows.Forms;
using Devart.Windows.Forms.XtraEditors;
using DevExpress.Utils.MVVM;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Mask;

namespace Devart.SytaTor.UI.OptionsProfileDialog.Views {
    internal class AddProfileDialogBase : SizeableDialog {
        /// <summary>
        /// Owns mvvmContext and errorProvider, which are created with it, so disposing it in
        /// Dispose releases both.
        /// </summary>
        protected readonly IContainer components;
        protected readonly MVVMContext mvvmContext;
        protected readonly DXErrorProvider errorProvider;
        protected readonly DTextEdit profileNameEdit;
        protected readonly DButtonEdit filePathEdit;
        protected readonly DCheckEdit activateCheck;
        protected readonly DSimpleButton okButton;

        public AddProfileDialogBase() {
            this.ClientSize = new Size(360, 140);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;

            DTableLayoutPanel tlpMain = new DTableLayoutPanel() {
                Name = "tlpMain",
                Dock = DockStyle.Fill,
                RowCount = 4,
                ColumnCount = 2,
                Padding = Paddings.DefaultPadding
            };
            tlpMain.SuspendLayout();

            // The label column sizes to its content and the input column takes all remaining
            // width.
            tlpMain.ColumnStyles.Add(new ColumnStyle());
            tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            tlpMain.RowStyles.Add(new RowStyle());
            tlpMain.RowStyles.Add(new RowStyle());
            tlpMain.RowStyles.Add(new RowStyle());
            // Rows 0 to 2 hold the three inputs; this last 100% row absorbs any extra height so
            // the inputs are not stretched.
            tlpMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100));

            DLabelControl lbProfileName = new DLabelControl();
            lbProfileName.Name = "lbProfileName";
            lbProfileName.Text = Devart.SytaTor.UIRes.AddProfileDialog_lbProfileName_Text;
            tlpMain.Controls.Add(lbProfileName, 0, 0);

            DTextEdit edProfileName = new DTextEdit();
            edProfileName.Name = "edProfileName";
            this.profileNameEdit = edProfileName;
            // Limits typed profile names to 80 characters.
            this.profileNameEdit.Properties.MaxLength = 80;
            tlpMain.Controls.Add(profileNameEdit.Stick(AnchorStyles.Left), 1, 0);

            DLabelControl lbPath = new DLabelControl();
            lbPath.Name = "lbPath";
            lbPath.Text = Devart.SytaTor.UIRes.AddProfileDialog_lbPath_Text;
            tlpMain.Controls.Add(lbPath, 0, 1);

            DButtonEdit edFilePath = new DButtonEdit();
            edFilePath.Name = "edFilePath";
            this.filePathEdit = edFilePath;
            tlpMain.Controls.Add(filePathEdit.Stick(AnchorStyles.Left), 1, 1);

            DCheckEdit chbActivate = new DCheckEdit();
            chbActivate.Name = "chbActivate";
            chbActivate.Text = Devart.SytaTor.UIRes.AddProfileDialog_chbActivate_Properties_Caption;
            this.activateCheck = chbActivate;
            tlpMain.Controls.Add(activateCheck.Stick(AnchorStyles.Left), 1, 2);

            tlpMain.ResumeLayout(false);
            // WinForms docks controls from the last added backwards, so tlpButtons, added last,
            // takes the very bottom, the border sits just above it, and tlpMain, added first,
            // fills what is left.
            this.Controls.Add(tlpMain);

            BorderControl borderMain = new BorderControl() {
                Dock = DockStyle.Bottom,
                Name = "borderControl",
                Height = 1
            };
            this.Controls.Add(borderMain);

            DTableLayoutPanel tlpButtons = new DTableLayoutPanel() {
                Name = "tlpButtons",
                RowCount = 1,
                ColumnCount = 2,
                Dock = DockStyle.Bottom,
                Padding = Paddings.DefaultPadding
            };
            tlpButtons.SuspendLayout();

            // The 100% first column pushes the right-anchored OK button against the auto-sized
            // Cancel column at the right edge.
            tlpButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            tlpButtons.ColumnStyles.Add(new ColumnStyle());

            tlpButtons.RowStyles.Add(new RowStyle());

            DSimpleButton btOk = new DSimpleButton() {
                Anchor = AnchorStyles.Right,
                Name = "btOk",
                Text = Devart.SytaTor.UIRes.AddProfileDialog_btOk_Text
            };
            // Enter presses OK, but with no DialogResult set, OK does not close the form on its
            // own.
            this.AcceptButton = btOk;
            this.okButton = btOk;
            tlpButtons.Controls.Add(btOk, 0, 0);

            // CausesValidation false lets Cancel close the form even while an input fails
            // validation; DialogResult.Cancel closes it, and Escape does the same through
            // CancelButton.
            DSimpleButton btCancel = new DSimpleButton() {
                Anchor = AnchorStyles.Right,
                Name = "btCancel",
                Text = Devart.SytaTor.UIRes.AddProfileDialog_btCancel_Text,
                CausesValidation = false,
                DialogResult = DialogResult.Cancel
            };
            this.CancelButton = btCancel;
            tlpButtons.Controls.Add(btCancel, 1, 0);

            tlpButtons.ResumeLayout(false);
            this.Controls.Add(tlpButtons);

            // Created after the controls; setting ContainerControl to this ties both the context
            // and the error provider to this form.
            components = new Container();
            mvvmContext = new MVVMContext(components) {
                ContainerControl = this,
            };
            errorProvider = new DXErrorProvider(components) {
                ContainerControl = this,
            };
        }

        protected override void Dispose(bool disposing) {
            // Managed components are released only on explicit disposal; the finalizer path goes
            // straight to the base class.
            if (disposing) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
