/*
 * Provides four helpers for a DevExpress-based shell window: an account panel, a toolbar-form
 * painter that draws the owner form's icon, a docking-view command that forwards to a shell
 * command, and a provider of rich tooltips for document tabs. The account panel builds its
 * controls once in its constructor and updates their contents through ApplyLicenseInfo.
 * ServiceCommandAction looks up its target command by name and group on every call, but its
 * Visible, Enabled, Caption and image values change only when RefreshStatus runs. The tooltip
 * provider checks an options flag every time it is asked for a tooltip.
 */
using Devart.Shell;
using System.Drawing;
using System.Windows.Forms;

namespace CommandBarInterop
{
	/// <summary>
	/// The header shows the avatar across two rows, with the user name and email beside it; a
	/// separator and a subscription row are docked at the bottom.
	/// </summary>
	internal class AccountInfoPanel : Devart.Windows.Forms.XtraEditors.DXtraUserControl
	{
		private readonly Devart.Windows.Forms.XtraEditors.DPictureBox avatarPicture;
		private readonly Devart.Windows.Forms.XtraEditors.DLabelControl userLabel;
		private readonly Devart.Windows.Forms.XtraEditors.DLabelControl emailLabel;
		private readonly Devart.Windows.Forms.XtraEditors.DSeparator borderSeparator;
		private readonly Devart.Windows.Forms.XtraEditors.DLabelControl subscriptionLabel;

		public AccountInfoPanel()
		{
			// Width never goes below 280; a height of 0 puts no limit on height.
			MinimumSize = new Size(280, 0);

			avatarPicture = new Devart.Windows.Forms.XtraEditors.DPictureBox() { Name = "pbAvatar" };

			userLabel = new Devart.Windows.Forms.XtraEditors.DLabelControl() { Name = "lbUser" };
			// Makes the user name font 4 larger than the default appearance.
			userLabel.Appearance.FontSizeDelta = 4;

			emailLabel = new Devart.Windows.Forms.XtraEditors.DLabelControl() { Name = "lbEmail", Anchor = AnchorStyles.Left | AnchorStyles.Top };

			subscriptionLabel = new Devart.Windows.Forms.XtraEditors.DLabelControl() { Name = "lbSubscription" };

			SuspendLayout();

			Devart.Windows.Forms.DTableLayoutPanel headerLayout = new Devart.Windows.Forms.DTableLayoutPanel() { Padding = Devart.Windows.Forms.Paddings.DefaultPadding };
			headerLayout.BeginLayout()
				.Add(avatarPicture, 0, 0).RowSpan(2)
				.Add(userLabel, 1, 0)
				.Add(emailLabel, 1, 1)
				.EndLayout();
			Controls.Add(headerLayout);

			// Docked controls are laid out from the last one added, so subscriptionLayout, added
			// later, sits at the very bottom and this separator sits just above it.
			borderSeparator = new Devart.Windows.Forms.XtraEditors.DSeparator(DevExpress.XtraEditors.LabelLineOrientation.Horizontal) { Name = "lbBorder", Dock = DockStyle.Bottom };
			Controls.Add(borderSeparator);

			Devart.Windows.Forms.DTableLayoutPanel subscriptionLayout = new Devart.Windows.Forms.DTableLayoutPanel() { Padding = Devart.Windows.Forms.Paddings.DefaultPadding, Dock = DockStyle.Bottom };
			subscriptionLayout.BeginLayout()
				.Add(subscriptionLabel, 0, 0)
				.EndLayout();
			Controls.Add(subscriptionLayout);

			ResumeLayout();
			Devart.Windows.Forms.Scaling.AutoScale(this, AutoScaleMode.Font);
		}

		/// <summary>
		/// The avatar is cleared when AvatarLarge is null, because the null-conditional yields
		/// null.
		/// </summary>
		public void ApplyLicenseInfo(Devart.Shell.LicenseInfoEventArgs licenseInfo)
		{
			SuspendLayout();
			userLabel.Text = licenseInfo.User;
			emailLabel.Text = licenseInfo.Email;
			avatarPicture.ImageOptions.Image = licenseInfo.AvatarLarge?.Value;

			// Null or empty text hides both the separator and the label, so no empty band is left
			// at the bottom; the label keeps its old text.
			if (string.IsNullOrEmpty(licenseInfo.SubscriptionText))
			{
				borderSeparator.Visible = false;
				subscriptionLabel.Visible = false;
			}
			else
			{
				borderSeparator.Visible = true;
				subscriptionLabel.Visible = true;
				subscriptionLabel.Text = licenseInfo.SubscriptionText;
			}
			ResumeLayout();
		}
	}

	internal class ToolbarIconPainter : DevExpress.XtraBars.ToolbarForm.ToolbarFormPainter
	{
		/// <summary>
		/// Cached icon bitmap owned by this painter; it is disposed and rebuilt whenever the icon
		/// bounds change size.
		/// </summary>
		private Bitmap scaledIcon;

		public ToolbarIconPainter(Control ownerControl, DevExpress.Skins.ISkinProvider provider) : base(ownerControl, provider)
		{
		}

		public override void DrawIcon(DevExpress.Utils.Drawing.GraphicsCache cache)
		{
			if (!IconBounds.IsEmpty)
			{
				var size1 = IconBounds.Size;
				var size2 = scaledIcon?.Size;
				// size2 is a nullable Size, and comparing it with null is false, so the first draw
				// always builds the bitmap. For example, bounds of 33x33 against a cached 22x22
				// also trigger a rebuild.
				if (!(size1 == size2))
				{
					scaledIcon?.Dispose();
					// Owner must be a Form, or this cast throws.
					scaledIcon = ResizeIcon(((Form)Owner).Icon, IconBounds.Size);
				}

				cache.Graphics.DrawImage(scaledIcon, IconBounds);
			}
		}

		internal Color GetForeColor(bool paint)
		{
			return GetDefaultAppearanceCore(paint).ForeColor;
		}

		/// <summary>
		/// Any exception raised while the base class handles the message is swallowed, and the
		/// method returns false.
		/// </summary>
		public override bool DoWndProc(ref Message m)
		{
			try
			{
				return base.DoWndProc(ref m);
			}
			catch
			{
				return false;
			}
		}

		protected override Size GetIconSize()
		{
			// The icon is 22 pixels at 100% scale; at a factor of 1.5 this gives 33x33, with
			// fractions truncated by the int cast.
			var iconSize = (int)(ScaleFactorHorz * 22.0f);
			return new Size(iconSize, iconSize);
		}

		private static Bitmap ResizeIcon(Icon icon, Size newSize)
		{
			var newBitmap = new Bitmap(newSize.Width, newSize.Height);
			using (Graphics graphics = Graphics.FromImage(newBitmap))
			{
				graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
				graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
				// Scales the icon's own size to the target size; a 32x32 icon drawn at 33x33 uses
				// a factor of 1.03125 on each axis.
				graphics.ScaleTransform((float)newSize.Width / (float)icon.Width, (float)newSize.Height / (float)icon.Height);
				graphics.DrawIcon(icon, 0, 0);
			}

			return newBitmap;
		}
	}

	internal class ServiceCommandAction : DevExpress.XtraBars.Docking2010.Views.BaseViewControllerCommand
	{
		readonly string commandGroup;
		readonly string commandName;

		bool visible;
		bool enabled;
		string caption;
		Image image;

		public ServiceCommandAction(string commandName, string commandGroup)
		{
			this.commandGroup = commandGroup;
			this.commandName = commandName;
		}

		public bool Visible
		{
			get => visible;
			private set
			{
				visible = value;
			}
		}

		public bool Enabled
		{
			get => enabled;
			private set
			{
				enabled = value;
			}
		}

		public string Caption
		{
			get => caption;
			private set
			{
				caption = value;
			}
		}

		public Image GetCommandImage()
		{
			return image;
		}

		void SetCommandImage(Image value)
		{
			image = value;
		}

		protected override DevExpress.XtraBars.Docking2010.DocumentManagerStringId ID => default(DevExpress.XtraBars.Docking2010.DocumentManagerStringId);

		/// <summary>
		/// If no command is found, the values from the previous refresh are kept.
		/// </summary>
		public void RefreshStatus()
		{
			ICommand cmd = FindTargetCommand();
			if (cmd != null)
			{
				CommandStatus cmdStatus = ((ICommandTarget)ServiceManager.Commands).UpdateCommand(cmd, null);
				// Visible only when UpdateCommand returns the default status and the command
				// itself is visible.
				Visible = cmdStatus == default(CommandStatus) && cmd.Visible;
				Enabled = cmd.Enabled;
				Caption = cmd.Text;
				SetCommandImage(cmd.Image);
			}
		}

		protected override void ExecuteCore(DevExpress.XtraBars.Docking2010.Views.IBaseViewController controller, object parameter)
		{
			// The command is looked up again here and nothing happens if it is missing, whatever
			// RefreshStatus last recorded.
			ICommand cmd = FindTargetCommand();
			if (cmd != null)
			{
				((ICommandTarget)ServiceManager.Commands).InvokeCommand(cmd, null);
			}
		}

		/// <summary>
		/// Always true, regardless of the cached Enabled value.
		/// </summary>
		protected override bool CanExecuteCore(object parameter)
		{
			return true;
		}

		private ICommand FindTargetCommand()
		{
			return ServiceManager.Commands.FindCommand(commandName, commandGroup);
		}
	}

	internal class RichTooltipProvider : IToolTipProvider
	{
		public bool PopulateRichTooltip(DevExpress.Utils.ToolTipControllerShowEventArgs info)
		{
			// A null Options service makes the flag false, which disables rich tips.
			if ((Devart.Shell.ServiceManager.Options?.GetValue<bool>("TabsAndWindows", "RichDocTips")).GetValueOrDefault(false))
			{
				if (info.SelectedObject is DevExpress.XtraBars.Docking2010.Views.Tabbed.IDocumentInfo selItem)
				{
					if (selItem.Document.Tag is DocumentHolder selDocument)
					{
						Devart.Shell.IDocumentPresentation tab = selDocument.Document as Devart.Shell.IDocumentPresentation;
						if (tab != null)
						{
							Devart.Windows.Forms.Utils.ToolTipModel toolTip = tab.GetToolTip(selItem.Document.Caption);
							if (toolTip != null)
							{
								toolTip.MaxWidth = 1200;
								toolTip.AllowHtmlText = DevExpress.Utils.DefaultBoolean.True;
								info.SuperTip = new Devart.Windows.Forms.Utils.DSuperToolTip(toolTip);
								info.ToolTipLocation = DevExpress.Utils.ToolTipLocation.BottomLeft;
								// The first item of the new super tooltip receives the tab's own
								// image, image index and image list.
								DevExpress.Utils.ToolTipItem mainItem = (DevExpress.Utils.ToolTipItem)info.SuperTip.Items[0];
								mainItem.ImageOptions.Image = selItem.Document.ImageOptions.Image;
								mainItem.ImageOptions.ImageIndex = selItem.Document.ImageOptions.ImageIndex;
								mainItem.ImageOptions.Images = selItem.Document.ImageOptions.Images;
							}
						}
					}
				}
			}

			// Returns false on every path, including after info has been filled in.
			return false;
		}
	}
}
