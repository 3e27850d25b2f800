/*
 * A dialog that tells the user a module failed to load and lets them opt out of loading it again.
 * Behind a details link it shows the exception and can send an error report. The constructor
 * creates the error content control before InitializeComponent, which positions it, then sizes the
 * form to its expanded height and records the collapsed height before collapsing. The details link
 * switches between the two heights, which ScaleControl keeps in step with form scaling. Callers
 * read DisableModuleLoading after ShowDialog returns.
 */
using Devart.Shell.ErrorReport;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using Devart.Shell.Controls;
using Devart.Shell.Common.Utils;
using Devart.Common;
using Devart.Shell;

namespace Devart.Shell
{
	public class ModuleLoadingErrorForm : SizeableDialog
	{
		private System.ComponentModel.Container components = null;
		private TextLabel lbMessage;
		private CheckBox chkDisableLoading;
		private Button btClose;
		private Button btSend;
		private CheckBox chkAddition;
		private System.Windows.Forms.LinkLabel lbDetails;
		private Control errorInfoControl;
		private LineControl lbSeparator;
		private Icon icon;
		private UnexpectedError error;

		private Point iconDrawOrigin = new Point(16, 12);

		public ModuleLoadingErrorForm(Guid moduleId, Exception ex)
		{
			try
			{
				// A failure to build the error object is swallowed so the dialog can still appear;
				// error then stays null.
				error = new UnexpectedError(ex, this, false, false, 3, null);
			}
			catch
			{
			}

			// An empty Control stands in when there is no error, because InitializeComponent sets
			// its anchor and location and the layout below reads its bounds.
			if (error != null)
				errorInfoControl = error.CreateErrorContentControl();
			else
				errorInfoControl = new Control();

			InitializeComponent();			
			InitializeStrings();
			SuspendLayout();
			// The expanded height reaches 8 pixels below the send button, which
			// InitializeComponent placed beneath the error content control.
			ClientSize = new Size(600, btSend.Bottom + 8);
			errorInfoControl.Size = new Size(ClientSize.Width - errorInfoControl.Left * 2, errorInfoControl.Height);
			ResumeLayout(false);

			this.Text = ServiceManager.Shell.ApplicationName;

			IModuleInfo module = ServiceManager.Modules.GetModuleInfo(moduleId);
			string moduleName = null;
			if (module != null)
				moduleName = module.Name;
			// A module that is unknown or has an empty name is shown by its id in braced GUID
			// form.
			if (string.IsNullOrEmpty(moduleName))
				moduleName = moduleId.ToString("B");
			AcceptButton = btClose;
			CancelButton = btClose;
			expandedClientHeight = ClientSize.Height;
			// The collapsed height ends where the error content starts, so HideDetails crops
			// everything from there down.
			normalClientHeight = errorInfoControl.Top;
			HideDetails();

			string executableName = Path.GetFileName(Application.ExecutablePath);
			lbMessage.Text = string.Format(CultureInfo.CurrentCulture, ShellSR.ModuleLoadFailed, moduleName);
			// Without an error the link is hidden, so ShowDetails can never run and the send
			// button, whose handler uses error, stays hidden.
			if (error == null)
				lbDetails.Visible = false;
			chkDisableLoading.Text = ShellSR.ModuleLoadDisable + string.Format(ShellSR.ModuleResetNote, executableName);
			icon = WinUtils.LoadStdIcon(MessageBoxIcon.Error);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Reflects the check box. The designer leaves it unchecked, so loading is disabled only
		/// when the user opts in.
		/// </summary>
		public bool DisableModuleLoading
		{
			get { return chkDisableLoading.Checked; }
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			UnsafeNativeMethods.MessageBeep(48);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// The error icon is painted by hand at iconDrawOrigin, left of the message label, over
			// a rectangle filled with the background colour.
			if (icon != null)
			{
				Graphics g = e.Graphics;
				using (Brush brush = new SolidBrush(this.BackColor))
				{
					g.FillRectangle(brush, iconDrawOrigin.X, iconDrawOrigin.Y, icon.Width, icon.Height);
					g.DrawIcon(icon, iconDrawOrigin.X, iconDrawOrigin.Y);
				}
			}
		}

		private int normalClientHeight;
		private int expandedClientHeight;
		/// <summary>
		/// Both stored heights are scaled with the form so that later toggles use the adjusted
		/// values. For example, 130 at a factor of 1.5 becomes 195.
		/// </summary>
		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			expandedClientHeight = (int)Math.Round(expandedClientHeight * factor.Height);
			normalClientHeight = (int)Math.Round(normalClientHeight * factor.Height);
			base.ScaleControl(factor, specified);
		}

		private void ShowDetails()
		{
			errorInfoControl.Visible = true;
			btSend.Visible = true;
			chkAddition.Visible = true;
			ClientSize = new Size(ClientSize.Width, expandedClientHeight);
			lbDetails.Text = ShellSR.HideDetails;
			lbSeparator.Visible = true;
		}

		private void HideDetails()
		{
			ClientSize = new Size(ClientSize.Width, normalClientHeight);
			errorInfoControl.Visible = false;
			btSend.Visible = false;
			chkAddition.Visible = false;
			lbSeparator.Visible = false;
			lbDetails.Text = ShellSR.ShowDetails;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lbMessage = new Devart.Shell.Controls.TextLabel();
			this.btClose = new System.Windows.Forms.Button();
			this.btSend = new System.Windows.Forms.Button();
			this.chkAddition = new System.Windows.Forms.CheckBox();
			this.chkDisableLoading = new System.Windows.Forms.CheckBox();
			this.lbDetails = new System.Windows.Forms.LinkLabel();
			this.lbSeparator = new Devart.Shell.Controls.LineControl();
			this.SuspendLayout();
			// 
			// lbMessage
			// 
			this.lbMessage.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
						| AnchorStyles.Right)));
			this.lbMessage.Location = new System.Drawing.Point(64, 8);
			this.lbMessage.Name = "lbMessage";
			this.lbMessage.Size = new System.Drawing.Size(520, 50);
			this.lbMessage.TabIndex = 0;
			this.lbMessage.TabStop = false;
			this.lbMessage.ReadOnly = true;
			this.lbMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lbMessage.Multiline = true;
			this.lbMessage.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.lbMessage.WordWrap = true;
			this.lbMessage.Visible = true;
			// 
			// errorInfoControl
			//
			this.errorInfoControl.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
						| AnchorStyles.Right)));
			this.errorInfoControl.Location = new System.Drawing.Point(8, 130);
			this.errorInfoControl.Name = "errorInfoControl";
			this.errorInfoControl.TabIndex = 5;
			this.errorInfoControl.TabStop = true;
			// 
			// lbSeparator
			// 
			this.lbSeparator.Location = new System.Drawing.Point(16, 128);
			this.lbSeparator.Name = "lbSeparator";
			this.lbSeparator.Size = new System.Drawing.Size(568, 2);
			this.lbSeparator.Visible = false;
			// 
			// btClose
			// 
			this.btClose.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
						| AnchorStyles.Right)));
			this.btClose.DialogResult = System.Windows.Forms.DialogResult.No;
			this.btClose.Location = new System.Drawing.Point(262, 96);
			this.btClose.Name = "btClose";
			this.btClose.Size = new System.Drawing.Size(76, 24);
			this.btClose.TabIndex = 3;
			this.btClose.TabStop = true;
			this.btClose.Text = GlossaryRes.CloseButton;
			// 
			// chkDisableLoading
			// 
			this.chkDisableLoading.AutoSize = true;
			this.chkDisableLoading.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left));
			this.chkDisableLoading.Checked = true;
			this.chkDisableLoading.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkDisableLoading.Location = new System.Drawing.Point(16, 68);
			this.chkDisableLoading.Name = "chkDisableLoading";
			this.chkDisableLoading.Size = new System.Drawing.Size(200, 21);
			this.chkDisableLoading.TabIndex = 6;
			this.chkDisableLoading.TabStop = true;
			this.chkDisableLoading.Visible = true;
			this.chkDisableLoading.Checked = false;
			// 
			// lbDetails
			//
			this.lbDetails.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
			this.lbDetails.AutoSize = true;
			this.lbDetails.LinkColor = System.Drawing.Color.Blue;
			this.lbDetails.Location = new System.Drawing.Point(510, 104);
			this.lbDetails.Name = "lbDetails";
			this.lbDetails.Size = new System.Drawing.Size(70, 16);
			this.lbDetails.TabIndex = 4;
			this.lbDetails.TabStop = true;
			this.lbDetails.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.lbDetails.Visible = true;
			this.lbDetails.VisitedLinkColor = System.Drawing.Color.Blue;
			this.lbDetails.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbDetails_LinkClicked);
			// 
			// btSend
			// 
			this.btSend.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
			this.btSend.Click += new System.EventHandler(this.btSend_Click);
			this.btSend.Location = new System.Drawing.Point(470, errorInfoControl.Bottom + 8);
			this.btSend.Name = "btSend";
			this.btSend.Size = new System.Drawing.Size(112, 24);
			this.btSend.TabIndex = 7;
			this.btSend.TabStop = true;
			this.btSend.Text = "&Send Error Report";
			// 
			// chkAddition
			// 
			this.chkAddition.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left));
			this.chkAddition.Checked = true;
			this.chkAddition.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkAddition.Location = new System.Drawing.Point(16, errorInfoControl.Bottom + 8);
			this.chkAddition.Name = "chkAddition";
			this.chkAddition.Size = new System.Drawing.Size(224, 24);
			this.chkAddition.TabIndex = 6;
			this.chkAddition.TabStop = true;
			this.chkAddition.Visible = true;
			this.chkAddition.Text = "S&pecify additional information";
			// 
			// ModuleLoadingErrorForm
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.lbMessage,
            this.btClose,
            this.btSend,
            this.chkAddition,
            this.chkDisableLoading,
            this.lbDetails,
            this.errorInfoControl,
            this.lbSeparator});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ModuleLoadingErrorForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.ResumeLayout(false);

		}
		#endregion

		private void InitializeStrings()
		{
			this.btSend.Text = ShellRes.ModuleLoadingErrorForm_btSend_Text;
			this.chkAddition.Text = ShellRes.ModuleLoadingErrorForm_chkAddition_Text;
		}

		private void lbDetails_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (errorInfoControl.Visible)
				HideDetails();
			else
				ShowDetails();
		}

		private void btSend_Click(object sender, EventArgs e)
		{
			// Passes the check box state to the report before it is sent.
			error.SpecifyAdditionalInfo = chkAddition.Checked;
			error.SendErrorReport();
		}
	}
}
