/*
 * Shows an update offer dialog whose state comes from an UpdateFormModel. The constructor builds
 * the controls, replaces their texts with localized ones, and then sets Model. The Model setter
 * binds label visibility, the trial text, the buy button and the update button's Enabled state to
 * model properties, and links the model back to this view. The update, buy and revision-history
 * actions run the model's commands. The Ask Later button closes the dialog with DialogResult.OK.
 * The pbImage paint handler draws a rounded badge with the model's DaysLeft over the centered
 * background image.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace Devart.Shell
{
	internal class UpdateForm : SizeableDialog
	{
		private UpdateFormModel _model;
		private Color _badgeColor;
		private Font _badgeFont;
		private IContainer components;
		private PictureBox pbLogo;
		private TableLayoutPanel tlpButtons;
		private SimpleButton btnAskLater;
		private SimpleButton btnUpdate;
		private AutoSizeSimpleButton btnActivate;
		private TableLayoutPanel tlpLayout;
		private LabelControl lbDaysLabel;
		private LabelControl lbSubscription;
		private LabelControl lbRevisionHistory;
		private LabelControl lbTrial;
		private PictureBox pbImage;

		public UpdateForm(UpdateFormModel model)
		{
			InitializeComponent();
			LocalizeComponent();
			// Model must be set after InitializeComponent because its setter writes to the
			// controls.
			Model = model;
			Model.View = this;
			_badgeFont = new Font(VisualStyleConstants.FontUI.FontFamily, 11.0f);
		}

		public UpdateFormModel Model
		{
			get
			{
				return _model;
			}
			private set
			{
				_model = value;
				pbLogo.Image = _model.Logo;
				// The binding strings must match the model's property names exactly as they are
				// spelled there. The setter adds the bindings again on every call, so it is only
				// called once, from the constructor.
				lbSubscription.DataBindings.Add("Visible", _model, "SubsctiptionVisible");
				lbTrial.DataBindings.Add("Text", _model, "Trial");
				lbTrial.DataBindings.Add("Visible", _model, "TrialVisible");
				btnActivate.DataBindings.Add("Visible", _model, "BuyVisible");
				btnActivate.DataBindings.Add("Text", _model, "BuyButtonText");
				btnUpdate.DataBindings.Add("Enabled", _model, "CanUpdate");
				lbTrial.ForeColor = lbSubscription.ForeColor = ServiceManager.VisualStyle.GetColor(SkinColors.WarningText);
				_badgeColor = Color.FromArgb(90, 190, 90);
				pbImage.BackgroundImage = Devart.Shell.ServiceManager.Images.GetImage(72, 96, 96);
			}
		}

		internal void RefreshView()
		{}

		internal void RefreshState()
		{}

		private void OnRevisionHistoryClick(object sender, HyperlinkClickEventArgs e)
		{
			Model.RevisionHistoryCommand.Execute(null);
		}

		private void OnUpdateClick(object sender, EventArgs e)
		{
			_model.UpdateCommand.Execute(null);
		}

		private void OnActivateClick(object sender, EventArgs e)
		{
			_model.BuyCommand.Execute(null);
		}

		/// <summary>
		/// The badge is two rounded paths of equal size. The path at y=7 is filled first with the
		/// form's BackColor, then the badge color is filled at y=4, which leaves a 3-pixel band of
		/// BackColor below the badge. Example at scale 1: text measuring 20x18 gives a 28x20 badge
		/// with corner radius 10. The text rectangle spans y 7 to 24, the same bottom edge as the
		/// badge.
		/// </summary>
		private void OnImagePaint(object sender, PaintEventArgs e)
		{
			e.Graphics.TextRenderingHint = TextRenderingHint.SystemDefault;
			e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
			SolidBrush brush = new SolidBrush(_badgeColor);
			SolidBrush brush2 = new SolidBrush(BackColor);

			string text = _model.DaysLeft.ToString();
			SizeF size = e.Graphics.MeasureString(text, _badgeFont, 100);
			int width = (int) Math.Ceiling(size.Width) + WinUtils.Scale(8);
			int height = (int) Math.Ceiling(size.Height) + WinUtils.Scale(2);
			int x = pbImage.Width/2 + 4;
			int y = 4+3;
			int imageWidth = pbImage.BackgroundImage.Width;

			GraphicsPath rectPath = GraphicsUtils.CreateRoundedPath(x, 4, width, height, height/2);
			GraphicsPath path = GraphicsUtils.CreateRoundedPath(x, y, width, height, height/2);

			e.Graphics.FillPath(brush2, path);
			e.Graphics.FillPath(brush, rectPath);

			Rectangle layoutRectangle = new Rectangle(x, y, width, height-3);
			StringFormat format = new StringFormat();
			format.LineAlignment = StringAlignment.Center;
			format.Alignment = StringAlignment.Center;
			format.Trimming = StringTrimming.None;
			e.Graphics.DrawString(text, _badgeFont, Brushes.White, layoutRectangle, format);
			format.Dispose();
			path.Dispose();
			rectPath.Dispose();
			brush2.Dispose();
			brush.Dispose();
		}

		protected override void Dispose(bool disposing)
		{
			// The badge font is created by this form in its constructor, so it is disposed here
			// along with the designer components.
			if ((disposing && (components != null)))
			{
				components.Dispose();
			}
			if (disposing && _badgeFont != null)
			{
				_badgeFont.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			pbLogo = new PictureBox();
			tlpButtons = new TableLayoutPanel();
			btnAskLater = new SimpleButton();
			btnUpdate = new SimpleButton();
			btnActivate = new AutoSizeSimpleButton();
			tlpLayout = new TableLayoutPanel();
			lbRevisionHistory = new LabelControl();
			lbSubscription = new LabelControl();
			lbDaysLabel = new LabelControl();
			lbTrial = new LabelControl();
			pbImage = new PictureBox();
			((ISupportInitialize) (pbLogo)).BeginInit();
			tlpButtons.SuspendLayout();
			tlpLayout.SuspendLayout();
			((ISupportInitialize) (pbImage)).BeginInit();
			SuspendLayout();
			//  
			//     pbLogo
			//  
			pbLogo.Dock = DockStyle.Top;
			pbLogo.Location = new Point(24, 0);
			pbLogo.Margin = new Padding(0);
			pbLogo.Name = "pbLogo";
			pbLogo.Size = new Size(368, 96);
			pbLogo.TabIndex = 7;
			pbLogo.TabStop = false;
			//  
			//     tlpButtons
			//  
			tlpButtons.AutoSize = true;
			tlpButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			tlpButtons.ColumnCount = 3;
			tlpButtons.ColumnStyles.Add(new ColumnStyle());
			tlpButtons.ColumnStyles.Add(new ColumnStyle());
			tlpButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tlpButtons.Controls.Add(btnAskLater, 2, 0);
			tlpButtons.Controls.Add(btnUpdate, 0, 0);
			tlpButtons.Controls.Add(btnActivate, 1, 0);
			tlpButtons.Dock = DockStyle.Bottom;
			tlpButtons.Location = new Point(24, 475);
			tlpButtons.Name = "tlpButtons";
			tlpButtons.RowCount = 1;
			tlpButtons.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			tlpButtons.Size = new Size(368, 38);
			tlpButtons.TabIndex = 8;
			//  
			//     btnAskLater
			//  
			btnAskLater.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btnAskLater.Appearance.Font = new Font("Tahoma", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
			btnAskLater.Appearance.Options.UseFont = true;
			btnAskLater.DialogResult = DialogResult.OK;
			btnAskLater.Location = new Point(268, 0);
			btnAskLater.Margin = new Padding(0);
			btnAskLater.Name = "btnAskLater";
			btnAskLater.Size = new Size(100, 38);
			btnAskLater.TabIndex = 3;
			btnAskLater.Text = "&Ask Later";
			//  
			//     btnUpdate
			//  
			btnUpdate.Appearance.Font = new Font("Tahoma", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
			btnUpdate.Appearance.Options.UseFont = true;
			btnUpdate.Location = new Point(0, 0);
			btnUpdate.Margin = new Padding(0, 0, 8, 0);
			btnUpdate.Name = "btnUpdate";
			btnUpdate.Size = new Size(100, 38);
			btnUpdate.TabIndex = 1;
			btnUpdate.Text = "&Update";
			btnUpdate.Click += new EventHandler(OnUpdateClick);
			//  
			//     btnActivate
			//  
			btnActivate.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btnActivate.Appearance.Font = new Font("Tahoma", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
			btnActivate.Appearance.Options.UseFont = true;
			btnActivate.AutoSizeType = AutoSizeType.Accepted;
			btnActivate.Location = new Point(108, 0);
			btnActivate.Margin = new Padding(0);
			btnActivate.Name = "btnActivate";
			btnActivate.Size = new Size(100, 38);
			btnActivate.TabIndex = 2;
			btnActivate.Click += new EventHandler(OnActivateClick);
			//  
			//     tlpLayout
			//  
			tlpLayout.ColumnCount = 1;
			tlpLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tlpLayout.Controls.Add(pbImage, 0, 1);
			tlpLayout.Controls.Add(lbDaysLabel, 0, 2);
			tlpLayout.Controls.Add(lbTrial, 0, 3);
			tlpLayout.Controls.Add(lbSubscription, 0, 4);
			tlpLayout.Controls.Add(lbRevisionHistory, 0, 5);
			tlpLayout.Dock = DockStyle.Fill;
			tlpLayout.Location = new Point(24, 96);
			tlpLayout.Name = "tlpLayout";
			tlpLayout.RowCount = 6;
			tlpLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 72F));
			tlpLayout.RowStyles.Add(new RowStyle());
			tlpLayout.RowStyles.Add(new RowStyle());
			tlpLayout.RowStyles.Add(new RowStyle());
			tlpLayout.RowStyles.Add(new RowStyle());
			tlpLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			tlpLayout.Size = new Size(368, 379);
			tlpLayout.TabIndex = 9;
			//  
			//     lbRevisionHistory
			//  
			lbRevisionHistory.AllowHtmlString = true;
			lbRevisionHistory.Anchor = AnchorStyles.Top;
			lbRevisionHistory.Appearance.Font = new Font("Tahoma", 12F, FontStyle.Regular, GraphicsUnit.Point, 204);
			lbRevisionHistory.Cursor = Cursors.Hand;
			lbRevisionHistory.Location = new Point(139, 271);
			lbRevisionHistory.Margin = new Padding(0, 8, 0, 0);
			lbRevisionHistory.Name = "lbRevisionHistory";
			lbRevisionHistory.Size = new Size(90, 19);
			lbRevisionHistory.TabIndex = 10;
			lbRevisionHistory.Text = "<href>What's New?</href>";
			lbRevisionHistory.HyperlinkClick += new HyperlinkClickEventHandler(OnRevisionHistoryClick);
			//  
			//     lbSubscription
			//  
			lbSubscription.Anchor = AnchorStyles.Top;
			lbSubscription.Appearance.Font = new Font("Tahoma", 12F, FontStyle.Regular, GraphicsUnit.Point, 204);
			lbSubscription.Location = new Point(77, 244);
			lbSubscription.Margin = new Padding(0, 8, 0, 0);
			lbSubscription.Name = "lbSubscription";
			lbSubscription.Size = new Size(214, 19);
			lbSubscription.TabIndex = 8;
			lbSubscription.Text = "Your subscription has expired!";
			//  
			//     lbDaysLabel
			//  
			lbDaysLabel.Anchor = AnchorStyles.Top;
			lbDaysLabel.Appearance.Font = new Font("Tahoma", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
			lbDaysLabel.Location = new Point(69, 184);
			lbDaysLabel.Margin = new Padding(0, 16, 0, 0);
			lbDaysLabel.Name = "lbDaysLabel";
			lbDaysLabel.Size = new Size(230, 25);
			lbDaysLabel.TabIndex = 5;
			lbDaysLabel.Text = "New version is available!";
			//  
			//     lbTrial
			//  
			lbTrial.Anchor = AnchorStyles.Top;
			lbTrial.Appearance.Font = new Font("Tahoma", 12F, FontStyle.Regular, GraphicsUnit.Point, 204);
			lbTrial.Location = new Point(184, 217);
			lbTrial.Margin = new Padding(0, 8, 0, 0);
			lbTrial.Name = "lbTrial";
			lbTrial.Size = new Size(0, 19);
			lbTrial.TabIndex = 8;
			//  
			//     pbImage
			//  
			pbImage.BackgroundImageLayout = ImageLayout.Center;
			pbImage.Dock = DockStyle.Fill;
			pbImage.Location = new Point(0, 72);
			pbImage.Margin = new Padding(0);
			pbImage.Name = "pbImage";
			pbImage.Size = new Size(368, 96);
			pbImage.TabIndex = 12;
			pbImage.TabStop = false;
			pbImage.Paint += new PaintEventHandler(OnImagePaint);
			//  
			//     UpdateForm
			//  
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			ClientSize = new Size(416, 537);
			Controls.Add(tlpLayout);
			Controls.Add(tlpButtons);
			Controls.Add(pbLogo);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;
			MinimizeBox = false;
			MinimumSize = new Size(430, 580);
			Name = "UpdateForm";
			Padding = new Padding(24, 0, 24, 24);
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			((ISupportInitialize) (pbLogo)).EndInit();
			tlpButtons.ResumeLayout(false);
			tlpLayout.ResumeLayout(false);
			tlpLayout.PerformLayout();
			((ISupportInitialize) (pbImage)).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}

		/// <summary>
		/// This replaces the designer texts with resource strings; lbTrial and btnActivate get
		/// their text from model bindings instead.
		/// </summary>
		private void LocalizeComponent()
		{
			btnAskLater.Text = ShellRes.UpdateForm_btnAskLater_Text;
			btnUpdate.Text = ShellRes.UpdateForm_btnUpdate_Text;
			lbRevisionHistory.Text = ShellRes.UpdateForm_lbRevisionHistory_Text;
			lbDaysLabel.Text = ShellRes.UpdateForm_lbDaysLabel_Text;
			lbSubscription.Text = ShellRes.UpdateForm_lbSubscription_Text;
		}
	}
}
