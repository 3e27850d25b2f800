/*
 * Picks the shell's visual style from the host IDE's theme. For an IDE major version below 11 the
 * constructor sets one fixed style, chosen by IDE type, and never subscribes to anything. From
 * version 11 on it subscribes to shell broadcast messages and applies a style at once. It then
 * applies the style again whenever one of two message ids arrives. The style comes from reading
 * the themed tool window background and matching it exactly against fixed colors; Unload drops the
 * subscription before the base unload runs.
 */
using System;
using System.Drawing;
using Devart.Shell;
using Devart.Shell.Vs;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using OLE = Microsoft.VisualStudio.OLE.Interop;
using SHELL = Microsoft.VisualStudio.Shell.Interop;

namespace rC
{
    internal class ThemeVisualStyleService : VisualStyleService, IVsBroadcastMessageEvents
    {
		/// <summary>
		/// Cookie from AdviseBroadcastMessages; it stays 0 when no subscription was made, and
		/// Unload relies on that to skip unsubscribing.
		/// </summary>
		private uint broadcastCookie;
		private ServiceProvider serviceProvider;
		private IShellInitParameters initParameters;
		/// <summary>
		/// Reference tool window backgrounds; ApplyVisualStyle compares against them with exact
		/// equality.
		/// </summary>
		private static readonly Color DarkBackground = Color.FromArgb(37, 37, 38);
		private static readonly Color LightBackground = Color.FromArgb(246, 246, 246);
		private static readonly Color WhiteBackground = Color.FromArgb(255, 255, 255);

        public ThemeVisualStyleService(OLE.IServiceProvider serviceDescriptorManager, IShellInitParameters shellInitParameters)
        {
            serviceProvider = new ServiceProvider(serviceDescriptorManager);
			initParameters = shellInitParameters;
			// Older IDEs get a fixed style here and never subscribe, so broadcastCookie stays
			// zero.
			if (shellInitParameters.IdeVersion.Major < 11)
			{
				if (shellInitParameters.IdeType == IdeType.Vs10Shell)
				{
					ServiceManager.Options.SetValue("Shell", "VisualStyle", VisualStyle.VSNET2005);
				}
				else
				{
					ServiceManager.Options.SetValue("Shell", "VisualStyle", VisualStyle.Office2007Blue);
				}
			}
			else
			{
                IVsShell shellService = (IVsShell)serviceProvider.GetService(typeof(SVsShell).GUID);
				// Subscribing routes later messages to OnBroadcastMessage; the immediate
				// ApplyVisualStyle covers the theme already in effect.
				shellService.AdviseBroadcastMessages(this, out broadcastCookie);
				ApplyVisualStyle();
			}
		}

		#region IVsBroadcastMessageEvents Members
        public int OnBroadcastMessage(uint msg, IntPtr wParam, IntPtr lParam)
        {
            // Every other message is ignored; returning 0 reports success to the shell either way.
            if (msg == 794 || msg == 21)
            {
                ApplyVisualStyle();
            }
            return 0;
        }
        #endregion
		public override void Unload()
		{
			if (broadcastCookie > 0)
			{
				IVsShell shellService = (IVsShell)serviceProvider.GetService(typeof(SVsShell));
				shellService.UnadviseBroadcastMessages(broadcastCookie);
			}
			base.Unload();
		}

		void ApplyVisualStyle()
		{
			Color background = GetToolWindowBackground();
			// Color.Empty means the IVsUIShell5 service was not available; the current style is
			// then left unchanged.
			if (background == Color.Empty)
				return;
			VisualStyle visualStyle;
			// Matching is exact on all four channels, so a near-identical or partly transparent
			// color falls through to SmartBlue.
			if (background == DarkBackground)
			{
				visualStyle = VisualStyle.SmartDark;
			}
			else if (background == WhiteBackground)
			{
				visualStyle = VisualStyle.SmartWhite;
			}
			else
			{
				// Every background other than the two matched colors maps to SmartBlue.
				visualStyle = VisualStyle.SmartBlue;
			}
			ServiceManager.Options.SetValue("Shell", "VisualStyle", visualStyle);
		}

		Color GetToolWindowBackground()
		{
			Guid category = new Guid("624ed9c3-bdfd-41fa-96c3-7c824ea32e3d");
			IVsUIShell5 uiShell = serviceProvider.GetService(typeof(SVsUIShell).GUID) as IVsUIShell5;
			if (uiShell == null)
				return Color.Empty;
			// BitConverter splits the uint in machine byte order. On a little-endian machine
			// pard[0] is the lowest byte and becomes red, while pard[3] is the highest and becomes
			// alpha. For example, bytes 37, 37, 38, 255 give an opaque (37, 37, 38), which equals
			// DarkBackground.
			byte[] pard = BitConverter.GetBytes(uiShell.GetThemedColor(ref category, "ToolWindowBackground", 0));
			return Color.FromArgb(pard[3], pard[0], pard[1], pard[2]);
		}
	}
}
