using Devart.SytaTor;
using Devart.Shell.Controls;


partial class CodeChangesDialog : SizeableDialog
{
	public CodeChangesDialog()
	{
		InitializeComponent();

		UpdateLocalizableText();

		LayoutInfo = Devart.Shell.Utils.LayoutInfo.TopLeft |
					 Devart.Shell.Utils.LayoutInfo.BottomLeft |
					 Devart.Shell.Utils.LayoutInfo.Right;
		CancelButton = btCancel;
	}

	/// <summary>
	/// Describes the build-in graphical elements such as labels or buttons (much like the SizeableDialog does for the form itself)
	/// This method is serialized by the form designer and must not be changed manually.
	/// </summary>
	private void InitializeComponent()
	{
		lbInfo = new DevExpress.XtraEditors.LabelControl();
		cbAlwaysRestart = new DevExpress.XtraEditors.CheckEdit();
		cbAlwaysContinue = new DevExpress.XtraEditors.CheckEdit();
		btRestart = new DevExpress.XtraEditors.SimpleButton();
		btContinue = new DevExpress.XtraEditors.SimpleButton();
		btCancel = new DevExpress.XtraEditors.SimpleButton();
		btHelp = new DevExpress.XtraEditors.SimpleButton();
		SuspendLayout();
		// 
		// lbInfo
		// 
		lbInfo.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
		lbInfo.Location = new System.Drawing.Point(8, 6);
		lbInfo.Name = "lbInfo";
		lbInfo.Size = new System.Drawing.Size(281, 85);
		lbInfo.TabIndex = 0;
		lbInfo.Text = "The code changes you have made will not be applied until you restart. If you cont" +
			"inue debugging, your source will not match the executed code"; // MUST BE LOCALIZED
																			// 
																			// cbAlwaysRestart
																			// 
		cbAlwaysRestart.Location = new System.Drawing.Point(8, 64);
		cbAlwaysRestart.Name = "cbAlwaysRestart";
		cbAlwaysRestart.Size = new System.Drawing.Size(400, 20);
		cbAlwaysRestart.TabIndex = 1;
		cbAlwaysRestart.CheckedChanged += new System.EventHandler(cbAlwaysRestart_CheckedChanged);
		cbAlwaysRestart.Text = "Always R&estart without Prompting"; // MUST BE LOCALIZED
																	  // 
																	  // cbAlwaysContinue
																	  // 
		cbAlwaysContinue.Location = new System.Drawing.Point(8, 85);
		cbAlwaysContinue.Name = "cbAlwaysContinue";
		cbAlwaysContinue.Size = new System.Drawing.Size(400, 20);
		cbAlwaysContinue.TabIndex = 2;
		cbAlwaysContinue.CheckedChanged += new System.EventHandler(cbAlwaysContinue_CheckedChanged);
		cbAlwaysContinue.Text = "Always C&ontinue without Prompting"; // MUST BE LOCALIZED
																		// 
																		// btRestart
																		// 
		btRestart.Anchor = System.Windows.Forms.AnchorStyles.None;
		btRestart.Location = new System.Drawing.Point(10, 114);
		btRestart.Name = "btRestart";
		btRestart.Size = new System.Drawing.Size(75, 25);
		btRestart.TabIndex = 3;
		btRestart.Click += new System.EventHandler(btRestart_Click);
		btRestart.Text = "&Restart"; // MUST BE LOCALIZED
												 // 
												 // btContinue
												 // 
		btContinue.Anchor = System.Windows.Forms.AnchorStyles.None;
		btContinue.Location = new System.Drawing.Point(90, 114);
		btContinue.Name = "btContinue";
		btContinue.Size = new System.Drawing.Size(75, 25);
		btContinue.TabIndex = 4;
		btContinue.Click += new System.EventHandler(btContinue_Click);
		btContinue.Text = "&Continue"; // MUST BE LOCALIZED
											 // 
											 // btCancel
											 // 
		btCancel.Anchor = System.Windows.Forms.AnchorStyles.None;
		btCancel.Location = new System.Drawing.Point(170, 114);
		btCancel.Name = "btCancel";
		btCancel.Size = new System.Drawing.Size(75, 25);
		btCancel.TabIndex = 5;
		btCancel.Text = "Cancel"; // MUST BE LOCALIZED
										 // 
										 // btHelp
										 // 
		btHelp.Anchor = System.Windows.Forms.AnchorStyles.None;
		btHelp.Location = new System.Drawing.Point(249, 114);
		btHelp.Name = "btHelp";
		btHelp.Size = new System.Drawing.Size(75, 25);
		btHelp.TabIndex = 6;
		btHelp.Click += new System.EventHandler(btHelp_Click);
		btHelp.Text = "&Help"; // MUST BE LOCALIZED
										 // 
										 // CodeChangesForm
										 // 
		ClientSize = new System.Drawing.Size(332, 148);
		Controls.Add(btCancel);
		Controls.Add(btContinue);
		Controls.Add(btRestart);
		Controls.Add(cbAlwaysContinue);
		Controls.Add(cbAlwaysRestart);
		Controls.Add(btHelp);
		Controls.Add(lbInfo);
		FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		Name = "CodeChangesForm";
		Text = "Unable to Apply Code Changes"; // MUST BE LOCALIZED
		StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		ResumeLayout(false);

	}

	private void UpdateLocalizableText()
	{
		lbInfo.Text = DebuggerRes.CodeChangesForm_lbInfo_Text;
		cbAlwaysRestart.Text = DebuggerRes.CodeChangesForm_cbAlwaysRestart_Text;
		cbAlwaysContinue.Text = DebuggerRes.CodeChangesForm_cbAlwaysContinue_Text;
		btRestart.Text = DebuggerRes.CodeChangesForm_btRestart_Text;
		btContinue.Text = DebuggerRes.CodeChangesForm_btContinue_Text;
		btCancel.Text = DebuggerRes.CodeChangesForm_btCancel_Text;
		btHelp.Text = DebuggerRes.CodeChangesForm_btHelp_Text;
		Text = DebuggerRes.CodeChangesForm_this_Text;
	}

	private void SaveUserChoice()
	{
		Devart.Shell.ServiceManager.Options.SetValue("Debugger", "DebugSaveAndRestart", cbAlwaysRestart.Checked);
		Devart.Shell.ServiceManager.Options.SetValue("Debugger", "DebugContinueWithoutSaving", cbAlwaysContinue.Checked);
	}

	private void btRestart_Click(object sender, System.EventArgs e)
	{
		SaveUserChoice();
		DialogResult = System.Windows.Forms.DialogResult.Yes;
	}

	private void btContinue_Click(object sender, System.EventArgs e)
	{
		SaveUserChoice();
		DialogResult = System.Windows.Forms.DialogResult.No;
	}

	private void cbAlwaysRestart_CheckedChanged(object sender, System.EventArgs e)
	{
		if (cbAlwaysRestart.Checked)
			cbAlwaysContinue.Checked = false;

		btContinue.Enabled = !cbAlwaysRestart.Checked;
	}

	private void cbAlwaysContinue_CheckedChanged(object sender, System.EventArgs e)
	{
		if (cbAlwaysContinue.Checked)
			cbAlwaysRestart.Checked = false;

		btRestart.Enabled = !cbAlwaysContinue.Checked;
	}

	private void btHelp_Click(object sender, System.EventArgs e)
	{
		Devart.Shell.Utils.MiscUtils.ShowHelpFromF1Keyword(Devart.Shell.Utils.CommonHelpKeywords.EditDebug);
	}

	private DevExpress.XtraEditors.LabelControl lbInfo;
	private DevExpress.XtraEditors.SimpleButton btRestart;
	private DevExpress.XtraEditors.SimpleButton btContinue;
	private DevExpress.XtraEditors.SimpleButton btCancel;
	private DevExpress.XtraEditors.CheckEdit cbAlwaysRestart;
	private DevExpress.XtraEditors.CheckEdit cbAlwaysContinue;
	private DevExpress.XtraEditors.SimpleButton btHelp;
}
