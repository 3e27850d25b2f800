/*
 * Element host that sizes itself to its form's client area and skips WinForms background and
 * foreground painting. After each resize it sends native window messages to its own handle.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace Devart.Shell.Controls
{
	public class ResizebleElementHost : ElementHost
	{
		[DllImport("user32.dll")]
		private static extern int SendMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

		[DllImport("user32.dll")]
		private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

		public ResizebleElementHost()
		{
			// With AutoSize on, the layout engine asks GetPreferredSize, which returns the form's
			// client size.
			this.AutoSize = true;
		}

		public override Size GetPreferredSize(Size proposedSize)
		{
			// Before the control is on a form FindForm returns null, so the base size is used.
			Form form = this.FindForm();
			return form != null ? form.ClientSize : base.GetPreferredSize(proposedSize);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Message 11 is sent twice through the handle, first with wParam 0 and then with 1.
			// Reading Handle creates the window if it does not exist yet.
			ResizebleElementHost.SendMessage(this.Handle, 11u, 0, 0);
			ResizebleElementHost.SendMessage(this.Handle, 11u, 1, 0);
			// Zero position and size with flags 87.
			ResizebleElementHost.SetWindowPos(this.Handle, IntPtr.Zero, 0, 0, 0, 0, 87u);
		}

		/// <summary>
		/// Left empty, so the base class does no background painting for this control.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
		}
	}
}
