/*
 * Holds the content of a notification, an optional image beside a caption and wrapped text, with
 * its width fixed at a scaled 370 pixels and its height left to grow. A click on any part raises
 * ItemClick with an empty name, and a hyperlink in the text raises it with the link, which the
 * hosting alert form passes on.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using DevExpress.Utils;

namespace Devart.Shell
{
    internal partial class AlertLayout : ScalableControl, IAlertLayout
    {
        public AlertLayout()
        {
            InitializeComponent();
            // Equal minimum and maximum widths pin the width, while a height of 0 leaves the
            // height free, so the table grows only downward.
            this.tlpLayout.MinimumSize =
                this.tlpLayout.MaximumSize = this.MinimumSize = new Size(WinUtils.Scale(370), 0);

            // The image column stays hidden until an image is assigned through Image.
            this.pbImage.Visible = false;
            this.pbImage.Click += ItemClicked;
            this.lbCaption.Click += ItemClicked;
            this.lbText.Click += ItemClicked;
            this.tlpLayout.Click += ItemClicked;

        }

        public string Caption
        {
            get { return this.lbCaption.Text; }
            set { this.lbCaption.Text = value; }
        }
        public override string Text
        {
            get { return base.Text; }
            set 
            {
                // Sets the visible label as well as the base text, so both report the same value.
                this.lbText.Text = value;
                base.Text = value;
            }
        }
        public Image Image
        {
            get { return this.pbImage.BackgroundImage; }
            set
            {
                this.pbImage.BackgroundImage = value;
                // Assigning null hides the picture box again, giving the text the space.
                this.pbImage.Visible = this.pbImage.BackgroundImage != null;
            }
        }

        public void UpdateVisualStyle(IVisualStyleService vsManager)
        {
            // vsManager must not be null here, since its colors are read without a check.
            this.pbImage.BackColor = vsManager.GetColor(SkinColors.ToolWindowSelectedBackground);
            this.BackColor = vsManager.GetColor(SkinColors.ToolWindowBackground);
        }

        private void lbText_HyperlinkClick(object sender, HyperlinkClickEventArgs e)
        {
            if (ItemClick != null)
                ItemClick(sender, new ClickEventArgs(e.Link));
        }

        private void ItemClicked(object sender, EventArgs e)
        {
            if (ItemClick != null)
                ItemClick(sender, new ClickEventArgs(string.Empty)); 
        }
    }
}
