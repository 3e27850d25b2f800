namespace Devart.SytaTor.Wizards
{
  partial class SqlBackupMediaPage
  {
    private DevExpress.XtraEditors.GroupControl gbOverwriteMedia;
    private DevExpress.XtraEditors.CheckEdit rbBackupToExisting;
    private DevExpress.XtraEditors.CheckEdit rbBackupToNew;
    private DevExpress.XtraEditors.CheckEdit rbAppendToExisting;
    private DevExpress.XtraEditors.CheckEdit rbOwerrideExisting;
    private DevExpress.XtraEditors.CheckEdit cbCheckMediaSetName;
    private DevExpress.XtraEditors.LabelControl lbMediaSetName;
    private DevExpress.XtraEditors.TextEdit edMediaSetName;
    private DevExpress.XtraEditors.LabelControl lbMediaSetDescription;
    private Shell.Controls.MemoPopupEdit edMediaSetDescription;
    private DevExpress.XtraEditors.GroupControl gbReliability;
    private DevExpress.XtraEditors.CheckEdit cbVerifyBackup;
    private DevExpress.XtraEditors.CheckEdit cbPerformChecksum;
    private DevExpress.XtraEditors.CheckEdit cbContinueOnError;
    private DevExpress.XtraEditors.GroupControl gbTransactionLog;
    private DevExpress.XtraEditors.CheckEdit rbTruncateTransactionLog;
    private DevExpress.XtraEditors.CheckEdit rbTailTransactionLog;

    private void InitializeComponent()
    {
      this.gbOverwriteMedia = new DevExpress.XtraEditors.GroupControl();
      this.rbBackupToExisting = new DevExpress.XtraEditors.CheckEdit();
      this.rbBackupToNew = new DevExpress.XtraEditors.CheckEdit();
      this.rbAppendToExisting = new DevExpress.XtraEditors.CheckEdit();
      this.rbOwerrideExisting = new DevExpress.XtraEditors.CheckEdit();
      this.cbCheckMediaSetName = new DevExpress.XtraEditors.CheckEdit();
      this.lbMediaSetName = new DevExpress.XtraEditors.LabelControl();
      this.edMediaSetName = new DevExpress.XtraEditors.TextEdit();
      this.lbMediaSetDescription = new DevExpress.XtraEditors.LabelControl();
      this.edMediaSetDescription = new Shell.Controls.MemoPopupEdit();
      this.gbReliability = new DevExpress.XtraEditors.GroupControl();
      this.cbVerifyBackup = new DevExpress.XtraEditors.CheckEdit();
      this.cbPerformChecksum = new DevExpress.XtraEditors.CheckEdit();
      this.cbContinueOnError = new DevExpress.XtraEditors.CheckEdit();
      this.gbTransactionLog = new DevExpress.XtraEditors.GroupControl();
      this.rbTruncateTransactionLog = new DevExpress.XtraEditors.CheckEdit();
      this.rbTailTransactionLog = new DevExpress.XtraEditors.CheckEdit();
      this.SuspendLayout();
      // 
      // rbBackupToExisting
      // 
      this.rbBackupToExisting.Properties.AutoWidth = true;
      this.rbBackupToExisting.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
      this.rbBackupToExisting.Properties.RadioGroupIndex = 0;
      this.rbBackupToExisting.Location = new System.Drawing.Point(9, 25);
      this.rbBackupToExisting.Name = "rbTruncateTransactionLog";
      this.rbBackupToExisting.TabIndex = 0;
      this.rbBackupToExisting.TabStop = true;
      this.rbBackupToExisting.Text = "Back up to the &existing mediaset";
      this.rbBackupToExisting.CheckedChanged += this.OverwriteMedia_CheckedChanged;
      // 
      // rbAppendToExisting
      // 
      this.rbAppendToExisting.Properties.AutoWidth = true;
      this.rbAppendToExisting.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
      this.rbAppendToExisting.Properties.RadioGroupIndex = 1;
      this.rbAppendToExisting.Location = new System.Drawing.Point(18, 45);
      this.rbAppendToExisting.Name = "rbTruncateTransactionLog";
      this.rbAppendToExisting.TabIndex = 1;
      this.rbAppendToExisting.TabStop = true;
      this.rbAppendToExisting.Text = "Append to &the existing back up set";
      // 
      // rbOwerrideExisting
      // 
      this.rbOwerrideExisting.Properties.AutoWidth = true;
      this.rbOwerrideExisting.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
      this.rbOwerrideExisting.Properties.RadioGroupIndex = 1;
      this.rbOwerrideExisting.Location = new System.Drawing.Point(18, 65);
      this.rbOwerrideExisting.Name = "rbTruncateTransactionLog";
      this.rbOwerrideExisting.TabIndex = 2;
      this.rbOwerrideExisting.TabStop = true;
      this.rbOwerrideExisting.Text = "Ove&rwrite all existing back up set";
      // 
      // cbCheckMediaSetName
      // 
      this.cbCheckMediaSetName.Properties.AutoWidth = true;
      this.cbCheckMediaSetName.Location = new System.Drawing.Point(18, 85);
      this.cbCheckMediaSetName.Name = "rbTruncateTransactionLog";
      this.cbCheckMediaSetName.TabIndex = 3;
      this.cbCheckMediaSetName.TabStop = true;
      this.cbCheckMediaSetName.Text = "Check &mediaset name and back up set expiration";
      this.cbCheckMediaSetName.CheckedChanged += this.OverwriteMedia_CheckedChanged;
      // 
      // rbBackupToNew
      // 
      this.rbBackupToNew.Properties.AutoWidth = true;
      this.rbBackupToNew.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
      this.rbBackupToNew.Properties.RadioGroupIndex = 0;
      this.rbBackupToNew.Location = new System.Drawing.Point(9, 105);
      this.rbBackupToNew.Name = "rbTruncateTransactionLog";
      this.rbBackupToNew.TabIndex = 4;
      this.rbBackupToNew.TabStop = true;
      this.rbBackupToNew.Properties.AutoHeight = true;
      this.rbBackupToNew.Properties.AutoWidth = false;
      this.rbBackupToNew.Width = 445;
      this.rbBackupToNew.Properties.Appearance.Options.UseTextOptions = true;
      this.rbBackupToNew.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
      this.rbBackupToNew.Anchor |= System.Windows.Forms.AnchorStyles.Right;
      this.rbBackupToNew.Text = "Bac&k up to a new mediaset and erase all existing back up sets";
      // 
      // lbMediaSetName
      // 
      this.lbMediaSetName.Text = "Media set n&ame:";
      this.lbMediaSetName.Location = new System.Drawing.Point(245, 25);
      // 
      // edMediaSetName
      // 
      this.edMediaSetName.Location = new System.Drawing.Point(245, 41);
      this.edMediaSetName.Size = new System.Drawing.Size(218, 21);
      this.edMediaSetName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.edMediaSetName.TabIndex = 5;
      // 
      // lbMediaSetDescription
      // 
      this.lbMediaSetDescription.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
      this.lbMediaSetDescription.Location = new System.Drawing.Point(245, 65);
      this.lbMediaSetDescription.Name = "lbComment";
      this.lbMediaSetDescription.Size = new System.Drawing.Size(218, 20);
      this.lbMediaSetDescription.Text = "Media set &description:";
      // 
      // edMediaSetDescription
      // 
      this.edMediaSetDescription.Location = new System.Drawing.Point(245, 81);
      this.edMediaSetDescription.Name = "edComment";
      this.edMediaSetDescription.Size = new System.Drawing.Size(218, 21);
      this.edMediaSetDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.edMediaSetDescription.TabIndex = 6;
      this.edMediaSetDescription.Text = "";
      // 
      // gbOverwriteMedia
      // 
      this.gbOverwriteMedia.Location = new System.Drawing.Point(12, 12);
      this.gbOverwriteMedia.Size = new System.Drawing.Size(464, 131);
      this.gbOverwriteMedia.Anchor |= System.Windows.Forms.AnchorStyles.Right;
      this.gbOverwriteMedia.Name = "gbOverwriteMedia";
      this.gbOverwriteMedia.Visible = true;
      this.gbOverwriteMedia.Text = "Over&write Media";
      this.gbOverwriteMedia.Controls.AddRange(new System.Windows.Forms.Control[]
      {
        this.rbBackupToExisting,
        this.rbBackupToNew,
        this.rbAppendToExisting,
        this.rbOwerrideExisting,
        this.cbCheckMediaSetName,
        this.lbMediaSetName,
        this.edMediaSetName,
        this.lbMediaSetDescription,
        this.edMediaSetDescription
      });
      // 
      // cbVerifyBackup
      // 
      this.cbVerifyBackup.Properties.AutoWidth = true;
      this.cbVerifyBackup.Location = new System.Drawing.Point(9, 25);
      this.cbVerifyBackup.Name = "cbVerifyBackup";
      this.cbVerifyBackup.TabIndex = 7;
      this.cbVerifyBackup.TabStop = true;
      this.cbVerifyBackup.Text = "&Verify back up when finished";
      // 
      // cbPerformChecksum
      // 
      this.cbPerformChecksum.Properties.AutoWidth = true;
      this.cbPerformChecksum.Location = new System.Drawing.Point(9, 45);
      this.cbPerformChecksum.Name = "cbPrrfomChecksul";
      this.cbPerformChecksum.TabIndex = 8;
      this.cbPerformChecksum.TabStop = true;
      this.cbPerformChecksum.Text = "Per&form checksum before writing to media";
      // 
      // cbContinueOnError
      // 
      this.cbContinueOnError.Properties.AutoWidth = true;
      this.cbContinueOnError.Location = new System.Drawing.Point(9, 65);
      this.cbContinueOnError.Name = "cbContinueOnError";
      this.cbContinueOnError.Size = new System.Drawing.Size(123, 17);
      this.cbContinueOnError.TabIndex = 9;
      this.cbContinueOnError.TabStop = true;
      this.cbContinueOnError.Text = "Cont&inue on error";
      // 
      // gbReliability
      // 
      this.gbReliability.Location = new System.Drawing.Point(12, 155);
      this.gbReliability.Size = new System.Drawing.Size(464, 90);
      this.gbReliability.Anchor |= System.Windows.Forms.AnchorStyles.Right;
      this.gbReliability.Name = "gbReliability";
      this.gbReliability.Visible = true;
      this.gbReliability.TabIndex = 10;
      this.gbReliability.Text = "Re&liability";
      this.gbReliability.Controls.AddRange(new System.Windows.Forms.Control[]
      {
        this.cbVerifyBackup,
        this.cbPerformChecksum,
        this.cbContinueOnError
      });
      // 
      // rbTruncateTransactionLog
      // 
      this.rbTruncateTransactionLog.Properties.AutoWidth = true;
      this.rbTruncateTransactionLog.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
      this.rbTruncateTransactionLog.Properties.RadioGroupIndex = 0;
      this.rbTruncateTransactionLog.Location = new System.Drawing.Point(9, 25);
      this.rbTruncateTransactionLog.Name = "rbTruncateTransactionLog";
      this.rbTruncateTransactionLog.Text = "Truncate the transaction lo&g";
      this.rbTruncateTransactionLog.TabIndex = 11;
      this.rbTruncateTransactionLog.TabStop = true;
      // 
      // rbTailTransactionLog
      // 
      this.rbTailTransactionLog.Properties.AutoWidth = true;
      this.rbTailTransactionLog.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
      this.rbTailTransactionLog.Properties.RadioGroupIndex = 0;
      this.rbTailTransactionLog.Location = new System.Drawing.Point(9, 45);
      this.rbTailTransactionLog.Name = "rbTailTransactionLog";
      this.rbTailTransactionLog.Text = "Back up the tail of the log and leave the database in the re&storing state";
      this.rbTailTransactionLog.TabIndex = 12;
      this.rbTailTransactionLog.TabStop = true;
      this.rbTailTransactionLog.Properties.Appearance.Options.UseTextOptions = true;
      this.rbTailTransactionLog.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
      this.rbTailTransactionLog.Properties.AutoWidth = false;
      this.rbTailTransactionLog.Properties.AutoHeight = true;
      this.rbTailTransactionLog.Width = 445;
      this.rbTailTransactionLog.Anchor |= System.Windows.Forms.AnchorStyles.Right;
      // 
      // gbTransactionLog
      // 
      this.gbTransactionLog.Location = new System.Drawing.Point(12, 257);
      this.gbTransactionLog.Size = new System.Drawing.Size(464, 70);
      this.gbTransactionLog.Anchor |= System.Windows.Forms.AnchorStyles.Right;
      this.gbTransactionLog.Name = "gbTransactionLog";
      this.gbTransactionLog.Visible = true;
      this.gbTransactionLog.TabIndex = 13;
      this.gbTransactionLog.Text = "Transa&ction Log";
      this.gbTransactionLog.Controls.AddRange(new System.Windows.Forms.Control[]
      {
        this.rbTruncateTransactionLog,
        this.rbTailTransactionLog,
      });
      // 
      // SqlBackupMediaPage
      this.Controls.AddRange(new System.Windows.Forms.Control[]
      {
        this.gbOverwriteMedia,
        this.gbReliability,
        this.gbTransactionLog
      });
      Resize += SqlBackupPage_Resize;
      SizeChanged += SqlBackupPage_Resize;
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private void InitializeStrings()
    {
      gbOverwriteMedia.Text = SytaTor.SqlServer.MsSqlRes.SqlBackupMediaPage_gbOverwriteMedia_Text;
      rbBackupToExisting.Text = SytaTor.SqlServer.MsSqlRes.SqlBackupMediaPage_rbBackupToExisting_Text;
      rbAppendToExisting.Text = SytaTor.SqlServer.MsSqlRes.SqlBackupMediaPage_rbAppendToExisting_Text;
      rbOwerrideExisting.Text = SytaTor.SqlServer.MsSqlRes.SqlBackupMediaPage_rbOwerrideExisting_Text;
      cbCheckMediaSetName.Text = SytaTor.SqlServer.MsSqlRes.SqlBackupMediaPage_cbCheckMediaSetName_Text;
      rbBackupToNew.Text = SytaTor.SqlServer.MsSqlRes.SqlBackupMediaPage_rbBackupToNew_Text;
      lbMediaSetName.Text = SytaTor.SqlServer.MsSqlRes.SqlBackupMediaPage_lbMediaSetName_Text;
      lbMediaSetDescription.Text = SytaTor.SqlServer.MsSqlRes.SqlBackupMediaPage_lbMediaSetDescription_Text;
      gbReliability.Text = SytaTor.SqlServer.MsSqlRes.SqlBackupMediaPage_gbReliability_Text;
      cbVerifyBackup.Text = SytaTor.SqlServer.MsSqlRes.SqlBackupMediaPage_cbVerifyBackup_Text;
      cbPerformChecksum.Text = SytaTor.SqlServer.MsSqlRes.SqlBackupMediaPage_cbPerformChecksum_Text;
      cbContinueOnError.Text = SytaTor.SqlServer.MsSqlRes.SqlBackupMediaPage_cbContinueOnError_Text;
      gbTransactionLog.Text = SytaTor.SqlServer.MsSqlRes.SqlBackupMediaPage_gbTransactionLog_Text;
      rbTruncateTransactionLog.Text = SytaTor.SqlServer.MsSqlRes.SqlBackupMediaPage_rbTruncateTransactionLog_Text;
      rbTailTransactionLog.Text = SytaTor.SqlServer.MsSqlRes.SqlBackupMediaPage_rbTailTransactionLog_Text;
    }
  }
}
