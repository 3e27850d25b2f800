#region Using directives
using System;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using Devart.Shell.UI.Forms;
using Devart.Shell.UI.XtraEditors;
using Devart.Shell.Drawing;
#endregion using directives

namespace C8g0 {
	/// <summary>
	/// The last page of the update dialog: an image, a title, an optional error message, a restart
	/// notice, and Install and Cancel buttons. Default texts are set in the constructor and then
	/// replaced by resource strings. Assigning Page binds these texts and the Install button's
	/// enabled state to the page object and subscribes to its change notifications. Install runs an
	/// action obtained from that object, and an error text hides the restart notice.
	/// </summary>
	internal class UpdateFormFinishPage : UpdateFormPage
	{
		#region Components Fileds

		private L7yf page;
		private DLabelControl lbFinishTitle;
		private DSimpleButton btnFinishCancel;
		private DSimpleButton btnFinishInstall;
		private DLabelControl lbFinishRestart;
		private DLabelControl lbFinishError;
		private DPictureBox pbImage;

		#endregion

		#region Constructors

		public UpdateFormFinishPage()
		{
			DTableLayoutPanel tlpLayout = new DTableLayoutPanel
			{
				Name = "tlpLayout",
				ColumnCount = 1,
				RowCount = 6,
			};
			// Five styles cover the five rows in use: image, title, error, restart notice (which
			// takes the remaining height) and buttons.
			tlpLayout.RowStyles.Add(new RowStyle());
			tlpLayout.RowStyles.Add(new RowStyle());
			tlpLayout.RowStyles.Add(new RowStyle());
			tlpLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			tlpLayout.RowStyles.Add(new RowStyle());
			tlpLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			tlpLayout.SuspendLayout();

			this.pbImage = new DPictureBox
			{
				Name = "pbImage",
				Dock = DockStyle.Fill,
				Margin = Padding.Empty
			};
			pbImage.Indent(AnchorStyles.Top, 4);
			this.lbFinishTitle = new DLabelControl
			{
				Name = "lbFinishTitle",
				Anchor = AnchorStyles.Top
			};
			lbFinishTitle.Appearance.FontSizeDelta = 7;
			lbFinishTitle.Indent(AnchorStyles.Top, 2);
			this.lbFinishRestart = new DLabelControl
			{
				Name = "lbFinishRestart",
				AllowHtmlString = true,
				Anchor = AnchorStyles.Top,
				AutoSizeMode = LabelAutoSizeMode.Vertical,
				ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftTop
			};
			lbFinishRestart.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
			lbFinishRestart.Indent(AnchorStyles.Bottom, 2);
			this.lbFinishError = new DLabelControl
			{
				Name = "lbFinishError",
				Anchor = AnchorStyles.Bottom,
				AutoSizeMode = LabelAutoSizeMode.Vertical,
				ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftTop
			};
			lbFinishError.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
			lbFinishError.Indent(AnchorStyles.Left, 1).Indent(AnchorStyles.Right, 1);
			lbFinishError.Indent(AnchorStyles.Top, 2).Indent(AnchorStyles.Bottom, 2);

			DTableLayoutPanel tlpButtons = new DTableLayoutPanel
			{
				Name = "tlpButtons",
				RowCount = 1,
				ColumnCount = 3
			};
			// The middle column stretches, pushing Install to the left edge and Cancel to the
			// right.
			tlpButtons.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			tlpButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			tlpButtons.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			tlpButtons.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			tlpButtons.SuspendLayout();

			this.btnFinishCancel = new UpdateFormButton
			{
				Name = "btnFinishCancel",
				Anchor = AnchorStyles.Right,
				DialogResult = DialogResult.Ignore
			};
			this.btnFinishInstall = new UpdateFormButton
			{
				Name = "btnFinishInstall",
				Anchor = AnchorStyles.Left
			};
			tlpButtons.Controls.Add(this.btnFinishInstall, 0, 0);
			tlpButtons.Controls.Add(this.btnFinishCancel, 2, 0);
			tlpButtons.ResumeLayout();

			tlpLayout.Controls.Add(this.pbImage, 0, 0);
			tlpLayout.Controls.Add(this.lbFinishTitle, 0, 1);
			tlpLayout.Controls.Add(this.lbFinishError, 0, 2);
			tlpLayout.Controls.Add(this.lbFinishRestart, 0, 3);
			tlpLayout.Controls.Add(tlpButtons, 0, 4);


			// The English defaults are written first and then overwritten by the resource strings.
			// The restart text keeps its {0}/{1} placeholders until a binding supplies the final
			// text.
			this.SetDefaultTexts();
			this.LocalizeTexts();


			tlpLayout.ResumeLayout();
			base.Controls.Add(tlpLayout);

			this.btnFinishInstall.Click += new EventHandler(this.btnFinishInstall_Click);
			// Hooked before any binding exists, so text pushed later by the Page binding also
			// updates the restart notice.
			this.lbFinishError.TextChanged += new EventHandler(this.lbFinishError_TextChanged);
		}

		#endregion

		#region Public Methods

		internal L7yf Page
		{
			get
			{
				return this.page;
			}
			// Like the download page, a second assignment would add duplicate bindings, which
			// throws. It would also subscribe the handler twice.
			set
			{
				this.page = value;
				this.lbFinishTitle.DataBindings.Add("Text", this.page, "FinishTitle");
				this.lbFinishError.DataBindings.Add("Text", this.page, "FinishErrorText");
				this.lbFinishRestart.DataBindings.Add("Text", this.page, "FinishText");
				this.btnFinishCancel.DataBindings.Add("Text", this.page, "FinishCancelButton");
				this.btnFinishInstall.DataBindings.Add("Enabled", this.page, "CanInstall");
				this.page.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.OnPagePropertyChanged);
			}
		}

		#endregion

		#region Private Methods

		private void SetDefaultTexts()
		{
			this.lbFinishTitle.Text = "Ready to update!";
			this.btnFinishInstall.Text = "&Update...";
			this.lbFinishRestart.Text = "The {1} version of {0} has been downloaded successfully and is ready to be installed. During the update process, it will be necessary to <b>restart</b> the application.";
		}

		private void LocalizeTexts()
		{
            this.lbFinishTitle.Text = ShellRes.UpdateFormFinishPage_lbFinishTitle_Text;
			this.btnFinishInstall.Text = ShellRes.UpdateFormFinishPage_btnFinishInstall_Text;
            this.lbFinishRestart.Text = ShellRes.UpdateFormFinishPage_lbFinishRestart_Text;
        }

		private void OnPagePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Only a later change refreshes the image, so an image set before Page is assigned is
			// not shown. The image is always scaled to 96 by 96.
			if (e.PropertyName == "FinishImage")
				pbImage.Image = new ImageDescriptor(page.FinishImage, new System.Drawing.Size(96, 96));
		}

		#endregion

		#region Events Handlers

		private void btnFinishInstall_Click(object sender, System.EventArgs e)
		{
			this.Page.N7iQ().Execute(null);
		}

		private void lbFinishError_TextChanged(object sender, System.EventArgs e)
		{
			// The restart notice is shown only while the error text is null or empty.
			this.lbFinishRestart.Visible = string.IsNullOrEmpty(this.lbFinishError.Text);
		}

		#endregion
	}
}
