using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell;
using DevExpress.XtraEditors;
using Devart.Shell.Controls;

namespace Devart.Shell.Studio.UI
{
	partial class UpdateForm
	{
		private UpdateViewModel viewModel;

		private Color badgeColor;
		private Font badgeFont = null;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private TableLayoutPanel tlpButtons;
		private SimpleButton btnAskLater;
		private SimpleButton btnUpdate;
		private AutoSizeSimpleButton btnActivate;
		private TableLayoutPanel tlpLayout;
		private LabelControl lbNewVersionAvailable;
		private LabelControl lbRevisionHistory;
		private LabelControl lbNewVersion;
		private LabelControl lbCurrentVersion;
		private PictureBox pbImage;
		private DevExpress.XtraBars.Navigation.NavigationFrame navigationFrame;
		private DevExpress.XtraBars.Navigation.NavigationPage navigationPage1;
		private DevExpress.XtraBars.Navigation.NavigationPage navigationPage2;
		private TableLayoutPanel tlpProgress;
		private ProgressBarControl progressBar;
		private LabelControl lbProgress;
		private SimpleButton btnDownloadCancel;
		private DevExpress.XtraBars.Navigation.NavigationPage navigationPage3;
		private LabelControl lbSubscription;
		private TableLayoutPanel tlpFinish;
		private LabelControl lbFinishTitle;
		private TableLayoutPanel tlpButtonsFinish;
		private SimpleButton btnFinishCancel;
		private SimpleButton btnFinishInstall;
		private LabelControl lbFinishRestart;
		private LabelControl lbFinishError;
		private PictureBox pbLogo;
		private PictureBox pbFinish;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				components?.Dispose();
				components = null;
				badgeFont?.Dispose();
				badgeFont = null;
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pbLogo = new PictureBox();
			this.tlpButtons = new TableLayoutPanel();
			this.btnAskLater = new SimpleButton();
			this.btnUpdate = new SimpleButton();
			this.btnActivate = new AutoSizeSimpleButton();
			this.tlpLayout = new TableLayoutPanel();
			this.lbSubscription = new LabelControl();
			this.pbImage = new PictureBox();
			this.lbNewVersionAvailable = new LabelControl();
			this.lbCurrentVersion = new LabelControl();
			this.lbNewVersion = new LabelControl();
			this.lbRevisionHistory = new LabelControl();
			this.navigationFrame = new DevExpress.XtraBars.Navigation.NavigationFrame();
			this.navigationPage1 = new DevExpress.XtraBars.Navigation.NavigationPage();
			this.navigationPage2 = new DevExpress.XtraBars.Navigation.NavigationPage();
			this.tlpProgress = new TableLayoutPanel();
			this.progressBar = new ProgressBarControl();
			this.lbProgress = new LabelControl();
			this.btnDownloadCancel = new SimpleButton();
			this.navigationPage3 = new DevExpress.XtraBars.Navigation.NavigationPage();
			this.tlpFinish = new TableLayoutPanel();
			this.pbFinish = new PictureBox();
			this.lbFinishTitle = new LabelControl();
			this.lbFinishRestart = new LabelControl();
			this.lbFinishError = new LabelControl();
			this.tlpButtonsFinish = new TableLayoutPanel();
			this.btnFinishCancel = new SimpleButton();
			this.btnFinishInstall = new SimpleButton();
			((System.ComponentModel.ISupportInitialize)(this.pbLogo)).BeginInit();
			this.tlpButtons.SuspendLayout();
			this.tlpLayout.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbImage)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.navigationFrame)).BeginInit();
			this.navigationFrame.SuspendLayout();
			this.navigationPage1.SuspendLayout();
			this.navigationPage2.SuspendLayout();
			this.navigationPage3.SuspendLayout();
			this.tlpProgress.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.progressBar)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.progressBar.Properties)).BeginInit();
			this.tlpFinish.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbFinish)).BeginInit();
			this.tlpButtonsFinish.SuspendLayout();
			this.SuspendLayout();
			// 
			// pbLogo
			// 
			this.pbLogo.BackgroundImageLayout = ImageLayout.Center;
			this.pbLogo.Dock = DockStyle.Top;
			this.pbLogo.Location = new Point(24, 0);
			this.pbLogo.Margin = new Padding(0);
			this.pbLogo.Name = "pbLogo";
			this.pbLogo.Size = new Size(368, 96);
			this.pbLogo.TabIndex = 7;
			this.pbLogo.TabStop = false;
			// 
			// tlpButtons
			// 
			this.tlpButtons.AutoSize = true;
			this.tlpButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tlpButtons.ColumnCount = 3;
			this.tlpButtons.ColumnStyles.Add(new ColumnStyle());
			this.tlpButtons.ColumnStyles.Add(new ColumnStyle());
			this.tlpButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			this.tlpButtons.Controls.Add(this.btnAskLater, 2, 0);
			this.tlpButtons.Controls.Add(this.btnUpdate, 0, 0);
			this.tlpButtons.Controls.Add(this.btnActivate, 1, 0);
			this.tlpButtons.Dock = DockStyle.Bottom;
			this.tlpButtons.Location = new Point(0, 379);
			this.tlpButtons.Name = "tlpButtons";
			this.tlpButtons.RowCount = 1;
			this.tlpButtons.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			this.tlpButtons.Size = new Size(368, 38);
			this.tlpButtons.TabIndex = 8;
			// 
			// btnAskLater
			// 
			this.btnAskLater.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
			this.btnAskLater.Appearance.Font = new Font("Tahoma", 9.75f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			this.btnAskLater.Appearance.Options.UseFont = true;
			this.btnAskLater.DialogResult = DialogResult.Ignore;
			this.btnAskLater.Location = new Point(268, 0);
			this.btnAskLater.Margin = new Padding(0);
			this.btnAskLater.Name = "btnAskLater";
			this.btnAskLater.Size = new Size(100, 38);
			this.btnAskLater.TabIndex = 3;
			this.btnAskLater.Text = "&Ask Later";
			// 
			// btnUpdate
			// 
			this.btnUpdate.Appearance.Font = new Font("Tahoma", 9.75f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			this.btnUpdate.Appearance.Options.UseFont = true;
			this.btnUpdate.Location = new Point(0, 0);
			this.btnUpdate.Margin = new Padding(0, 0, 8, 0);
			this.btnUpdate.Name = "btnUpdate";
			this.btnUpdate.Size = new Size(100, 38);
			this.btnUpdate.TabIndex = 1;
			this.btnUpdate.Text = "&Download";
			this.btnUpdate.Click += new EventHandler(this.btnUpdate_Click);
			// 
			// btnActivate
			// 
			this.btnActivate.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
			this.btnActivate.Appearance.Font = new Font("Tahoma", 9.75f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			this.btnActivate.Appearance.Options.UseFont = true;
			this.btnActivate.AutoSizeType = AutoSizeType.AutoSize;
			this.btnActivate.Location = new Point(108, 0);
			this.btnActivate.Margin = new Padding(0);
			this.btnActivate.Name = "btnActivate";
			this.btnActivate.Size = new Size(100, 38);
			this.btnActivate.TabIndex = 2;
			this.btnActivate.Click += new EventHandler(this.btnActivate_Click);
			// 
			// tlpLayout
			// 
			this.tlpLayout.ColumnCount = 1;
			this.tlpLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			this.tlpLayout.Controls.Add(this.lbSubscription, 0, 6);
			this.tlpLayout.Controls.Add(this.pbImage, 0, 1);
			this.tlpLayout.Controls.Add(this.lbNewVersionAvailable, 0, 2);
			this.tlpLayout.Controls.Add(this.lbCurrentVersion, 0, 3);
			this.tlpLayout.Controls.Add(this.lbNewVersion, 0, 4);
			this.tlpLayout.Controls.Add(this.lbRevisionHistory, 0, 5);
			this.tlpLayout.Dock = DockStyle.Fill;
			this.tlpLayout.Location = new Point(0, 0);
			this.tlpLayout.Name = "tlpLayout";
			this.tlpLayout.RowCount = 7;
			this.tlpLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 34F));
			this.tlpLayout.RowStyles.Add(new RowStyle());
			this.tlpLayout.RowStyles.Add(new RowStyle());
			this.tlpLayout.RowStyles.Add(new RowStyle());
			this.tlpLayout.RowStyles.Add(new RowStyle());
			this.tlpLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			this.tlpLayout.RowStyles.Add(new RowStyle());
			this.tlpLayout.Size = new Size(368, 379);
			this.tlpLayout.TabIndex = 9;
			// 
			// lbSubscription
			// 
			this.lbSubscription.Anchor = ((AnchorStyles)(AnchorStyles.Top));
			this.lbSubscription.Appearance.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			this.lbSubscription.Appearance.ImageAlign = ContentAlignment.TopLeft;
			this.lbSubscription.Appearance.Options.UseFont = true;
			this.lbSubscription.Appearance.Options.UseImageAlign = true;
			this.lbSubscription.AutoSizeMode = LabelAutoSizeMode.Vertical;
			this.lbSubscription.ImageAlignToText = ImageAlignToText.LeftTop;
			this.lbSubscription.Location = new Point(0, 345);
			this.lbSubscription.Margin = new Padding(0, 0, 0, 8);
			this.lbSubscription.Name = "lbSubscription";
			this.lbSubscription.Size = new Size(368, 26);
			this.lbSubscription.TabIndex = 13;
			this.lbSubscription.Text = "Unfortunately, the current product update is not available for your license. You need to renew your subscription to get the regular updates.";
			// 
			// pbImage
			// 
			this.pbImage.BackgroundImageLayout = ImageLayout.Center;
			this.pbImage.Dock = DockStyle.Fill;
			this.pbImage.Location = new Point(0, 34);
			this.pbImage.Margin = new Padding(0);
			this.pbImage.Name = "pbImage";
			this.pbImage.Size = new Size(368, 96);
			this.pbImage.TabIndex = 12;
			this.pbImage.TabStop = false;
			this.pbImage.Paint += new PaintEventHandler(this.pbImage_Paint);
			// 
			// lbNewVersionAvailable
			// 
			this.lbNewVersionAvailable.Anchor = ((AnchorStyles)(AnchorStyles.Top));
			this.lbNewVersionAvailable.Appearance.Font = new Font("Tahoma", 15.75f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			this.lbNewVersionAvailable.Appearance.Options.UseFont = true;
			this.lbNewVersionAvailable.Location = new Point(69, 146);
			this.lbNewVersionAvailable.Margin = new Padding(0, 16, 0, 0);
			this.lbNewVersionAvailable.Name = "lbNewVersionAvailable";
			this.lbNewVersionAvailable.Size = new Size(230, 25);
			this.lbNewVersionAvailable.TabIndex = 5;
			this.lbNewVersionAvailable.Text = "New version is available!";
			// 
			// lbCurrentVersion
			// 
			this.lbCurrentVersion.Anchor = ((AnchorStyles)(AnchorStyles.Top));
			this.lbCurrentVersion.Appearance.Font = new Font("Tahoma", 11.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			this.lbCurrentVersion.Appearance.Options.UseFont = true;
			this.lbCurrentVersion.Location = new Point(118, 195);
			this.lbCurrentVersion.Margin = new Padding(0, 24, 0, 0);
			this.lbCurrentVersion.Name = "lbCurrentVersion";
			this.lbCurrentVersion.Size = new Size(131, 18);
			this.lbCurrentVersion.TabIndex = 8;
			this.lbCurrentVersion.Text = "Current version: {0}";
			// 
			// lbNewVersion
			// 
			this.lbNewVersion.Anchor = ((AnchorStyles)(AnchorStyles.Top));
			this.lbNewVersion.Appearance.Font = new Font("Tahoma", 11.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			this.lbNewVersion.Appearance.Options.UseFont = true;
			this.lbNewVersion.Location = new Point(128, 221);
			this.lbNewVersion.Margin = new Padding(0, 8, 0, 0);
			this.lbNewVersion.Name = "lbNewVersion";
			this.lbNewVersion.Size = new Size(111, 18);
			this.lbNewVersion.TabIndex = 8;
			this.lbNewVersion.Text = "New version: {0}";
			// 
			// lbRevisionHistory
			// 
			this.lbRevisionHistory.AllowHtmlString = true;
			this.lbRevisionHistory.Anchor = ((AnchorStyles)(AnchorStyles.Top));
			this.lbRevisionHistory.Appearance.Font = new Font("Tahoma", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			this.lbRevisionHistory.Appearance.Options.UseFont = true;
			this.lbRevisionHistory.Cursor = Cursors.Hand;
			this.lbRevisionHistory.Location = new Point(139, 263);
			this.lbRevisionHistory.Margin = new Padding(0, 24, 0, 0);
			this.lbRevisionHistory.Name = "lbRevisionHistory";
			this.lbRevisionHistory.Size = new Size(90, 19);
			this.lbRevisionHistory.TabIndex = 10;
			this.lbRevisionHistory.Text = "<href>What\'s New?</href>";
			this.lbRevisionHistory.HyperlinkClick += new DevExpress.Utils.HyperlinkClickEventHandler(this.lbRevisionHistory_HyperlinkClick);
			// 
			// navigationFrame
			// 
			this.navigationFrame.Controls.Add(this.navigationPage1);
			this.navigationFrame.Controls.Add(this.navigationPage2);
			this.navigationFrame.Controls.Add(this.navigationPage3);
			this.navigationFrame.Dock = DockStyle.Fill;
			this.navigationFrame.Location = new Point(24, 96);
			this.navigationFrame.Name = "navigationFrame";
			this.navigationFrame.Pages.AddRange(new DevExpress.XtraBars.Navigation.NavigationPageBase[]
			{
				this.navigationPage1,
				this.navigationPage2,
				this.navigationPage3
			});
			this.navigationFrame.SelectedPage = this.navigationPage1;
			this.navigationFrame.Size = new Size(368, 417);
			this.navigationFrame.TabIndex = 10;
			this.navigationFrame.TransitionAnimationProperties.FrameInterval = 3000;
			// 
			// navigationPage1
			// 
			this.navigationPage1.Controls.Add(this.tlpLayout);
			this.navigationPage1.Controls.Add(this.tlpButtons);
			this.navigationPage1.Name = "navigationPage1";
			this.navigationPage1.Size = new Size(368, 417);
			// 
			// navigationPage2
			// 
			this.navigationPage2.Controls.Add(this.tlpProgress);
			this.navigationPage2.Name = "navigationPage2";
			this.navigationPage2.Size = new Size(368, 417);
			// 
			// tlpProgress
			// 
			this.tlpProgress.ColumnCount = 1;
			this.tlpProgress.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tlpProgress.Controls.Add(this.progressBar, 0, 1);
			this.tlpProgress.Controls.Add(this.lbProgress, 0, 0);
			this.tlpProgress.Controls.Add(this.btnDownloadCancel, 0, 2);
			this.tlpProgress.Dock = DockStyle.Fill;
			this.tlpProgress.Location = new Point(0, 0);
			this.tlpProgress.Name = "tlpProgress";
			this.tlpProgress.RowCount = 3;
			this.tlpProgress.RowStyles.Add(new RowStyle(SizeType.Percent, 30F));
			this.tlpProgress.RowStyles.Add(new RowStyle(SizeType.Percent, 70F));
			this.tlpProgress.RowStyles.Add(new RowStyle());
			this.tlpProgress.Size = new Size(368, 417);
			this.tlpProgress.TabIndex = 0;
			// 
			// progressBar
			// 
			this.progressBar.Dock = DockStyle.Top;
			this.progressBar.Location = new Point(24, 113);
			this.progressBar.Margin = new Padding(24, 0, 24, 0);
			this.progressBar.Name = "progressBar";
			this.progressBar.Properties.AllowAnimationOnValueChanged = DevExpress.Utils.DefaultBoolean.True;
			this.progressBar.Properties.Appearance.BackColor = Color.Transparent;
			this.progressBar.Properties.FlowAnimationEnabled = true;
			this.progressBar.ShowProgressInTaskBar = true;
			this.progressBar.Size = new Size(320, 8);
			this.progressBar.TabIndex = 0;
			this.progressBar.PositionChanged += new EventHandler(this.progressBar_PositionChanged);
			// 
			// lbProgress
			// 
			this.lbProgress.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left));
			this.lbProgress.Location = new Point(27, 92);
			this.lbProgress.Margin = new Padding(27, 3, 3, 8);
			this.lbProgress.Name = "lbProgress";
			this.lbProgress.Size = new Size(0, 13);
			this.lbProgress.TabIndex = 1;
			// 
			// btnDownloadCancel
			// 
			this.btnDownloadCancel.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
			this.btnDownloadCancel.Appearance.Font = new Font("Tahoma", 9.75f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			this.btnDownloadCancel.Appearance.Options.UseFont = true;
			this.btnDownloadCancel.DialogResult = DialogResult.Cancel;
			this.btnDownloadCancel.Location = new Point(268, 378);
			this.btnDownloadCancel.Margin = new Padding(0);
			this.btnDownloadCancel.Name = "btnDownloadCancel";
			this.btnDownloadCancel.Size = new Size(100, 38);
			this.btnDownloadCancel.TabIndex = 2;
			// 
			// navigationPage3
			// 
			this.navigationPage3.Controls.Add(this.tlpFinish);
			this.navigationPage3.Controls.Add(this.tlpButtonsFinish);
			this.navigationPage3.Name = "navigationPage3";
			this.navigationPage3.Size = new Size(368, 417);
			// 
			// tlpFinish
			// 
			this.tlpFinish.ColumnCount = 1;
			this.tlpFinish.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tlpFinish.Controls.Add(this.pbFinish, 0, 1);
			this.tlpFinish.Controls.Add(this.lbFinishTitle, 0, 2);
			this.tlpFinish.Controls.Add(this.lbFinishRestart, 0, 4);
			this.tlpFinish.Controls.Add(this.lbFinishError, 0, 3);
			this.tlpFinish.Dock = DockStyle.Fill;
			this.tlpFinish.Location = new Point(0, 0);
			this.tlpFinish.Name = "tlpFinish";
			this.tlpFinish.RowCount = 5;
			this.tlpFinish.RowStyles.Add(new RowStyle(SizeType.Absolute, 34F));
			this.tlpFinish.RowStyles.Add(new RowStyle());
			this.tlpFinish.RowStyles.Add(new RowStyle());
			this.tlpFinish.RowStyles.Add(new RowStyle());
			this.tlpFinish.RowStyles.Add(new RowStyle());
			this.tlpFinish.Size = new Size(368, 379);
			this.tlpFinish.TabIndex = 10;
			// 
			// pbFinish
			// 
			this.pbFinish.BackgroundImageLayout = ImageLayout.Center;
			this.pbFinish.Dock = DockStyle.Fill;
			this.pbFinish.Location = new Point(0, 34);
			this.pbFinish.Margin = new Padding(0);
			this.pbFinish.Name = "pbFinish";
			this.pbFinish.Size = new Size(368, 96);
			this.pbFinish.TabIndex = 12;
			this.pbFinish.TabStop = false;
			// 
			// lbFinishTitle
			// 
			this.lbFinishTitle.Anchor = ((AnchorStyles)(AnchorStyles.Top));
			this.lbFinishTitle.Appearance.Font = new Font("Tahoma", 15.75f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			this.lbFinishTitle.Appearance.Options.UseFont = true;
			this.lbFinishTitle.Location = new Point(103, 146);
			this.lbFinishTitle.Margin = new Padding(0, 16, 0, 0);
			this.lbFinishTitle.Name = "lbFinishTitle";
			this.lbFinishTitle.Size = new Size(161, 25);
			this.lbFinishTitle.TabIndex = 5;
			this.lbFinishTitle.Text = "Ready to update!";
			// 
			// lbFinishRestart
			// 
			this.lbFinishRestart.AllowHtmlString = true;
			this.lbFinishRestart.Anchor = ((AnchorStyles)(AnchorStyles.Top));
			this.lbFinishRestart.Appearance.Options.UseTextOptions = true;
			this.lbFinishRestart.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.lbFinishRestart.AppearanceDisabled.Options.UseTextOptions = true;
			this.lbFinishRestart.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.lbFinishRestart.AutoSizeMode = LabelAutoSizeMode.Vertical;
			this.lbFinishRestart.ImageAlignToText = ImageAlignToText.LeftTop;
			this.lbFinishRestart.Location = new Point(0, 203);
			this.lbFinishRestart.Margin = new Padding(0, 0, 0, 16);
			this.lbFinishRestart.Name = "lbFinishRestart";
			this.lbFinishRestart.Size = new Size(368, 26);
			this.lbFinishRestart.TabIndex = 13;
			this.lbFinishRestart.Text = "Everything is ready for installing the update {0} {1}. During the update installation, the application <b>restart</b> will be required.";
			// 
			// lbFinishError
			// 
			this.lbFinishError.Anchor = ((AnchorStyles)(AnchorStyles.Bottom));
			this.lbFinishError.AutoSizeMode = LabelAutoSizeMode.Vertical;
			this.lbFinishError.ImageAlignToText = ImageAlignToText.LeftTop;
			this.lbFinishError.Location = new Point(8, 188);
			this.lbFinishError.Margin = new Padding(8, 16, 8, 16);
			this.lbFinishError.Name = "lbFinishError";
			this.lbFinishError.Size = new Size(352, 0);
			this.lbFinishError.TabIndex = 13;
			this.lbFinishError.TextChanged += new EventHandler(this.lbFinishError_TextChanged);
			// 
			// tlpButtonsFinish
			// 
			this.tlpButtonsFinish.AutoSize = true;
			this.tlpButtonsFinish.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tlpButtonsFinish.ColumnCount = 2;
			this.tlpButtonsFinish.ColumnStyles.Add(new ColumnStyle());
			this.tlpButtonsFinish.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tlpButtonsFinish.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
			this.tlpButtonsFinish.Controls.Add(this.btnFinishCancel, 1, 0);
			this.tlpButtonsFinish.Controls.Add(this.btnFinishInstall, 0, 0);
			this.tlpButtonsFinish.Dock = DockStyle.Bottom;
			this.tlpButtonsFinish.Location = new Point(0, 379);
			this.tlpButtonsFinish.Name = "tlpButtonsFinish";
			this.tlpButtonsFinish.RowCount = 1;
			this.tlpButtonsFinish.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tlpButtonsFinish.Size = new Size(368, 38);
			this.tlpButtonsFinish.TabIndex = 11;
			// 
			// btnFinishCancel
			// 
			this.btnFinishCancel.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
			this.btnFinishCancel.Appearance.Font = new Font("Tahoma", 9.75f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			this.btnFinishCancel.Appearance.Options.UseFont = true;
			this.btnFinishCancel.DialogResult = DialogResult.Ignore;
			this.btnFinishCancel.Location = new Point(268, 0);
			this.btnFinishCancel.Margin = new Padding(0);
			this.btnFinishCancel.Name = "btnFinishCancel";
			this.btnFinishCancel.Size = new Size(100, 38);
			this.btnFinishCancel.TabIndex = 3;
			// 
			// btnFinishInstall
			// 
			this.btnFinishInstall.Appearance.Font = new Font("Tahoma", 9.75f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			this.btnFinishInstall.Appearance.Options.UseFont = true;
			this.btnFinishInstall.Location = new Point(0, 0);
			this.btnFinishInstall.Margin = new Padding(0, 0, 8, 0);
			this.btnFinishInstall.Name = "btnFinishInstall";
			this.btnFinishInstall.Size = new Size(100, 38);
			this.btnFinishInstall.TabIndex = 1;
			this.btnFinishInstall.Text = "&Update...";
			this.btnFinishInstall.Click += new EventHandler(this.btnFinishInstall_Click);
			// 
			// UpdateForm
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.ClientSize = new Size(416, 537);
			this.Controls.Add(this.navigationFrame);
			this.Controls.Add(this.pbLogo);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.MinimumSize = new Size(430, 576);
			this.Name = "UpdateForm";
			this.Padding = new Padding(24, 0, 24, 24);
			this.FormClosing += new FormClosingEventHandler(this.UpdateForm_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.pbLogo)).EndInit();
			this.tlpButtons.ResumeLayout(false);
			this.tlpLayout.ResumeLayout(false);
			this.tlpLayout.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbImage)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.navigationFrame)).EndInit();
			this.navigationFrame.ResumeLayout(false);
			this.navigationPage1.ResumeLayout(false);
			this.navigationPage1.PerformLayout();
			this.navigationPage2.ResumeLayout(false);
			this.tlpProgress.ResumeLayout(false);
			this.tlpProgress.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.progressBar.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.progressBar)).EndInit();
			this.navigationPage3.ResumeLayout(false);
			this.navigationPage3.PerformLayout();
			this.tlpButtonsFinish.ResumeLayout(false);
			this.tlpFinish.ResumeLayout(false);
			this.tlpFinish.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbFinish)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		private void ApplyResources()
		{
			this.btnAskLater.Text = Devart.Shell.ShellRes.UpdateForm_btnAskLater_Text;
			this.btnUpdate.Text = Devart.Shell.ShellRes.UpdateForm_btnUpdate_Text;
			this.lbRevisionHistory.Text = Devart.Shell.ShellRes.UpdateForm_lbRevisionHistory_Text;
			this.lbNewVersionAvailable.Text = Devart.Shell.ShellRes.UpdateForm_lbNewVersionAvailable_Text;
			this.lbNewVersion.Text = Devart.Shell.ShellRes.UpdateForm_lbNewVersion_Text;
			this.lbCurrentVersion.Text = Devart.Shell.ShellRes.UpdateForm_lbCurrentVersion_Text;
			this.lbFinishTitle.Text = Devart.Shell.ShellRes.UpdateForm_lbFinishTitle_Text;
			this.btnFinishInstall.Text = Devart.Shell.ShellRes.UpdateForm_btnFinishInstall_Text;
			this.lbSubscription.Text = Devart.Shell.ShellRes.UpdateForm_lbSubscription_Text;
			this.lbFinishRestart.Text = Devart.Shell.ShellRes.UpdateForm_lbFinishRestart_Text;
		}
	}
}
