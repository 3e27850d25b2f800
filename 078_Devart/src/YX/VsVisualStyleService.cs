/*
 * Keeps the shell's VisualStyle option in line with the IDE theme. For IDE versions below 11 it
 * sets the option once, choosing the 2010 or 2008 default by IDE type. For newer versions it
 * subscribes to the shell's broadcast messages and reads the themed tool-window background at
 * once. It reads that background again when either of two message IDs arrives, and Unload ends the
 * subscription.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using sIP = Microsoft.VisualStudio.Shell;
using Microsoft.Win32;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Devart.Shell.Vs;
using Devart.Shell;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace YX
{
    internal class VsVisualStyleService : VisualStyleService, IVsBroadcastMessageEvents
    {
        public VsVisualStyleService (IOleServiceProvider serviceProvider, IShellInitParameters initData)
		{
            this.serviceProvider = new sIP.ServiceProvider(serviceProvider);
            this.initParameters = initData;


            // Only the branch for version 11 and above subscribes. Otherwise broadcastCookie stays
            // 0, and Unload skips unsubscribing.
            if (initData.IdeVersion.Major < 11)
            {
                //VS2010 and lower
                if (initData.IdeType == IdeType.VisualStudio2010)
                {//Dark style not supported in VS2010
                    ServiceManager.Options.SetValue("Shell", "VisualStyle", VisualStyle.Default2010);
                }
                else
                {
                    ServiceManager.Options.SetValue("Shell", "VisualStyle", VisualStyle.Default2008);
                }
            }
            else
            {
                //NOTE: This logic does tricks of superior intelligence to get current visual style (light or dark)
                //Unfortunately in VS2012 there is no more direct way of getting the Visual Style at all and additionally not that simple to just get notified about the changes.
                IVsShell shell = this.serviceProvider.GetService(typeof(SVsShell).GUID) as IVsShell;
                shell.AdviseBroadcastMessages(this, out this.broadcastCookie);
                SyncVisualStyle();
            }
		}

        private static readonly Color DarkBackground = Color.FromArgb(37, 37, 38);       // Dark
        private static readonly Color BlueBackground = Color.FromArgb(246, 246, 246);    // Light1 for Blue
        private static readonly Color LightBackground = Color.FromArgb(255, 255, 255);    // Light2 for Light

        public int OnBroadcastMessage(uint msg, IntPtr wParam, IntPtr lParam)
        {
            // Any other message is ignored, and S_OK is returned in every case.
            if (msg == 0x31a || msg == 0x0015)
                SyncVisualStyle();

            return VSConstants.S_OK;
        }

        public override void Unload()
        {
            // Unsubscribes only when the constructor's broadcast subscription left a cookie above
            // zero.
            if (this.broadcastCookie > 0)
            {
                IVsShell shell = this.serviceProvider.GetService(typeof(SVsShell)) as IVsShell;
                shell.UnadviseBroadcastMessages(this.broadcastCookie);
            }

            base.Unload();
        }

        private void SyncVisualStyle()
        {
            Color backgroundColor = GetThemedColor();

            // Color.Empty means IVsUIShell5 was unavailable, so the stored option is left
            // unchanged.
            if (backgroundColor == Color.Empty)
                return;

            VisualStyle vstyle;

			// Only exact ARGB matches select Dark2012 or Light2012. Any other background,
			// BlueBackground included, maps to _2012.
			if (backgroundColor == DarkBackground)
				vstyle = VisualStyle.Dark2012;
			else if (backgroundColor == LightBackground)
				vstyle = VisualStyle.Light2012;
			else
				vstyle = VisualStyle._2012;

            ServiceManager.Options.SetValue("Shell", "VisualStyle", vstyle);
		}

        private Color GetThemedColor()
        {
            Guid themedColorRegKey = new Guid("624ed9c3-bdfd-41fa-96c3-7c824ea32e3d");

            IVsUIShell5 uiShell5 = serviceProvider.GetService(typeof(SVsUIShell).GUID) as IVsUIShell5;

            if (uiShell5 == null)
                return Color.Empty; //Cannot get IVsUIShell5

            uint pSysColor = uiShell5.GetThemedColor(ref themedColorRegKey,"ToolWindowBackground", 0);

            // BitConverter.GetBytes uses the machine byte order. On little-endian x86, 0xFF262525
            // gives the bytes 25 25 26 FF, which are read here as A=255, R=37, G=37, B=38. That
            // color equals DarkBackground.
            byte[] colorData = BitConverter.GetBytes(pSysColor);

            return Color.FromArgb(colorData[3], colorData[0], colorData[1], colorData[2]);
        }

        private uint broadcastCookie = 0;
        private sIP.ServiceProvider serviceProvider;
        private IShellInitParameters initParameters;
	}
}
