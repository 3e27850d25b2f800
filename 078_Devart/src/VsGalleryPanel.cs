/*
 * Strip control showing an icon, a link and a close button, all driven by a shared
 * GallerySettings. The constructor subscribes to its change handlers so Visible follows IsVisible.
 * It builds the link text from the product name, with only the part from "Visual" onward
 * clickable. The close button shows only when AllowClose is set. Clicks on the button and link are
 * passed to CloseIfAllowed and OpenGalleryLink, which may hide the panel through that same change
 * notification.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Utils;

internal class VsGalleryPanel : UserControl
{
	GallerySettings _controller;
	private IContainer components;
	private FlowLayoutPanel flPanel;
	private PictureBox pbImage;
	private CustomLinkLabel linkGallery;
	private CalculatorButton btClose;

	public VsGalleryPanel(GallerySettings controller)
	{
		_controller = controller;
		// Subscribing here keeps the panel's Visible in step when the settings hide it after a
		// click.
		_controller.AddChangedHandler(ControllerChanged);

		InitializeComponent();
		Localization();

		var ruFormat = @"Make review of {0} on Visual Studio Gallery";

		// The product name is stored as a string; a null name formats as empty text.
		var productName = (string)controller.GetProperty(GallerySettings.ProductNameProperty);
		linkGallery.Text = string.Format(ruFormat, productName);

		var galleryIndex = linkGallery.Text.IndexOf("Visual");
		// LinkArea takes a start and a length; the link begins at "Visual", and the length given
		// is the whole text length.
		linkGallery.LinkArea = new LinkArea(galleryIndex, linkGallery.Text.Length);

		pbImage.Image = MiscUtils.GetBitmap(Assembly.GetExecutingAssembly(), "vs.bmp");

		btClose.Image = MiscUtils.GetBitmap(Assembly.GetExecutingAssembly(), "Close.png");

		// AllowClose defaults to false, so the button stays hidden until the setting is written.
		btClose.Visible = (bool)controller.GetProperty(GallerySettings.AllowCloseProperty);
	}

	private void ControllerChanged(object sender, EventArgs e)
	{
		Visible = _controller.IsVisible();
	}

	private void btClose_Click(object sender, EventArgs e)
	{
		_controller.CloseIfAllowed();
	}

	private void linkGallery_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
	{
		_controller.OpenGalleryLink();
	}

	protected override void Dispose(bool disposing)
	{
		// The designer container is disposed only on explicit disposal, not from a finalizer.
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	#region Component Designer generated code

	/// <summary> 
	/// Required method for Designer support - do not modify 
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.flPanel = new System.Windows.Forms.FlowLayoutPanel();
		this.pbImage = new System.Windows.Forms.PictureBox();
		this.linkGallery = new CustomLinkLabel();
		this.btClose = new DevExpress.XtraEditors.CalculatorButton();

		this.flPanel.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.pbImage)).BeginInit();
		this.SuspendLayout();
		//
		// flPanel
		//
		this.flPanel.Controls.Add(this.pbImage);
		this.flPanel.Controls.Add(this.linkGallery);
		this.flPanel.Dock = System.Windows.Forms.DockStyle.Fill;
		this.flPanel.Location = new System.Drawing.Point(0, 0);
		this.flPanel.Margin = new System.Windows.Forms.Padding(0);
		this.flPanel.Name = "flPanel";
		this.flPanel.Size = new System.Drawing.Size(382, 18);
		this.flPanel.TabIndex = 0;
		//
		// pbImage
		//
		this.pbImage.Location = new System.Drawing.Point(1, 1);
		this.pbImage.Margin = new System.Windows.Forms.Padding(1);
		this.pbImage.Name = "pbImage";
		this.pbImage.Size = new System.Drawing.Size(16, 16);
		this.pbImage.TabIndex = 0;
		this.pbImage.TabStop = false;
		//
		// linkGallery
		//
		this.linkGallery.AutoSize = true;
		this.linkGallery.LinkArea = new System.Windows.Forms.LinkArea(22, 43);
		this.linkGallery.Location = new System.Drawing.Point(21, 0);
		this.linkGallery.Name = "linkGallery";
		this.linkGallery.Size = new System.Drawing.Size(261, 18);
		this.linkGallery.TabIndex = 4;
		this.linkGallery.TabStop = true;
		this.linkGallery.Text = "Make review of {0} on Visual Studio Gallery";
		this.linkGallery.UseCompatibleTextRendering = true;
		this.linkGallery.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkGallery_LinkClicked);
		//
		// btClose
		//
		this.btClose.Dock = System.Windows.Forms.DockStyle.Right;
		this.btClose.Location = new System.Drawing.Point(382, 0);
		this.btClose.Name = "btClose";
		this.btClose.Size = new System.Drawing.Size(18, 18);
		this.btClose.TabIndex = 1;
		this.btClose.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
		this.btClose.Appearance.BackColor = System.Drawing.Color.Transparent;
		this.btClose.Appearance.Options.UseBackColor = true;
		this.btClose.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
		this.btClose.Click += new System.EventHandler(this.btClose_Click);
		//
		// VsGalleryPanel
		//
		this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.BackColor = System.Drawing.Color.Transparent;
		this.Controls.Add(this.flPanel);
		this.Controls.Add(this.btClose);
		this.Name = "VsGalleryPanel";
		this.Size = new System.Drawing.Size(400, 18);
		this.flPanel.ResumeLayout(false);
		this.flPanel.PerformLayout();
		((System.ComponentModel.ISupportInitialize)(this.pbImage)).EndInit();
		this.ResumeLayout(false);
	}

	#endregion

	private void Localization()
	{
		linkGallery.Text = VsControlsRes.VsGalleryPanel_linkGallery_Text;
	}
}
