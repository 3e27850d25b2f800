/*
 * Modal dialog for picking one value from a lookup list. The caller passes the initial value and
 * caption, fills the list through LookupProperties, and shows the dialog. After closing, the
 * caller checks DialogResult and reads Result.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;

namespace Devart.SytaTor.UI.Editors
{
    public class CustomLookUpEditor : SizeableDialog
    {
        private SimpleButton btCancel;
        private SimpleButton btOk;
        private LabelControl lbCaption;
        private LookUpEdit cbIntValue;
        private System.Windows.Forms.TableLayoutPanel tlpLayout;
        private System.ComponentModel.Container components;

        /// <summary>
        /// SetLocalizable runs after InitializeComponent so the localized texts replace the
        /// designer's hard-coded ones.
        /// </summary>
        public CustomLookUpEditor(object editValue, string paramCaption)
        {
            InitializeComponent();
            SetLocalizable();
            HelpKeyword = CommonHelpKeywords.OptionValueEditor;
            lbCaption.Text = paramCaption;
            cbIntValue.EditValue = editValue;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Reflects the current selection however the dialog was closed, so callers must check
        /// DialogResult first.
        /// </summary>
        public object Result => this.cbIntValue.EditValue;

        /// <summary>
        /// The caller configures the data source here. Text editing is disabled, so only listed
        /// values can be chosen.
        /// </summary>
        public RepositoryItemLookUpEdit LookupProperties => this.cbIntValue.Properties;

        private void InitializeComponent()
        {
            this.lbCaption = new LabelControl();
            this.cbIntValue = new LookUpEdit();
            this.btOk = new SimpleButton();
            this.btCancel = new SimpleButton();
            this.tlpLayout = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.cbIntValue.Properties)).BeginInit();
            this.tlpLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbCaption
            // 
            this.lbCaption.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lbCaption.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.tlpLayout.SetColumnSpan(this.lbCaption, 3);
            this.lbCaption.Location = new System.Drawing.Point(2, 0);
            this.lbCaption.Margin = new System.Windows.Forms.Padding(2, 0, 0, 8);
            this.lbCaption.Name = "lbCaption";
            this.lbCaption.Size = new System.Drawing.Size(320, 0);
            this.lbCaption.TabIndex = 0;
            // 
            // cbIntValue
            // 
            this.tlpLayout.SetColumnSpan(this.cbIntValue, 3);
            this.cbIntValue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cbIntValue.Margin = new System.Windows.Forms.Padding(0);
            this.cbIntValue.Name = "cbIntValue";
            this.cbIntValue.Size = new System.Drawing.Size(100, 20);
            this.cbIntValue.TabIndex = 1;
            this.cbIntValue.Visible = true;
            this.cbIntValue.Properties.TextEditStyle = TextEditStyles.DisableTextEditor; //so it doesn't allow us to add a value that isn't defined.
            this.cbIntValue.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton(ButtonPredefines.Combo)});
            // 
            // btOk
            // 
            this.btOk.Location = new System.Drawing.Point(160, 56);
            this.btOk.Margin = new System.Windows.Forms.Padding(0, 8, 8, 0);
            this.btOk.Name = "btOk";
            this.btOk.Size = new System.Drawing.Size(79, 25);
            this.btOk.TabIndex = 2;
            this.btOk.Text = "OK";
            this.btOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(247, 56);
            this.btCancel.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 25);
            this.btCancel.TabIndex = 3;
            this.btCancel.Text = "Cancel";
            // 
            // tlpLayout
            // 
            this.tlpLayout.AutoSize = true;
            this.tlpLayout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpLayout.ColumnCount = 3;
            this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpLayout.Controls.Add(this.btCancel, 2, 3);
            this.tlpLayout.Controls.Add(this.lbCaption, 0, 0);
            this.tlpLayout.Controls.Add(this.cbIntValue, 0, 1);
            this.tlpLayout.Controls.Add(this.btOk, 1, 3);
            this.tlpLayout.Location = new System.Drawing.Point(8, 8);
            this.tlpLayout.Margin = new System.Windows.Forms.Padding(8);
            this.tlpLayout.Name = "tlpLayout";
            this.tlpLayout.RowCount = 4;
            this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpLayout.Size = new System.Drawing.Size(322, 81);
            this.tlpLayout.TabIndex = 1;
            // 
            // CustomValueEditor
            // 
            this.AcceptButton = this.btOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(340, 98);
            this.Controls.Add(this.tlpLayout);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "CustomValueEditor";
            this.Text = "Edit Value";
            ((System.ComponentModel.ISupportInitialize)(this.cbIntValue.Properties)).EndInit();
            this.tlpLayout.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Overrides the button and window texts set in InitializeComponent.
        /// </summary>
        private void SetLocalizable()
        {
            this.btOk.Text = UIRes.CustomLookUpEditor_btOk_Text;
            this.btCancel.Text = UIRes.CustomLookUpEditor_btCancel_Text;
            this.Text = UIRes.CustomLookUpEditor_this_Text;
        }
    }
}
