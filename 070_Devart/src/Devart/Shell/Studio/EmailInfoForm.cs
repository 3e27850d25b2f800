/*
 * A fixed-size dialog with a wrapping prompt label, one text box and OK and Cancel buttons, from
 * which the caller reads Email after showing it. Right after the layout is built, the designer's
 * button and caption texts are replaced by resource strings.
 */
namespace Devart.Shell.Studio {
    using System;
    using Devart.Shell;
    using Devart.Shell.Controls;
    using DevExpress.Utils;
    using DevExpress.XtraEditors;
    
    
    internal class EmailInfoForm : SizeableDialog {
        private string defaultEmail = string.Empty;
        private System.ComponentModel.Container components = null;
        
        private SimpleButton btOk;

        private SimpleButton btCancel;

        private LabelControl lbUserEmail;

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;

        private TextEdit edUserMail;
        /// <summary>
        /// Returns the typed text with each line feed turned into the platform newline sequence.
        /// When the box is empty it falls back to defaultEmail, which starts as an empty string.
        /// </summary>
        public string Email {
            get {
                if ((string.IsNullOrEmpty(this.edUserMail.Text) == false)) {
                    return this.edUserMail.Text.Replace("\n", Environment.NewLine);
                }
                return this.defaultEmail;
            }
        }
        
        public EmailInfoForm() {
            this.InitializeComponent();
            this.LocalizeComponent();
            // The prompt is set after LocalizeComponent, so it comes from ShellSR rather than from
            // the designer.
            this.lbUserEmail.Text = ShellSR.EmailSuggestion_Text;
        }
        
        protected override void Dispose(bool a) {
            if ((a && this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(a);
        }
        
        private void InitializeComponent() {
            this.btOk = new SimpleButton();
            this.btCancel = new SimpleButton();
            this.lbUserEmail = new LabelControl();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.edUserMail = new TextEdit();
            this.tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edUserMail)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edUserMail.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // btOk
            // 
            this.btOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btOk.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.btOk.Location = new System.Drawing.Point(174, 62);
            this.btOk.Margin = new System.Windows.Forms.Padding(3, 4, 3, 3);
            this.btOk.Name = "btOk";
            this.btOk.Size = new System.Drawing.Size(75, 23);
            this.btOk.TabIndex = 4;
            this.btOk.Text = "OK";
            // 
            // btCancel
            // 
            this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(256, 62);
            this.btCancel.Margin = new System.Windows.Forms.Padding(4, 4, 3, 3);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 5;
            this.btCancel.Text = "Cancel";
            // 
            // lbUserEmail
            // 
            this.lbUserEmail.Appearance.Options.UseTextOptions = true;
            this.lbUserEmail.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.lbUserEmail.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.tableLayoutPanel.SetColumnSpan(this.lbUserEmail, 2);
            this.lbUserEmail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbUserEmail.Location = new System.Drawing.Point(3, 3);
            this.lbUserEmail.Margin = new System.Windows.Forms.Padding(3, 3, 3, 4);
            this.lbUserEmail.Name = "lbUserEmail";
            this.lbUserEmail.Size = new System.Drawing.Size(328, 1);
            this.lbUserEmail.TabIndex = 8;
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.Controls.Add(this.lbUserEmail, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.btCancel, 1, 2);
            this.tableLayoutPanel.Controls.Add(this.btOk, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.edUserMail, 0, 1);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(5, 0);
            this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 3;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.Size = new System.Drawing.Size(334, 88);
            this.tableLayoutPanel.TabIndex = 10;
            // 
            // edUserMail
            // 
            this.edUserMail.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right))));
            this.tableLayoutPanel.SetColumnSpan(this.edUserMail, 2);
            this.edUserMail.Location = new System.Drawing.Point(3, 10);
            this.edUserMail.Name = "edUserMail";
            this.edUserMail.Size = new System.Drawing.Size(328, 20);
            this.edUserMail.TabIndex = 1;
            // 
            // EmailInfoForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(344, 91);
            this.Controls.Add(this.tableLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximumSize = new System.Drawing.Size(360, 130);
            this.MinimumSize = new System.Drawing.Size(360, 130);
            this.Name = "EmailInfoForm";
            this.Padding = new System.Windows.Forms.Padding(5, 0, 5, 3);
            this.Text = "Email Information";
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edUserMail.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edUserMail)).EndInit();
            this.ResumeLayout(false);
        }
        
        private void LocalizeComponent() {
            this.btOk.Text = ShellRes.EmailInfoForm_btOk_Text;
            this.btCancel.Text = ShellRes.EmailInfoForm_btCancel_Text;
            this.Text = ShellRes.EmailInfoForm_this_Text;
        }
    }
}
