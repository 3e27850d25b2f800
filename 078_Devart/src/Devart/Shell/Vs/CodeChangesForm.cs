/*
 * Asks whether to restart or continue debugging when code changes cannot be applied. Restart
 * returns DialogResult.Yes and Continue returns No, and each first saves the two "always" check
 * boxes to the Debugger options. Cancel closes through CancelButton without saving. The check
 * boxes exclude each other, and each one disables the opposite button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Controls;

namespace Devart.Shell.Vs
{
	/// <summary>
	/// Summary description for CodeChangesForm.
	/// </summary>
	internal class CodeChangesForm : SizeableDialog
	{
		private Devart.Shell.Controls.TextLabel lbInfo;
		private System.Windows.Forms.Button btRestart;
		private System.Windows.Forms.Button btContinue;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.CheckBox cbAlwaysRestart;
		private System.Windows.Forms.Button btHelp;
		private System.Windows.Forms.CheckBox cbAlwaysContinue;

		public CodeChangesForm()
		{
			this.InitializeComponent();
			// Must follow InitializeComponent, because it replaces the designer texts of the
			// controls created there with resource strings.
			this.InitializeStrings();

			this.LayoutInfo = Common.Utils.LayoutInfo.Multiline | Common.Utils.LayoutInfo.Wider | Common.Utils.LayoutInfo.WiderWithCaption;

			this.CancelButton = this.btCancel;
		}

		private void InitializeComponent()
		{
			this.lbInfo = new Devart.Shell.Controls.TextLabel();
			this.cbAlwaysRestart = new System.Windows.Forms.CheckBox();
			this.cbAlwaysContinue = new System.Windows.Forms.CheckBox();
			this.btRestart = new System.Windows.Forms.Button();
			this.btContinue = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.btHelp = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lbInfo
			// 
			this.lbInfo.Location = new System.Drawing.Point(8, 6);
			this.lbInfo.Name = "lbInfo";
			this.lbInfo.Size = new System.Drawing.Size(281, 85);
			this.lbInfo.TabIndex = 0;
			this.lbInfo.Text = "The code changes you have made will not be applied until you restart. If you con" +
				"tinue debugging, your source will not match the executed code";
			// 
			// cbAlwaysRestart
			// 
			this.cbAlwaysRestart.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbAlwaysRestart.Location = new System.Drawing.Point(8, 64);
			this.cbAlwaysRestart.Name = "cbAlwaysRestart";
			this.cbAlwaysRestart.Size = new System.Drawing.Size(400, 20);
			this.cbAlwaysRestart.TabIndex = 1;
			this.cbAlwaysRestart.CheckedChanged += new System.EventHandler(this.cbAlwaysRestart_CheckedChanged);
			this.cbAlwaysRestart.Text = "Always R&estart without Prompting";
			// 
			// cbAlwaysContinue
			// 
			this.cbAlwaysContinue.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbAlwaysContinue.Location = new System.Drawing.Point(8, 85);
			this.cbAlwaysContinue.Name = "cbAlwaysContinue";
			this.cbAlwaysContinue.Size = new System.Drawing.Size(400, 20);
			this.cbAlwaysContinue.TabIndex = 2;
			this.cbAlwaysContinue.CheckedChanged += new System.EventHandler(this.cbAlwaysContinue_CheckedChanged);
			this.cbAlwaysContinue.Text = "Always C&ontinue without Prompting";
			// 
			// btRestart
			// 
			this.btRestart.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.None));
			this.btRestart.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btRestart.Location = new System.Drawing.Point(10, 114);
			this.btRestart.Name = "btRestart";
			this.btRestart.Size = new System.Drawing.Size(75, 25);
			this.btRestart.TabIndex = 3;
			this.btRestart.Click += new System.EventHandler(this.btRestart_Click);
			this.btRestart.Text = "&Restart";
			// 
			// btContinue
			// 
			this.btContinue.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.None));
			this.btContinue.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btContinue.Location = new System.Drawing.Point(90, 114);
			this.btContinue.Name = "btContinue";
			this.btContinue.Size = new System.Drawing.Size(75, 25);
			this.btContinue.TabIndex = 4;
			this.btContinue.Click += new System.EventHandler(this.btContinue_Click);
			this.btContinue.Text = "&Continue";
			// 
			// btCancel
			// 
			this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.None));
			this.btCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btCancel.Location = new System.Drawing.Point(170, 114);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 25);
			this.btCancel.TabIndex = 5;
			this.btCancel.Text = "Cancel";
			// 
			// btHelp
			// 
			this.btHelp.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.None));
			this.btHelp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btHelp.Location = new System.Drawing.Point(249, 114);
			this.btHelp.Name = "btHelp";
			this.btHelp.Size = new System.Drawing.Size(75, 25);
			this.btHelp.TabIndex = 6;
			this.btHelp.Click += new System.EventHandler(this.btHelp_Click);
			this.btHelp.Text = "&Help";
			// 
			// CodeChangesForm
			// 
			this.ClientSize = new System.Drawing.Size(332, 148);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btContinue);
			this.Controls.Add(this.btRestart);
			this.Controls.Add(this.cbAlwaysContinue);
			this.Controls.Add(this.cbAlwaysRestart);
			this.Controls.Add(this.btHelp);
			this.Controls.Add(this.lbInfo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "CodeChangesForm";
			this.Text = "Unable to Apply Code Changes";
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#region Appearence

		/// <summary>
		/// Initializes "strings" represents messages and like them. 
		/// </summary>
		private void InitializeStrings()
		{
			this.lbInfo.Text = DebuggerRes.CodeChangesForm_lbInfo_Text;
			this.cbAlwaysRestart.Text = DebuggerRes.CodeChangesForm_cbAlwaysRestart_Text;
			this.cbAlwaysContinue.Text = DebuggerRes.CodeChangesForm_cbAlwaysContinue_Text;
			this.btRestart.Text = DebuggerRes.CodeChangesForm_btRestart_Text;
			this.btContinue.Text = DebuggerRes.CodeChangesForm_btContinue_Text;
			this.btCancel.Text = DebuggerRes.CodeChangesForm_btCancel_Text;
			this.btHelp.Text = DebuggerRes.CodeChangesForm_btHelp_Text;
			this.Text = DebuggerRes.CodeChangesForm_this_Text;
		}

		#endregion

		private void SaveOptions()
		{
			// Stores both flags even when unchecked, so clearing a box also clears the stored
			// option.
			ServiceManager.Options.SetValue("Debugger", "DebugSaveAndRestart", cbAlwaysRestart.Checked);
			ServiceManager.Options.SetValue("Debugger", "DebugContinueWithoutSaving", cbAlwaysContinue.Checked);
		}

		#region Event Handlers

		private void btRestart_Click(object sender, EventArgs e)
		{
			SaveOptions();
			this.DialogResult = DialogResult.Yes;
		}

		private void btContinue_Click(object sender, EventArgs e)
		{
 			SaveOptions();
			this.DialogResult = DialogResult.No;
		}

		/// <summary>
		/// Checking one box clears the other, and that box's own handler then re-enables its
		/// button. For example, checking Always Restart unchecks Always Continue, re-enables
		/// Restart and disables Continue.
		/// </summary>
		private void cbAlwaysRestart_CheckedChanged(object sender, EventArgs e)
		{
			if (cbAlwaysRestart.Checked)
				cbAlwaysContinue.Checked = false;
			btContinue.Enabled = !cbAlwaysRestart.Checked;
		}

		private void cbAlwaysContinue_CheckedChanged(object sender, EventArgs e)
		{
			if (cbAlwaysContinue.Checked)
				cbAlwaysRestart.Checked = false;
			btRestart.Enabled = !cbAlwaysContinue.Checked;
		}

		private void btHelp_Click(object sender, EventArgs e)
		{
			MiscUtils.ShowHelpFromF1Keyword(CommonHelpKeywords.EditDebug);
		}
		#endregion

	}
}
