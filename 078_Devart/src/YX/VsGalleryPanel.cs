/*
 * A one-line strip with an icon, a link inviting a review on Visual Studio Gallery, and a close
 * button, all driven by an RLo controller. Link and close clicks are forwarded to the controller,
 * and the strip's visibility follows the controller's change notifications.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Devart.Shell.Utils;
using DevExpress.XtraEditors;
using Devart.Shell;
using Devart.Shell.Controls;

namespace YX
{
	internal class VsGalleryPanel : UserControl
	{
		private RLo controller;
		private IContainer components;
		private FlowLayoutPanel flowPanel;
		private PictureBox imageBox;
		private CustomLinkLabel galleryLink;
		private CalculatorButton closeButton;

		/// <summary>
		/// The handler is attached before the controls exist. The resource text is then replaced by
		/// the format filled with the controller's CjC property, and only the part from "Visual"
		/// onward is clickable. The close button is shown according to the zja property.
		/// </summary>
		public VsGalleryPanel(RLo owner)
		{
			controller = owner;
			controller.PjX(OnControllerChanged);
			InitializeComponent();
			ApplyResources();
			string format = "Make review of {0} on Visual Studio Gallery";
			string text = (string) owner.GetProperty(RLo.CjC);
			galleryLink.Text = string.Format(format, text);
			int num = galleryLink.Text.IndexOf("Visual");
			galleryLink.LinkArea = new LinkArea(num, galleryLink.Text.Length);
			imageBox.Image = MiscUtils.GetBitmap(Assembly.GetExecutingAssembly(), "vs.bmp");
			closeButton.Image = MiscUtils.GetBitmap(Assembly.GetExecutingAssembly(), "Close.png");
			closeButton.Visible = (bool) owner.GetProperty(RLo.zja);
		}

		/// <summary>
		/// Visibility is read again from the controller on every change it raises.
		/// </summary>
		private void OnControllerChanged(object sender, EventArgs e)
		{
			Visible = controller.yjG();
		}

		private void OnCloseButtonClick(object sender, EventArgs e)
		{
			controller.WjI();
		}

		private void OnGalleryLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			controller.vj9();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			flowPanel = new FlowLayoutPanel();
			imageBox = new PictureBox();
			galleryLink = new CustomLinkLabel();
			closeButton = new CalculatorButton();
			flowPanel.SuspendLayout();
			((ISupportInitialize) (imageBox)).BeginInit();
			SuspendLayout();
			flowPanel.Controls.Add(imageBox);
			flowPanel.Controls.Add(galleryLink);
			flowPanel.Dock = DockStyle.Fill;
			flowPanel.Location = new Point(0, 0);
			flowPanel.Margin = new Padding(0);
			flowPanel.Name = "flPanel";
			flowPanel.Size = new Size(382, 18);
			flowPanel.TabIndex = 0;
			imageBox.Location = new Point(1, 1);
			imageBox.Margin = new Padding(1);
			imageBox.Name = "pbImage";
			imageBox.Size = new Size(16, 16);
			imageBox.TabIndex = 0;
			imageBox.TabStop = false;
			galleryLink.AutoSize = true;
            galleryLink.LinkArea = new System.Windows.Forms.LinkArea(22, 43);
			galleryLink.Location = new Point(21, 0);
			galleryLink.Name = "linkGallery";
			galleryLink.Size = new Size(261, 18);
			galleryLink.TabIndex = 4;
			galleryLink.TabStop = true;
			galleryLink.Text = "Make review of {0} on Visual Studio Gallery";
			galleryLink.UseCompatibleTextRendering = true;
			galleryLink.LinkClicked += OnGalleryLinkClicked;
			closeButton.Dock = DockStyle.Right;
            closeButton.Location = new System.Drawing.Point(382, 0);
            closeButton.Name = "btClose";
            closeButton.Size = new System.Drawing.Size(18, 18);
            closeButton.TabIndex = 1;
            ((DevExpress.XtraEditors.BaseButton)closeButton).ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
            ((DevExpress.XtraEditors.BaseStyleControl)closeButton).Appearance.BackColor = System.Drawing.Color.Transparent;
            ((DevExpress.XtraEditors.BaseStyleControl)closeButton).Appearance.Options.UseBackColor = true;
            closeButton.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            closeButton.Click += new System.EventHandler(OnCloseButtonClick);
			AutoScaleDimensions = new SizeF(8F, 16F);
			AutoScaleMode = AutoScaleMode.Font;
			BackColor = Color.Transparent;
			Controls.Add(flowPanel);
            Controls.Add(closeButton);
			Name = "VsGalleryPanel";
			Size = new Size(400, 18);
			flowPanel.ResumeLayout(false);
			flowPanel.PerformLayout();
			((ISupportInitialize) (imageBox)).EndInit();
			ResumeLayout(false);
		}

		private void ApplyResources()
		{
			galleryLink.Text = VsControlsRes.VsGalleryPanel_linkGallery_Text;
		}
	}
}
