/*
 * Shows an update-available dialog and holds the view model that decides what it shows and does.
 * UpdateFormViewModel reads product and license information once, in its constructor, to set
 * visibility flags, texts and whether updating is allowed. The form binds its controls to those
 * properties when the view model is assigned, and paints a version badge from NewVersion. The
 * buttons and link run the view model's commands, which open product pages in a browser window.
 * LoadProductUpdate streams an installer into the Downloads folder, reports progress in the status
 * bar, and on success records the file path and version in the update options.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Windows.Input;

using DevExpress.Utils;

using DevExpress.XtraEditors;

using Devart.Shell.Common;
using Devart.Shell.Common.HttpHandler;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;

namespace Devart.Shell
{
	/// <summary>
	/// Dialog that shows the product logo, a painted version badge, trial or subscription text, and
	/// Update, Buy/Renew and Ask Later buttons; Ask Later closes it with DialogResult.OK.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
	internal class UpdateForm : XtraForm
	{
		private UpdateFormViewModel viewModel;
		private System.Drawing.Color versionColor;
		/// <summary>
		/// Created in the constructor and disposed in Dispose; pbImage_Paint uses it both to
		/// measure and to draw the version text, so both use the same size.
		/// </summary>
		private System.Drawing.Font versionFont;
		#region Constructor & Component
		public UpdateForm(UpdateFormViewModel viewModel)
		{
			// InitializeComponent must run before the ViewModel setter, because the setter binds
			// controls that it creates; InitializeStrings then replaces the designer texts with
			// resource strings.
			InitializeComponent();
			InitializeStrings();
			this.ViewModel = viewModel;
			// The back-reference lets LoadProductUpdate set this form's DialogResult.
			this.ViewModel.View = this;
			this.versionFont = new System.Drawing.Font(VisualStyleConstants.FontUI.FontFamily, 11f);
		}
		private System.ComponentModel.IContainer components = null;
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
				this.components.Dispose();
			if (disposing && (this.versionFont != null))
				this.versionFont.Dispose();
			base.Dispose(disposing);
		}
		/// <summary>
		/// The Controls are added with tlpLayout first, so pbLogo (top) and tlpButtons (bottom) are
		/// docked first and tlpLayout fills the rest. In tlpButtons the third column takes 100
		/// percent, which pushes Ask Later to the right. Row 0 of tlpLayout is a fixed 72-pixel gap
		/// and the last row absorbs the spare height.
		/// </summary>
		private void InitializeComponent()
		{
			this.pbLogo = new System.Windows.Forms.PictureBox();
			this.tlpButtons = new System.Windows.Forms.TableLayoutPanel();
			this.btnAskLater = new DevExpress.XtraEditors.SimpleButton();
			this.btnUpdate = new DevExpress.XtraEditors.SimpleButton();
			this.btnActivate = new Devart.Shell.Controls.AutoSizeSimpleButton();
			this.tlpLayout = new System.Windows.Forms.TableLayoutPanel();
			this.lbRevisionHistory = new DevExpress.XtraEditors.LabelControl();
			this.lbSubscription = new DevExpress.XtraEditors.LabelControl();
			this.lbDaysLabel = new DevExpress.XtraEditors.LabelControl();
			this.lbTrial = new DevExpress.XtraEditors.LabelControl();
			this.pbImage = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pbLogo)).BeginInit();
			this.tlpButtons.SuspendLayout();
			this.tlpLayout.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbImage)).BeginInit();
			this.SuspendLayout();
			// 
			// pbLogo
			// 
			this.pbLogo.Dock = System.Windows.Forms.DockStyle.Top;
			this.pbLogo.Location = new System.Drawing.Point(24, 0);
			this.pbLogo.Margin = new System.Windows.Forms.Padding(0);
			this.pbLogo.Name = "pbLogo";
			this.pbLogo.Size = new System.Drawing.Size(368, 96);
			this.pbLogo.TabIndex = 7;
			this.pbLogo.TabStop = false;
			// 
			// tlpButtons
			// 
			this.tlpButtons.AutoSize = true;
			this.tlpButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tlpButtons.ColumnCount = 3;
			this.tlpButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpButtons.Controls.Add(this.btnAskLater, 2, 0);
			this.tlpButtons.Controls.Add(this.btnUpdate, 0, 0);
			this.tlpButtons.Controls.Add(this.btnActivate, 1, 0);
			this.tlpButtons.Dock = DockStyle.Bottom;
			this.tlpButtons.Location = new System.Drawing.Point(24, 475);
			this.tlpButtons.Name = "tlpButtons";
			this.tlpButtons.RowCount = 1;
			this.tlpButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpButtons.Size = new System.Drawing.Size(368, 38);
			this.tlpButtons.TabIndex = 8;
			// 
			// btnAskLater
			// 
			this.btnAskLater.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
			this.btnAskLater.Appearance.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
				((byte)(204)));
			this.btnAskLater.Appearance.Options.UseFont = true;
			this.btnAskLater.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnAskLater.Location = new System.Drawing.Point(268, 0);
			this.btnAskLater.Margin = new System.Windows.Forms.Padding(0);
			this.btnAskLater.Name = "btnAskLater";
			this.btnAskLater.Size = new System.Drawing.Size(100, 38);
			this.btnAskLater.TabIndex = 3;
			this.btnAskLater.Text = "&Ask Later";
			// 
			// btnUpdate
			// 
			this.btnUpdate.Appearance.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
				((byte)(204)));
			this.btnUpdate.Appearance.Options.UseFont = true;
			this.btnUpdate.Location = new System.Drawing.Point(0, 0);
			this.btnUpdate.Margin = new System.Windows.Forms.Padding(0, 0, 8, 0);
			this.btnUpdate.Name = "btnUpdate";
			this.btnUpdate.Size = new System.Drawing.Size(100, 38);
			this.btnUpdate.TabIndex = 1;
			this.btnUpdate.Text = "&Update";
			this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
			// 
			// btnActivate
			// 
			this.btnActivate.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
			this.btnActivate.Appearance.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
				((byte)(204)));
			this.btnActivate.Appearance.Options.UseFont = true;
			this.btnActivate.AutoSizeType = Devart.Shell.Controls.AutoSizeType.Height;
			this.btnActivate.Location = new System.Drawing.Point(108, 0);
			this.btnActivate.Margin = new System.Windows.Forms.Padding(0);
			this.btnActivate.Name = "btnActivate";
			this.btnActivate.Size = new System.Drawing.Size(100, 38);
			this.btnActivate.TabIndex = 2;
			this.btnActivate.Click += new System.EventHandler(this.btnActivate_Click);
			// 
			// tlpLayout
			// 
			this.tlpLayout.ColumnCount = 1;
			this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpLayout.Controls.Add(this.lbRevisionHistory, 0, 5);
			this.tlpLayout.Controls.Add(this.lbSubscription, 0, 4);
			this.tlpLayout.Controls.Add(this.lbDaysLabel, 0, 2);
			this.tlpLayout.Controls.Add(this.lbTrial, 0, 3);
			this.tlpLayout.Controls.Add(this.pbImage, 0, 1);
			this.tlpLayout.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpLayout.Location = new System.Drawing.Point(24, 96);
			this.tlpLayout.Name = "tlpLayout";
			this.tlpLayout.RowCount = 6;
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 72F));
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpLayout.Size = new System.Drawing.Size(368, 379);
			this.tlpLayout.TabIndex = 9;
			// 
			// lbRevisionHistory
			// 
			this.lbRevisionHistory.AllowHtmlString = true;
			this.lbRevisionHistory.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.lbRevisionHistory.Appearance.Font = new System.Drawing.Font("Tahoma", 12f, System.Drawing.FontStyle.Regular,
				System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lbRevisionHistory.Cursor = System.Windows.Forms.Cursors.Hand;
			this.lbRevisionHistory.Location = new System.Drawing.Point(139, 271);
			this.lbRevisionHistory.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.lbRevisionHistory.Name = "lbRevisionHistory";
			this.lbRevisionHistory.Size = new System.Drawing.Size(90, 19);
			this.lbRevisionHistory.TabIndex = 10;
			this.lbRevisionHistory.Text = "<href>What's New?</href>";
			this.lbRevisionHistory.HyperlinkClick += new HyperlinkClickEventHandler(this.lbRevisionHistory_HyperlinkClick);
			// 
			// lbSubscription
			// 
			this.lbSubscription.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.lbSubscription.Appearance.Font = new System.Drawing.Font("Tahoma", 12f, System.Drawing.FontStyle.Regular,
				System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lbSubscription.Location = new System.Drawing.Point(77, 244);
			this.lbSubscription.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.lbSubscription.Name = "lbSubscription";
			this.lbSubscription.Size = new System.Drawing.Size(214, 19);
			this.lbSubscription.TabIndex = 8;
			this.lbSubscription.Text = "Your subscription has expired!";
			// 
			// lbDaysLabel
			// 
			this.lbDaysLabel.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.lbDaysLabel.Appearance.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Regular,
				System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lbDaysLabel.Location = new System.Drawing.Point(69, 184);
			this.lbDaysLabel.Margin = new System.Windows.Forms.Padding(0, 16, 0, 0);
			this.lbDaysLabel.Name = "lbDaysLabel";
			this.lbDaysLabel.Size = new System.Drawing.Size(230, 25);
			this.lbDaysLabel.TabIndex = 5;
			this.lbDaysLabel.Text = "New version is available!";
			// 
			// lbTrial
			// 
			this.lbTrial.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.lbTrial.Appearance.Font = new System.Drawing.Font("Tahoma", 12f, System.Drawing.FontStyle.Regular,
				System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lbTrial.Location = new System.Drawing.Point(184, 217);
			this.lbTrial.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.lbTrial.Name = "lbTrial";
			this.lbTrial.Size = new System.Drawing.Size(0, 19);
			this.lbTrial.TabIndex = 8;
			// 
			// pbImage
			// 
			this.pbImage.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.pbImage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pbImage.Location = new System.Drawing.Point(0, 72);
			this.pbImage.Margin = new System.Windows.Forms.Padding(0);
			this.pbImage.Name = "pbImage";
			this.pbImage.Size = new System.Drawing.Size(368, 96);
			this.pbImage.TabIndex = 12;
			this.pbImage.TabStop = false;
			this.pbImage.Paint += new System.Windows.Forms.PaintEventHandler(this.pbImage_Paint);
			// 
			// UpdateForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(416, 537);
			this.Controls.Add(this.tlpLayout);
			this.Controls.Add(this.tlpButtons);
			this.Controls.Add(this.pbLogo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UpdateForm";
			this.Padding = new System.Windows.Forms.Padding(24, 0, 24, 24);
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			((System.ComponentModel.ISupportInitialize)(this.pbLogo)).EndInit();
			this.tlpButtons.ResumeLayout(false);
			this.tlpLayout.ResumeLayout(false);
			this.tlpLayout.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbImage)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		private System.Windows.Forms.PictureBox pbLogo;
		private System.Windows.Forms.TableLayoutPanel tlpButtons;
		private DevExpress.XtraEditors.SimpleButton btnAskLater;
		private DevExpress.XtraEditors.SimpleButton btnUpdate;
		private Devart.Shell.Controls.AutoSizeSimpleButton btnActivate;
		private System.Windows.Forms.TableLayoutPanel tlpLayout;
		private DevExpress.XtraEditors.LabelControl lbDaysLabel;
		private DevExpress.XtraEditors.LabelControl lbSubscription;
		private DevExpress.XtraEditors.LabelControl lbRevisionHistory;
		private DevExpress.XtraEditors.LabelControl lbTrial;
		private System.Windows.Forms.PictureBox pbImage;
		/// <summary>
		/// btnActivate and lbTrial get no text here because their Text is bound to the view model.
		/// </summary>
		private void InitializeStrings()
		{
			this.btnAskLater.Text = ShellRes.UpdateForm_btnAskLater_Text;
			this.btnUpdate.Text = ShellRes.UpdateForm_btnUpdate_Text;
			this.lbRevisionHistory.Text = ShellRes.UpdateForm_lbRevisionHistory_Text;
			this.lbDaysLabel.Text = ShellRes.UpdateForm_lbDaysLabel_Text;
			this.lbSubscription.Text = ShellRes.UpdateForm_lbSubscription_Text;
		}
		#endregion
		#region Properties
		/// <summary>
		/// The setter is private and runs once from the constructor; assigning again would add a
		/// second binding to the same control property, which DataBindings.Add rejects with an
		/// exception.
		/// </summary>
		public UpdateFormViewModel ViewModel
		{
			get { return this.viewModel; }
			private set
			{
				this.viewModel = value;
				this.pbLogo.Image = this.viewModel.Logo;
				this.lbSubscription.DataBindings.Add("Visible", this.viewModel, "SubsctiptionVisible");
				this.lbTrial.DataBindings.Add("Text", this.viewModel, "Trial");
				this.lbTrial.DataBindings.Add("Visible", this.viewModel, "TrialVisible");
				this.btnActivate.DataBindings.Add("Visible", this.viewModel, "BuyVisible");
				this.btnActivate.DataBindings.Add("Text", this.viewModel, "BuyButtonText");
				this.btnUpdate.DataBindings.Add("Enabled", this.viewModel, "CanUpdate");
				// Both labels take the skin's text colour rather than the designer default.
				this.lbTrial.ForeColor = this.lbSubscription.ForeColor = ServiceManager.VisualStyle.GetColor(SkinColors.TextColor);
				versionColor = System.Drawing.Color.FromArgb(90, 190, 90);
				this.pbImage.BackgroundImage = ServiceManager.Images.GetImage(72, 96, 96);
			}
		}
		#endregion

		internal void BeginWait()
		{
		}
		internal void EndWait()
		{
		}

		/// <summary>
		/// The commands wrap parameterless methods, so null is passed as the parameter.
		/// </summary>
		private void lbRevisionHistory_HyperlinkClick(object sender, HyperlinkClickEventArgs e)
		{
			this.ViewModel.VersionChangesCommand.Execute(null);
		}

		private void btnUpdate_Click(object sender, EventArgs e)
		{
			this.viewModel.UpdateCommand.Execute(null);
		}

		private void btnActivate_Click(object sender, EventArgs e)
		{
			this.viewModel.BuyCommand.Execute(null);
		}

		/// <summary>
		/// Draws a pill-shaped badge right of the image centre. Example: text measuring 50 by 18
		/// gives w = 58, h = 20 and corner radius 10; on the 368-wide box x = 188. The back-colour
		/// shape at y = 7 is filled first and the coloured one at y = 4 on top of it, so a 3-pixel
		/// strip of back colour shows below the badge. The text is centred in a rectangle 3 pixels
		/// shorter than the badge.
		/// </summary>
		private void pbImage_Paint(object sender, PaintEventArgs e)
		{
			e.Graphics.TextRenderingHint = TextRenderingHint.SystemDefault;
			e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
			SolidBrush brush = new SolidBrush(this.versionColor);
			SolidBrush backBrush = new SolidBrush(BackColor);
			// A layout width of 100 limits the measured width, so longer version text wraps onto
			// more lines and the badge grows taller.
			SizeF size = e.Graphics.MeasureString(viewModel.NewVersion, this.versionFont, 100);
			int w = (int)size.Width + 8;
			int h = (int)size.Height + 2;
			int x = this.pbImage.Width / 2 + 4;
			int y = 4 + 3;
			int logoX = pbImage.BackgroundImage.Width;
			GraphicsPath path = GraphicsUtils.CreateRoundedPath(x, 4, w, h, h / 2);
			GraphicsPath path1 = GraphicsUtils.CreateRoundedPath(x, y, w, h, h / 2);
			e.Graphics.FillPath(backBrush, path1);
			e.Graphics.FillPath(brush, path);
			Rectangle rect = new Rectangle(x, y, w, h - 3);
			StringFormat stringFormat = new StringFormat();
			stringFormat.LineAlignment = StringAlignment.Center;
			stringFormat.Alignment = StringAlignment.Center;
			stringFormat.Trimming = StringTrimming.None;
			e.Graphics.DrawString(viewModel.NewVersion, this.versionFont, Brushes.White, rect, stringFormat);
			backBrush.Dispose();
			brush.Dispose();
			stringFormat.Dispose();
			path1.Dispose();
			path.Dispose();
		}
	}

	internal class UpdateFormViewModel
	{
		/// <summary>
		/// Static, so it is shared by all instances; set at the start of LoadProductUpdate and
		/// cleared in its finally block.
		/// </summary>
		internal static bool IsDownloading = false;

		private HttpHandler downloadHttpHandler;
		private IProductInfo productInfo;
		private UpdateOptionGroup options;
		/// <summary>
		/// License cases: without ILicenseInfo the Buy button reads ExtendExpress; in evaluation
		/// the trial text shows with a Buy button; otherwise, an expired subscription shows the
		/// subscription label, disables Update and offers Renew; else the Buy button is hidden.
		/// CanUpdate and BuyVisible start true and are only cleared here.
		/// </summary>
		public UpdateFormViewModel(IProductInfo productInfo, UpdateOptionGroup options)
		{
			this.Logo = productInfo.GetImage(ProductImage.AboutWindow);
			this.productInfo = productInfo;
			this.options = options;

			this.UpdateCommand = new RelayCommand(Update);
			this.ViewClosingCommand = new RelayCommand<object>(ViewClosing);
			this.VersionChangesCommand = new RelayCommand(OpenVersionChanges);
			this.BuyCommand = new RelayCommand(BuyProduct);

			string edition = productInfo.GetString(ProductInfoString.ProductEdition);
			// An empty or null edition falls back to "EXP". GetEditionColor reads the raw string
			// again and handles an empty or null edition itself.
			if (string.IsNullOrEmpty(edition))
				edition = "EXP";
			// Example: edition "pro" becomes "PRO"; null or empty becomes "EXP".
			this.Edition = edition.ToUpperInvariant();
			this.EditionColor = GetEditionColor(productInfo);
			ILicenseInfo info = productInfo as ILicenseInfo;
			AboutFormInitParameters parameters = AboutFormInitParameters.FromProductInfo(productInfo);
			this.BuyVisible = true;
			this.CanUpdate = true;
			if (info != null)
			{
				if (info.EvaluationEnabled)
				{
					this.TrialVisible = true;
					this.Trial = parameters.Evaluation;
					this.BuyButtonText = ShellSR.ProductUpdate_Buy;
				}
				else
				{
					this.SubsctiptionVisible = false;
					if (info.Owner != null && info.Owner.SubscriptionExpired)
					{
						this.SubsctiptionVisible = true;
						this.CanUpdate = false;
						this.BuyButtonText = ShellSR.ProductUpdate_RenewSubscription;
					}
					else
						this.BuyVisible = false;
				}
			}
			else
			{
				this.BuyButtonText = ShellSR.ProductUpdate_ExtendExpress;
			}
		}

		public bool DownloadBeta { get; set; }
		public UpdateForm View { get; set; }
		public Image Logo { get; private set; }
		public string Edition { get; private set; }
		public Color EditionColor { get; private set; }
		/// <summary>
		/// Set from outside. It is used for the badge text, by GetExeFileName (which requires a
		/// string System.Version can parse), and is stored as the downloaded version.
		/// </summary>
		public string NewVersion { get; set; }

		public bool SubsctiptionVisible { get; private set; }
		public string Trial { get; private set; }
		public bool TrialVisible { get; private set; }
		public string BuyButtonText { get; private set; }
		public bool CanUpdate { get; set; }
		public bool BuyVisible { get; private set; }

		#region Commands
		public System.Windows.Input.ICommand VersionChangesCommand { get; private set; }
		public System.Windows.Input.ICommand UpdateCommand { get; private set; }
		public System.Windows.Input.ICommand BuyCommand { get; private set; }
		public System.Windows.Input.ICommand ViewClosingCommand { get; private set; }
		private void Update()
		{
			// The download page is the product page URL with "/download.html" appended.
			string url = this.productInfo.GetString(ProductInfoString.ProductPage) + "/download.html";
			MiscUtils.OpenLinkNewWindow(productInfo, url, "update");
		}
		private void ViewClosing(object p)
		{ }
		private void OpenVersionChanges()
		{
			string url = productInfo.GetString(ProductInfoString.ProductRevisionsHistory);
			MiscUtils.OpenLinkNewWindow(productInfo, url, "update");
		}
		#endregion

		#region Helper methods

		/// <summary>
		/// Setting DialogResult closes the dialog before the download starts. Build choice:
		/// DownloadBeta forces Beta; a Beta build that did not ask for beta gets Release; any other
		/// build keeps its own type. The finally block runs on the error return too, so handlers
		/// are detached and IsDownloading cleared on every path. Options are saved only when a
		/// non-empty file was written.
		/// </summary>
		private async void LoadProductUpdate()
		{
			IsDownloading = true;
			string updateUrl = productInfo.GetString(ProductInfoString.ProductUpdateURL);
			downloadHttpHandler = new HttpHandler();
			downloadHttpHandler.DownloadProgress += httpHandler_DownloadProgress;
			ServiceManager.Shell.IdeClosing += Shell_IdeClosing;
			this.View.DialogResult = DialogResult.OK;
			BuildType buildType;
			if (DownloadBeta)
				buildType = BuildType.Beta;
			else if (productInfo.BuildType == BuildType.Beta)
				buildType = BuildType.Release;
			else
				buildType = productInfo.BuildType;
			string fileName = GetDownloadPath(productInfo);
			FileStream stream = null;
			bool emptyStream = false;
			try
			{
				stream = new FileStream(fileName, FileMode.Create);
				await downloadHttpHandler.DownloadFileAsync(ServiceManager.Shell, updateUrl,
					buildType, productInfo.GetString(ProductInfoString.ShellVersion),
					productInfo.GetString(ProductInfoString.SubscriptionNumber),
					ServiceManager.Shell.LocaleInfo, stream);
			}
			catch (Exception e)
			{
				ServiceManager.TraceException(this, e);
				ServiceManager.Messages.ShowError(ServiceManager.Windows.DialogOwner,
					ShellSR.ProductUpdate_UnexpectedError + "\r\n" + e.Message);
				return;
			}
			finally
			{
				// The length is read before Close, since it cannot be read afterwards; a
				// zero-length file is reported as an error after cleanup.
				if (stream != null && stream.Length == 0)
					emptyStream = true;
				if (stream != null)
					stream.Close();
				downloadHttpHandler.DownloadProgress -= httpHandler_DownloadProgress;
				ServiceManager.Shell.IdeClosing -= Shell_IdeClosing;
				IsDownloading = false;
			}
			if (emptyStream)
			{
				ServiceManager.Messages.ShowError(ServiceManager.Windows.DialogOwner,
					ShellSR.ProductUpdate_UnexpectedError);
				return;
			}
			this.options.SetValue("ProductUpdatePath", fileName);
			this.options.SetValue("DownloadedProductVersion", NewVersion);
			ServiceManager.Messages.ShowMessage(ServiceManager.Windows.DialogOwner,
				ShellSR.ProductUpdate_Completed + ShellSR.ProductUpdate_AskRestart);
			UpdateOptionGroup.SaveUpdateOptions(options);
		}
		/// <summary>
		/// The file name comes from GetExeFileName, so NewVersion must be set before this runs.
		/// </summary>
		private string GetDownloadPath(IProductInfo productInfo)
		{
			string path = string.Empty;
			try
			{
				path = FileUtils.GetPath(KnownFolder.Downloads);
			}
			catch (System.Runtime.InteropServices.ExternalException)
			{
				// Some Windows XP PCs have 'downloads' not defined
				path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			}
			return Path.Combine(path, GetExeFileName(productInfo, NewVersion));
		}
		private void BuyProduct()
		{
			string url = productInfo.GetString(ProductInfoString.BuyPageURL);
			MiscUtils.OpenLinkNewWindow(productInfo, url, "update");

		}

		/// <summary>
		/// Matching ignores case; null, empty or unrecognised editions get the EXP colour.
		/// </summary>
		private static Color GetEditionColor(IProductInfo productInfo)
		{
			string edition = productInfo.GetString(ProductInfoString.ProductEdition);
			if (string.IsNullOrEmpty(edition))
				return ServiceManager.VisualStyle.GetColor(SkinColors.ExpEditionColor);
			if (edition.Equals("Pro", StringComparison.InvariantCultureIgnoreCase))
				return ServiceManager.VisualStyle.GetColor(SkinColors.ProEditionColor);
			if (edition.Equals("Std", StringComparison.InvariantCultureIgnoreCase))
				return ServiceManager.VisualStyle.GetColor(SkinColors.StdEditionColor);
			if (edition.Equals("Ent", StringComparison.InvariantCultureIgnoreCase))
				return ServiceManager.VisualStyle.GetColor(SkinColors.EntEditionColor);
			return ServiceManager.VisualStyle.GetColor(SkinColors.ExpEditionColor);
		}
		/// <summary>
		/// Example: name "Sample Query Tool", edition "Pro", version "5.2.17" gives
		/// "sqt_pro_5217.exe". Empty entries from repeated spaces are skipped by the length check.
		/// Only a null edition becomes "exp"; an empty one leaves nothing after the underscore.
		/// Version parts are appended with no separator.
		/// </summary>
		private static string GetExeFileName(IProductInfo productInfo, string newVersion)
		{
			string[] words = productInfo.GetString(ProductInfoString.ProductName).ToLowerInvariant().Split(' ');
			StringBuilder builder = new StringBuilder(20);
			System.Version version = new System.Version(newVersion);

			foreach (string word in words)
			{
				if (word.Length > 0 && word != " ")
					builder.Append(word[0]);
			}
			builder.Append("_").Append((productInfo.GetString(ProductInfoString.ProductEdition) ?? "EXP").ToLower());
			builder.Append("_").Append(version.Major).Append(version.Minor).Append(version.Build);
			builder.Append(".exe");
			return builder.ToString();
		}

		private void httpHandler_DownloadProgress(object sender, Devart.Shell.Common.HttpHandler.DownloadProgressEventArgs e)
		{
			IShell shell = ServiceManager.Shell;
			// DownloadFileAsync receives the shell as its state object, so events carrying any
			// other state are ignored.
			if (e.ObjectState != shell)
				return;
			ServiceManager.StatusBar.SetText(string.Format(System.Globalization.CultureInfo.CurrentCulture,
				ShellSR.ProductUpdate_Status, e.ProgressPercentage));
		}

		/// <summary>
		/// Acts only while a download is running: answering yes cancels the download and lets the
		/// IDE close, and answering no sets cancel so the IDE stays open.
		/// </summary>
		private void Shell_IdeClosing(ref bool cancel)
		{
			if (this.downloadHttpHandler == null || !this.downloadHttpHandler.IsBusy)
				return;
			if (ServiceManager.Messages.AskQuestion(null, ShellSR.AskDownloadCancel))
			{
				if (this.downloadHttpHandler != null)
					this.downloadHttpHandler.CancelAsync(ServiceManager.Shell);
			}
			else
				cancel = true;
		}
		#endregion
	}
}
