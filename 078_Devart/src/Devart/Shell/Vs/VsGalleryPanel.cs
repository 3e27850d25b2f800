/*
 * User control showing an icon, a link and a close button for a VsGalleryLinkSettingsProvider,
 * which decides what clicks do and whether the panel is visible. It listens to StartShow and stops
 * listening when disposed, so the provider no longer reaches a disposed panel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;

using Devart.Shell.Controls;
using Devart.Shell.Utils;

using DevExpress.XtraEditors;

namespace Devart.Shell.Vs
{
    internal partial class VsGalleryPanel : UserControl
    {
        private VsGalleryLinkSettingsProvider settingsProvider;
        
        public VsGalleryPanel(VsGalleryLinkSettingsProvider settings)
        {
            this.settingsProvider = settings;
            settingsProvider.StartShow += new EventHandler(settingsProvider_StartShow);
            this.Disposed += delegate { settingsProvider.StartShow -= new EventHandler(settingsProvider_StartShow); };
            
            InitializeComponent();
            // The resource text set here is replaced below by the message formatted with the
            // product name.
            LCHelp();

            string linkMessage = "Make review of {0} on Visual Studio Gallery";
            string shellName = (string)settings.GetProperty(VsGalleryLinkSettingsProvider.ShellProductName);
            this.linkGallery.Text = string.Format(linkMessage, shellName);
            // The clickable part begins at the first "Visual" in the final text.
            int pos = this.linkGallery.Text.IndexOf("Visual");
            this.linkGallery.LinkArea = new LinkArea(pos, this.linkGallery.Text.Length);
            
            this.pbImage.Image = MiscUtils.GetBitmap(Assembly.GetExecutingAssembly(), "vs.bmp");
            this.btClose.Image = MiscUtils.GetBitmap(Assembly.GetExecutingAssembly(), "Close.png");
            // The close button appears only when the provider allows closing.
            this.btClose.Visible = (bool)settings.GetProperty(VsGalleryLinkSettingsProvider.AllowCloseButton);
        }

        private void settingsProvider_StartShow(object sender, EventArgs e)
        {
            this.Visible = settingsProvider.IsShown;
        }

        private void btClose_Click(object sender, EventArgs e)
        {
            settingsProvider.OnCloseClick();
        }

        private void linkGallery_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            settingsProvider.OnLinkClicked();
        }

        private void LCHelp()
        {
            this.linkGallery.Text = VsControlsRes.VsGalleryPanel_linkGallery_Text;
        }

    }
}
