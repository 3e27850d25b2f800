/*
 * Shows the data comparer's comparison and synchronization options on a wizard page and copies
 * them to and from the DataComparer held by the wizard. LoadStateInternal writes the comparer's
 * values into the check boxes and masked text boxes. SaveState reads them back, parsing the
 * numeric boxes and storing an empty box as 0. The two check-box handlers keep each number box
 * enabled only while its option is checked. The constructor builds the controls and sets their
 * localized texts before it places the edit boxes beside their labels.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Wizards;

namespace Devart.SytaTor.Wizards
{
    public class DataComparerOptionsPage : WizardPage
    {
        private System.Windows.Forms.CheckBox chkDisableKey;
        private System.Windows.Forms.CheckBox chkCommit;
        private System.Windows.Forms.CheckBox chkIgnoreCase;
        private System.Windows.Forms.CheckBox chkCompareBlob;
        private System.Windows.Forms.CheckBox chkPaginalMode;
        private DevExpress.XtraEditors.TextEdit edCommitRecords;
        private DevExpress.XtraEditors.TextEdit cbPageLength;
        private System.Windows.Forms.Label lbCommitRecords;
        private System.Windows.Forms.Label lbCommitAfter;
        private System.Windows.Forms.Label lbPageLength;
        private System.Windows.Forms.GroupBox gbComparison;
        private System.Windows.Forms.GroupBox gbSyncronization;
        /// <summary>
        /// The comparer this page edits. The constructor casts the wizard to DataComparerWizard to
        /// get it, so any other wizard type throws InvalidCastException there.
        /// </summary>
        private DataComparer compo;
        private System.ComponentModel.IContainer components;

        public DataComparerOptionsPage(IWizard wizard)
            : base(wizard)
		{
            InitializeComponent();
			InitLocalizer();
            SuspendLayout();
            // The labels are AutoSize and only get their text in InitLocalizer, so their Right
            // edges are known only now. Each box is placed 5 pixels after its label, and the
            // trailing label 5 pixels after the box.
            edCommitRecords.Left = lbCommitAfter.Right + 5;
            lbCommitRecords.Left = edCommitRecords.Right + 5;
            cbPageLength.Left = lbPageLength.Right + 5;
            ResumeLayout();
            compo = ((DataComparerWizard)wizard).DataComparer;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public override void SaveState()
        {
            compo.DisableKey = this.chkDisableKey.Checked;
            compo.UseCommit = this.chkCommit.Checked;
            // An empty box is saved as 0. Typed text is held by the mask "[1-9]\d{0,4}" to 1
            // through 99999, which int.Parse can always hold.
            compo.CommitRecordsCount = string.IsNullOrEmpty(edCommitRecords.Text) ? 0 : int.Parse(edCommitRecords.Text, System.Globalization.CultureInfo.CurrentCulture);
            compo.IgnoreCase = this.chkIgnoreCase.Checked;
            compo.CompareBlobs = this.chkCompareBlob.Checked;
            compo.UsePaginalMode = this.chkPaginalMode.Checked;
            compo.PageLength = string.IsNullOrEmpty(cbPageLength.Text) ? 0 : int.Parse(cbPageLength.Text, System.Globalization.CultureInfo.CurrentCulture);
            base.SaveState();
        }

        protected override void LoadStateInternal(bool reload)
        {
            chkDisableKey.Checked = compo.DisableKey;
            // The two commit labels are not set here. Assigning Checked raises CheckedChanged only
            // when the value actually changes, and that handler enables the labels together with
            // the box.
            chkCommit.Checked = edCommitRecords.Enabled = compo.UseCommit;
            edCommitRecords.Text = compo.CommitRecordsCount.ToString(System.Globalization.CultureInfo.CurrentCulture);
            chkIgnoreCase.Checked = compo.IgnoreCase;
            chkCompareBlob.Checked = compo.CompareBlobs;
            cbPageLength.Text = compo.PageLength.ToString(System.Globalization.CultureInfo.CurrentCulture);
            // As with the commit option, the page length label and box follow UsePaginalMode. The
            // handler runs only if the check state changes.
            chkPaginalMode.Checked = lbPageLength.Enabled = cbPageLength.Enabled = compo.UsePaginalMode;
            base.LoadStateInternal(reload);
        }

		#region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            chkDisableKey = new System.Windows.Forms.CheckBox();
            chkCommit = new System.Windows.Forms.CheckBox();
            chkIgnoreCase = new System.Windows.Forms.CheckBox();
            chkCompareBlob = new System.Windows.Forms.CheckBox();
            chkPaginalMode = new System.Windows.Forms.CheckBox();
            lbCommitRecords = new System.Windows.Forms.Label();
            lbCommitAfter = new System.Windows.Forms.Label();
            gbComparison = new System.Windows.Forms.GroupBox();
            gbSyncronization = new System.Windows.Forms.GroupBox();
            edCommitRecords = new DevExpress.XtraEditors.TextEdit();
            cbPageLength = new DevExpress.XtraEditors.TextEdit();
            lbPageLength = new System.Windows.Forms.Label();
            SuspendLayout();
            gbComparison.SuspendLayout();
            gbSyncronization.SuspendLayout();
            // 
            // chkCompareBlob
            // 
            chkCompareBlob.FlatStyle = System.Windows.Forms.FlatStyle.System;
            chkCompareBlob.Location = new System.Drawing.Point(16, 25);
            chkCompareBlob.Name = "chkCompareBlob";
            chkCompareBlob.Size = new System.Drawing.Size(200, 20);
            chkCompareBlob.TabIndex = 1;
            // 
            // chkIgnoreCase
            // 
            chkIgnoreCase.FlatStyle = System.Windows.Forms.FlatStyle.System;
            chkIgnoreCase.Location = new System.Drawing.Point(16, 50);
            chkIgnoreCase.Name = "chkIgnoreCase";
            chkIgnoreCase.Size = new System.Drawing.Size(200, 20);
            chkIgnoreCase.TabIndex = 2;
            // 
            // chkPaginalMode
            // 
            chkPaginalMode.FlatStyle = System.Windows.Forms.FlatStyle.System;
            chkPaginalMode.Location = new System.Drawing.Point(16, 75);
            chkPaginalMode.Name = "chkPaginalMode";
            chkPaginalMode.Size = new System.Drawing.Size(200, 20);
			chkPaginalMode.Checked = false;
            chkPaginalMode.TabIndex = 3;
            chkPaginalMode.CheckedChanged += new EventHandler(chkPaginalMode_CheckedChanged);
            // 
            // lbPageLength
            // 
            lbPageLength.AutoSize = true;
            lbPageLength.FlatStyle = System.Windows.Forms.FlatStyle.System;
            lbPageLength.Name = "lbPageLength";
            lbPageLength.Location = new System.Drawing.Point(24, 100);
            lbPageLength.TabIndex = 4;
            lbPageLength.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
            // cbPageLength
            //             
            cbPageLength.Name = "cbPageLength";
            cbPageLength.Size = new System.Drawing.Size(60, 100);
            cbPageLength.TabIndex = 5;
            cbPageLength.Location = new System.Drawing.Point(120, 96);
            cbPageLength.Enabled = false;
            cbPageLength.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
            cbPageLength.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            cbPageLength.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            cbPageLength.Properties.Mask.EditMask = "[1-9]\\d{0,4}";
            cbPageLength.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            // 
            // chkDisableKey
            // 
            chkDisableKey.FlatStyle = System.Windows.Forms.FlatStyle.System;
            chkDisableKey.Location = new System.Drawing.Point(16, 25);
            chkDisableKey.Name = "chkDisableKey";
            chkDisableKey.Size = new System.Drawing.Size(200, 20);
            chkDisableKey.TabIndex = 21;
            // 
            // chkCommit
            // 
            chkCommit.FlatStyle = System.Windows.Forms.FlatStyle.System;
            chkCommit.AutoSize = true;
            chkCommit.Location = new System.Drawing.Point(16, 50);
			chkCommit.Checked = false;
            chkCommit.Name = "chkCommit";
            chkCommit.TabIndex = 23;
            chkCommit.CheckedChanged += new EventHandler(chkCommit_CheckedChanged);
            // 
            // edCommitRecords
            // 
            edCommitRecords.Name = "edCommitRecords";
            edCommitRecords.Width = 60;
            edCommitRecords.TabIndex = 24;
            edCommitRecords.Location = new System.Drawing.Point(107, 72);
            edCommitRecords.Enabled = false;
            edCommitRecords.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
            edCommitRecords.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            edCommitRecords.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            edCommitRecords.Properties.Mask.EditMask = "[1-9]\\d{0,4}";
            edCommitRecords.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            // 
            // lbCommitAfter
            // 
            lbCommitAfter.AutoSize = true;
            lbCommitAfter.FlatStyle = System.Windows.Forms.FlatStyle.System;
            lbCommitAfter.Location = new System.Drawing.Point(30, 75);
            lbCommitAfter.Name = "lbCommitAfter";
            lbCommitAfter.Enabled = false;
            lbCommitAfter.TabIndex = 25;
            // 
            // lbCommitRecords
            // 
            lbCommitRecords.AutoSize = true;
            lbCommitRecords.FlatStyle = System.Windows.Forms.FlatStyle.System;
            lbCommitRecords.Location = new System.Drawing.Point(160, 75);
            lbCommitRecords.Name = "lbCommitRecords";
            lbCommitRecords.Enabled = false;
            lbCommitRecords.TabIndex = 26;
            // 
            // gbComparison
            // 
            gbComparison.AutoSize = true;
            gbComparison.FlatStyle = System.Windows.Forms.FlatStyle.System;
            gbComparison.Controls.Add(this.cbPageLength);
            gbComparison.Controls.Add(this.chkIgnoreCase);
            gbComparison.Controls.Add(this.chkCompareBlob);
            gbComparison.Controls.Add(this.chkPaginalMode);
            gbComparison.Controls.Add(this.lbPageLength);
            gbComparison.Location = new System.Drawing.Point(16, 16);
            gbComparison.Name = "gbComparison";
            gbComparison.Size = new System.Drawing.Size(220, 140);
            gbComparison.TabIndex = 0;
            gbComparison.TabStop = false;
            // 
            // gbSyncronization
            // 
            gbSyncronization.FlatStyle = System.Windows.Forms.FlatStyle.System;
            gbSyncronization.Controls.Add(lbCommitAfter);
            gbSyncronization.Controls.Add(lbCommitRecords);
            gbSyncronization.Controls.Add(edCommitRecords);
            gbSyncronization.Controls.Add(chkDisableKey);
            gbSyncronization.Controls.Add(chkCommit);
            gbSyncronization.Location = new System.Drawing.Point(260, 16);
            gbSyncronization.Name = "gbSyncronization";
            gbSyncronization.Size = new System.Drawing.Size (220, 140);
            gbSyncronization.TabIndex = 20;
            gbSyncronization.TabStop = false;
            // 
            // DataComparerConnectionsPage
            // 
            ClientSize = new System.Drawing.Size(480, 236);
            Controls.Add(gbSyncronization);
            Controls.Add(gbComparison);
            Name = "DataComparerConnectionsPage";
            Enter += new EventHandler(DataComparerOptionsPage_Enter);
            gbComparison.ResumeLayout(false);
            gbSyncronization.ResumeLayout(false);
            ResumeLayout(false);
        }
		#endregion

		private void InitLocalizer()
		{
			lbCommitAfter.Text = WizardsRes.DataComparerOptions_lbCommitAfterText;
			lbPageLength.Text = WizardsRes.DataComparerOptions_lbPageLengthText;
			chkCompareBlob.Text = WizardsRes.DataComparerOptions_chkCompareBlobText;
			chkIgnoreCase.Text = WizardsRes.DataComparerOptions_chkIgnoreCaseText;
			chkPaginalMode.Text = WizardsRes.DataComparerOptions_chkPaginalModeText;
			chkDisableKey.Text = WizardsRes.DataComparerOptions_chkDisableKeyText;
			chkCommit.Text = WizardsRes.DataComparerOptions_chkCommitText;
			lbCommitRecords.Text = WizardsRes.DataComparerOptions_lbCommitRecordsText;
			gbComparison.Text = WizardsRes.DataComparerOptions_gbComparisonText;
			gbSyncronization.Text = WizardsRes.DataComparerOptions_gbSyncronizationText;
		}
        #region Event Handlers
        private void DataComparerOptionsPage_Enter(object sender, EventArgs e)
        {
            // Redraws the page length box each time the page is entered.
            cbPageLength.Refresh();
        }
        #endregion
        private void chkCommit_CheckedChanged(object sender, EventArgs e)
        {
            edCommitRecords.Enabled = lbCommitAfter.Enabled = lbCommitRecords.Enabled = chkCommit.Checked;
            // Runs on every toggle. Focus does not move to a disabled control, so in effect this
            // only takes effect when the option is turned on.
            edCommitRecords.Focus();
        }

        private void chkPaginalMode_CheckedChanged(object sender, EventArgs e)
        {
            // The label and the box follow the check box, so a page length can be typed only while
            // paginal mode is on.
            lbPageLength.Enabled = cbPageLength.Enabled = chkPaginalMode.Checked;
            cbPageLength.Focus();
        }
    }
}
