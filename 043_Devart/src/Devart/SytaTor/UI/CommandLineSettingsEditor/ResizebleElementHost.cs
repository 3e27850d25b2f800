/*
 * Hosts WPF content in a WinForms control that sizes itself to its form's client area and paints
 * nothing itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Devart.Common;

namespace Devart.SytaTor.UI.CommandLineSettingsEditor
{
	internal class ResizebleElementHost : ElementHost
	{
		public ResizebleElementHost()
			: base()
		{
			// With AutoSize on, layout asks GetPreferredSize, so the host follows the form's
			// client size.
			AutoSize = true;
		}

		public override Size GetPreferredSize(Size proposedSize)
		{
			// Before the host is on a form FindForm returns null, so the base size is used.
			Form form = FindForm();
			return form != null ? form.ClientSize : base.GetPreferredSize(proposedSize);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// These calls run after base resize handling and differ only in their third argument,
			// 0 then 1.
			UnsafeNativeMethods.SendMessage(Handle, 0x000B, 0, 0);
			UnsafeNativeMethods.SendMessage(Handle, 0x000B, 1, 0);
			UnsafeNativeMethods.SetWindowPos(Handle, IntPtr.Zero, 0, 0, 0, 0, 0x0001 | 0x0002 | 0x0004 | 0x0010 | 0x0040);
		}

		/// <summary>
		/// Both empty paint overrides skip the base drawing entirely.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
		}
	}
}
