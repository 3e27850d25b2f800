/*
 * Shows, in a fixed-size dialog, a content control supplied by the caller together with a Close
 * button and an optional Send button. The constructor stores that control before building the
 * layout, because the layout code places and sizes it; localized captions are applied next. The
 * ShowSystemInfo setter then switches the title, passes the same flag to the content control, and
 * shows or hides Send. Because InitializeText resets the title, ShowSystemInfo has to be set after
 * construction to take effect.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using Devart.Shell;
using Devart.Shell.Controls;

namespace YX
{
	internal class ErrorReportContentsForm : SizeableDialog
	{
		private TableLayoutPanel tlpMainLayout;
		private Panel buttonsPanel;
		private AutoSizeSimpleButton btClose;
		private AutoSizeSimpleButton btSendReport;
		private ELU contentControl;
		private System.ComponentModel.Container components;

		/// <summary>
		/// ctrl must not be null: InitializeSizeableComponent adds it to the layout and sets its
		/// position, size and tab index.
		/// </summary>
		public ErrorReportContentsForm(ELU ctrl)
		{
			contentControl = ctrl;
			InitializeSizeableComponent();
			InitializeText();
		}

		/// <summary>
		/// This property is write-only. False keeps Send hidden and leaves Close, which returns
		/// Cancel; true shows Send, which returns OK.
		/// </summary>
		public bool ShowSystemInfo
		{
			set
			{
				Text = value ? ShellRes.ErrorReportContentsForm_this_Text_ShowSystemInfo : ShellRes.ErrorReportContentsForm_this_Text;
				contentControl.Oia(value);
				btSendReport.Visible = value;
			}
		}

		#region Windows Form Designer Implementation
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region InitializeComponent
		private void InitializeSizeableComponent()
		{
			// Resources for this form type are looked up by the type; only the window icon is read
			// from them below.
			ResourceManager resources = new ResourceManager(typeof(ErrorReportContentsForm));
			tlpMainLayout = new TableLayoutPanel();
			buttonsPanel = new Panel();
			btClose = new AutoSizeSimpleButton();
			btSendReport = new AutoSizeSimpleButton();
			SuspendLayout();
			// 
			// tlpMainLayout
			// 
			tlpMainLayout.Name = "tlpMainLayout";
			tlpMainLayout.ColumnCount = 1;
			tlpMainLayout.Dock = DockStyle.Fill;
			tlpMainLayout.Location = new System.Drawing.Point(8, 8);
			tlpMainLayout.RowCount = 4;
			tlpMainLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tlpMainLayout.Controls.Add(contentControl, 0, 0);
			tlpMainLayout.Controls.Add(buttonsPanel, 0, 1);
			tlpMainLayout.Controls.Add(btSendReport, 0, 1);
			tlpMainLayout.Controls.Add(btClose, 1, 1);
			// 
			// contentControl
			// 
			contentControl.Location = new Point(0, 0);
			contentControl.Name = "contentControl";
			contentControl.Size = new Size(480, 310);
			contentControl.TabIndex = 1;
			// 
			// buttonsPanel
			// 
			buttonsPanel.Name = "buttonsPanel";
			buttonsPanel.Dock = DockStyle.Fill;
			buttonsPanel.Controls.Add(btClose);
			buttonsPanel.Controls.Add(btSendReport);
			// 
			// btSendReport
			// 
			btSendReport.DialogResult = DialogResult.OK;
			btSendReport.Dock = DockStyle.None;
			btSendReport.Location = new Point(4, 0);
			btSendReport.Name = "btSendReport";
			btSendReport.Size = new Size(70, 25);
			btSendReport.TabIndex = 0;
			btSendReport.Text = "&Send Info";
			btSendReport.Visible = false;
			btSendReport.AutoSizeType = AutoSizeType.Width;
			// 
			// btClose
			// 
			btClose.DialogResult = DialogResult.Cancel;
			btClose.Dock = DockStyle.None;
			btClose.Location = new Point(400, 0);
			btClose.Name = "btClose";
			btClose.Size = new Size(70, 25);
			btClose.TabIndex = 0;
			btClose.Text = "&Close";
			btClose.AutoSizeType = AutoSizeType.Width;
			// 
			// ErrorReportContentsForm
			// 
			AcceptButton = btSendReport;
			CancelButton = btClose;
			ClientSize = new Size(480, 355);
			// With no control box and a fixed border, the user closes the dialog through Close,
			// through Escape mapped by CancelButton, or through Send once it is shown.
			ControlBox = false;
			Controls.Add(tlpMainLayout);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			Icon = ((Icon)(resources.GetObject("$this.Icon")));
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ErrorReportContentsForm";
			Text = "Error Report Contents";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			Load += new EventHandler(OnFormLoad);
			ResumeLayout(false);
		}
		#endregion
		#endregion

		private void InitializeText()
		{
			btClose.Text = ShellRes.ErrorReportContentsForm_btClose_Text;
			Text = ShellRes.ErrorReportContentsForm_this_Text;
			btSendReport.Text = ShellRes.ErrorReportContentsForm_btSendReport_Text;
		}

		/// <summary>
		/// Puts focus on Close when the form appears, rather than on Send or the content control.
		/// </summary>
		private void OnFormLoad(object c, EventArgs e)
		{
			ActiveControl = btClose;
		}
	}
}
