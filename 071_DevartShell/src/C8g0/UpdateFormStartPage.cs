/*
 * Builds the first page of the update dialog in code. A single-column table stacks a picture, a
 * heading, current and new version labels, a revision-history link and a button row. Fixed texts
 * come from resources. Version texts, the Buy button's visibility, text and tooltip, and the
 * Download button's visibility come from data bindings to the L7yf view model once it is assigned.
 * Clicks on the link and on the Buy and Download buttons each run a command taken from that view
 * model.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using Devart.Shell.Drawing;
using Devart.Shell.UI.Forms;
using Devart.Shell.UI.XtraEditors;
using ShellRes = Devart.Shell.ShellRes;

namespace C8g0
{
	[SuppressMessage("ReSharper", "CheckNamespace")]
	internal class UpdateFormStartPage : W7V0
	{
		/// <summary>
		/// Assigned through ViewModel; the click handlers read it, so it must be set before the
		/// user can click anything.
		/// </summary>
		private L7yf viewModel;

		private DPictureBox pbVersionPicture;

		private DLabelControl lbCurrentVersion;

		private DLabelControl lbNewVersion;

		private DLabelControl lbNewVersionAvailable;

		private DLabelControl lbRevisionHistory;

        private X7VR btnDownload;

        private X7VR btnBuy;

        private X7VR btnAskLater;

		public UpdateFormStartPage()
		{
			// create controls
			var tlpLayout = new DTableLayoutPanel {Name = "tlpLayout", RowCount = 5, ColumnCount = 1};

			// Layout stays suspended while rows and controls are added and localized texts are
			// set, and is resumed once at the end, so the table is arranged a single time with its
			// final texts.
			tlpLayout.SuspendLayout();
			tlpLayout.RowStyles.Add(new RowStyle());
			tlpLayout.RowStyles.Add(new RowStyle());
			tlpLayout.RowStyles.Add(new RowStyle());
			tlpLayout.RowStyles.Add(new RowStyle());
			// The row holding lbRevisionHistory takes all leftover height, which keeps the button
			// row pressed to the bottom of the page.
			tlpLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			tlpLayout.RowStyles.Add(new RowStyle());
			tlpLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));

			this.pbVersionPicture = new DPictureBox()
			{
				Name = "pbVersionPicture",
				Margin = Padding.Empty,
				Dock = DockStyle.Fill
			};

			pbVersionPicture.Indent(AnchorStyles.Top, 4);

			this.lbNewVersionAvailable = new DLabelControl()
			{
				Name = "lbNewVersionAvailable",
				Anchor = AnchorStyles.Top
			};
			lbNewVersionAvailable.Appearance.FontSizeDelta = 7;

			lbNewVersionAvailable.Indent(AnchorStyles.Top, 2);

			this.lbCurrentVersion = new DLabelControl()
			{
				Name = "lbCurrentVersion",
				Anchor = AnchorStyles.Top,
				AllowHtmlString = true
			};
			lbCurrentVersion.Appearance.FontSizeDelta = 3;

			lbCurrentVersion.Indent(AnchorStyles.Top, 2);

			this.lbNewVersion = new DLabelControl()
			{
				Name = "lbNewVersion",
				Anchor = AnchorStyles.Top,
				AllowHtmlString = true
			};
			lbNewVersion.Appearance.FontSizeDelta = 3;

			this.lbRevisionHistory = new DLabelControl()
			{
				Name = "lbRevisionHistory",
				AllowHtmlString = true,
				Anchor = AnchorStyles.Top,
				Cursor = Cursors.Hand
			};
			lbRevisionHistory.Appearance.FontSizeDelta = 3;
			lbRevisionHistory.Indent(AnchorStyles.Top, 2);

			var tlpButtons = new DTableLayoutPanel
			{
				Name = "tlpButtons",
				AutoSize = true,
				ColumnCount = 4,
				RowCount = 1,
				Dock = DockStyle.Fill
			};

			tlpButtons.SuspendLayout();
			tlpButtons.ColumnStyles.Add(new ColumnStyle());
			tlpButtons.ColumnStyles.Add(new ColumnStyle());
			// The stretching third column separates Download and Buy on the left from Ask Later on
			// the right.
			tlpButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tlpButtons.ColumnStyles.Add(new ColumnStyle());
			tlpButtons.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));

			this.btnDownload = new X7VR()
			{
				Name = "btnDownload",
			};
			btnDownload.Indent(AnchorStyles.Right, 2);

			// Ask Later gets no click handler here; the only behavior set on it is the Ignore
			// dialog result.
			this.btnAskLater = new X7VR()
			{
				Name = "btnAskLater",
				DialogResult = DialogResult.Ignore
			};

			this.btnBuy = new X7VR()
			{
				Name = "btnBuy",
				ToolTipIconType = ToolTipIconType.Hand
			};

			tlpButtons.Controls.Add(btnDownload, 0, 0);
			tlpButtons.Controls.Add(btnBuy, 1, 0);
			tlpButtons.Controls.Add(btnAskLater, 3, 0);
			tlpLayout.Controls.Add(pbVersionPicture, 0, 0);
			tlpLayout.Controls.Add(lbNewVersionAvailable, 0, 1);
			tlpLayout.Controls.Add(lbCurrentVersion, 0, 2);
			tlpLayout.Controls.Add(lbNewVersion, 0, 3);
			tlpLayout.Controls.Add(lbRevisionHistory, 0, 4);
			tlpLayout.Controls.Add(tlpButtons, 0, 5);

			// localize
			SetLocalization();

			// finish layout
			tlpButtons.ResumeLayout();
			tlpLayout.ResumeLayout();
			Controls.Add(tlpLayout);

			// register eventhandlers
			lbRevisionHistory.HyperlinkClick += ShowRevisionHistory;
            btnBuy.Click += Buy_Click;
            btnDownload.Click += Download_Click;
        }

		internal L7yf ViewModel
		{
			get
			{
				return viewModel;
			}
			set
			{
				// Each assignment adds new bindings, and WinForms rejects a second binding to the
				// same property of a control, so the view model is meant to be set only once.
				viewModel = value;

				lbCurrentVersion.DataBindings.Add("Text", viewModel, "CurrentVersionText");
				lbNewVersion.DataBindings.Add("Text", viewModel, "NewVersionText");

				btnBuy.DataBindings.Add("Visible", viewModel, "BuyVisible");
				btnBuy.DataBindings.Add("Text", viewModel, "BuyButtonText");
				btnBuy.DataBindings.Add("ToolTip", viewModel, "BuyButtonToolTip");
				btnDownload.DataBindings.Add("Visible", viewModel, "CanUpdate");

				pbVersionPicture.Image = new ImageDescriptor(72, new Size(96, 96));
				// A negative d7iR() leaves btnBuy without an image; zero or above is passed to
				// ImageDescriptor as is.
				if (viewModel.d7iR() >= 0)
				{
					btnBuy.Image = new ImageDescriptor(viewModel.d7iR());
				}
			}
		}

		private void SetLocalization()
		{
			lbNewVersionAvailable.Text = ShellRes.UpdateFormStartPage_lbNewVersionAvailable_Text;
			lbCurrentVersion.Text = ShellRes.UpdateFormStartPage_lbCurrentVersion_Text;
			lbNewVersion.Text = ShellRes.UpdateFormStartPage_lbNewVersion_Text;
			lbRevisionHistory.Text = ShellRes.UpdateFormStartPage_lbRevisionHistory_Text;
			btnAskLater.Text = ShellRes.UpdateFormStartPage_btnAskLater_Text;
            btnDownload.Text = ShellRes.UpdateFormStartPage_btnDownload_Text;
        }

        private void ShowRevisionHistory(object sender, HyperlinkClickEventArgs e)
		{
            // The command runs with a null parameter; like the other two handlers, this one only
            // forwards the click to the view model.
            ViewModel.a7iH().Execute(null);
        }

        private void Buy_Click(object sender, EventArgs e)
        {
            ViewModel.d7ia().Execute(null);
        }

        private void Download_Click(object sender, EventArgs e)
        {
            ViewModel.P7iW().Execute(null);
        }
    }
}
