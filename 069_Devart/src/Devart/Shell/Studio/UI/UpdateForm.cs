/*
 * Shows a three-page update dialog whose page, texts, visibility and progress all come from data
 * bindings to an UpdateViewModel, so the view model drives the flow by changing its properties.
 * Button, link and closing events are forwarded to the view model's commands. Progress-bar changes
 * are passed on to the owner form when it implements IProgress<int>, and are reset to zero on
 * close. The picture above the title gets a rounded badge drawn over it in its Paint handler.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Controls;
using WinUtils = Devart.Shell.Common.Utils.WinUtils;
using GraphicsUtils = Devart.Shell.Common.Utils.GraphicsUtils;

namespace Devart.Shell.Studio.UI
{
	internal partial class UpdateForm : SizeableDialog
	{
		public UpdateForm(UpdateViewModel model)
		{
			// ApplyResources must run after InitializeComponent, because it replaces the
			// designer's literal texts with resource strings.
			InitializeComponent();
			ApplyResources();
			ViewModel = model;
			ViewModel.View = this;
			badgeFont = new Font(VisualStyleConstants.FontUI.FontFamily, 11f);
			btnDownloadCancel.Text = GlossaryRes.CancelButton;
		}

		public UpdateViewModel ViewModel
		{
			get { return viewModel; }
			private set
			{
				viewModel = value;
				pbLogo.BackgroundImage = viewModel.LogoImage;
				// Each property gets exactly one binding here, so the setter should run once: a
				// second call would add a second binding to the same property, which WinForms
				// rejects.
				lbCurrentVersion.DataBindings.Add("Text", viewModel, "CurrentVersionText");
				lbNewVersion.DataBindings.Add("Text", viewModel, "NewVersionText");
				btnActivate.DataBindings.Add("Visible", viewModel, "BuyVisible");
				btnActivate.DataBindings.Add("Text", viewModel, "BuyButtonText");
				btnUpdate.DataBindings.Add("Visible", viewModel, "CanUpdate");
				progressBar.DataBindings.Add("Position", viewModel, "Progress");
				lbProgress.DataBindings.Add("Text", viewModel, "ProgressText");
				// Pages were added as offer, progress, finish, so ActivePage 0, 1 and 2 select
				// them in that order.
				navigationFrame.DataBindings.Add("SelectedPageIndex", viewModel, "ActivePage");
				lbSubscription.DataBindings.Add("Visible", viewModel, "SubsctiptionVisible");
				lbSubscription.Appearance.Image = ServiceManager.Images.GetImage(21);
				badgeColor = ServiceManager.VisualStyle.GetColor(SkinColors.Highlight);
				pbImage.BackgroundImage = ServiceManager.Images.GetImage(72, 96, 96);
				pbFinish.DataBindings.Add("BackgroundImage", viewModel, "FinishImage");
				lbFinishTitle.DataBindings.Add("Text", viewModel, "FinishTitle");
				lbFinishError.DataBindings.Add("Text", viewModel, "FinishErrorText");
				lbFinishRestart.DataBindings.Add("Text", viewModel, "FinishText");
				btnFinishCancel.DataBindings.Add("Text", viewModel, "FinishCancelButton");
				btnFinishInstall.DataBindings.Add("Enabled", viewModel, "CanInstall");
			}
		}

		protected override void OnClosed(EventArgs e)
		{
			// Resets the owner's progress so no stale value stays shown after the dialog is gone.
			ReportProgress(0);
			base.OnClosed(e);
		}

		private void ReportProgress(int value)
		{
			// Owners that don't implement IProgress<int> simply get no reports.
			IProgress<int> progress = Owner as IProgress<int>;
			if (progress != null)
			{
				progress.Report(value);
			}
		}

		private void lbRevisionHistory_HyperlinkClick(object sender, DevExpress.Utils.HyperlinkClickEventArgs e)
		{
			ViewModel.ShowRevisionHistoryCommand.Execute(null);
		}

		private void btnActivate_Click(object sender, EventArgs e)
		{
			viewModel.BuyCommand.Execute(null);
		}

		private void btnUpdate_Click(object sender, EventArgs e)
		{
			ViewModel.DownloadCommand.Execute(null);
		}

		private void pbImage_Paint(object sender, PaintEventArgs e)
		{
			Graphics graphics = e.Graphics;
			graphics.TextRenderingHint = TextRenderingHint.SystemDefault;
			graphics.SmoothingMode = SmoothingMode.HighQuality;
			graphics.CompositingQuality = CompositingQuality.HighQuality;
			graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
			graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

			using (Pen borderPen = new Pen(BackColor, 4f))
			using (SolidBrush fillBrush = new SolidBrush(badgeColor))
			{
				string badgeText = viewModel.BadgeText;
				// Text wider than 100 pixels wraps, making the badge taller rather than wider.
				SizeF textSize = graphics.MeasureString(badgeText, badgeFont, 100);
				// With scaled paddings of 8 and 2, a 40.3 by 17.2 text gives a 49 by 20 badge
				// whose corner radius of 10 turns its ends into semicircles.
				int width = (int)Math.Ceiling(textSize.Width) + WinUtils.Scale(8);
				int height = (int)Math.Ceiling(textSize.Height) + WinUtils.Scale(2);
				int left = pbImage.Width / 2 + WinUtils.Scale(10);
				int top = WinUtils.Scale(4);

				using (GraphicsPath path = GraphicsUtils.CreateRoundedPath(left, top, width, height, height / 2))
				using (StringFormat format = new StringFormat())
				{
					// The path is stroked before filling, so the fill covers the inner half of the
					// 4-pixel pen and leaves a 2-pixel ring in the form's back colour around the
					// badge.
					graphics.DrawPath(borderPen, path);
					graphics.FillPath(fillBrush, path);
					Rectangle bounds = new Rectangle(left, top, width, height);
					format.LineAlignment = StringAlignment.Center;
					format.Alignment = StringAlignment.Center;
					format.Trimming = StringTrimming.None;
					graphics.DrawString(badgeText, badgeFont, Brushes.White, bounds, format);
				}
			}
		}

		private void lbFinishError_TextChanged(object sender, EventArgs e)
		{
			// An error message and the restart notice are never shown together.
			lbFinishRestart.Visible = string.IsNullOrEmpty(lbFinishError.Text);
		}

		private void btnFinishInstall_Click(object sender, EventArgs e)
		{
			ViewModel.InstallCommand.Execute(null);
		}

		private void UpdateForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Unlike the other commands, this one receives the event args rather than null.
			ViewModel.ClosingCommand.Execute(e);
		}

		private void progressBar_PositionChanged(object sender, EventArgs e)
		{
			ReportProgress(progressBar.Position);
		}
	}
}
