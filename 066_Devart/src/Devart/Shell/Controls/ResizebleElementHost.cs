using System;

using System.Windows.Forms.Integration;
using System.Runtime.InteropServices;

namespace Devart.Shell.Controls
{
	/// <summary>
	/// Resizebale wpf ElementHost
	/// </summary>
	public class ResizebleElementHost : ElementHost
	{
		
		[DllImport("user32.dll")]
		static extern int SendMessage(IntPtr hWnd, uint Msg,
				int wParam, int lParam);
		
		[DllImport("user32.dll")]
		static extern bool SetWindowPos(IntPtr hWnd, IntPtr
				hWndInsertAfter, int X, int Y,
				int cx, int cy, uint uFlags);

		public ResizebleElementHost()
		{
			this.AutoSize = true;
		}
		/// <summary>
		/// Takes the full client size of the containing form, or the default preferred size
		/// when no form contains the host yet.
		/// </summary>
		public override System.Drawing.Size GetPreferredSize(System.Drawing.Size proposedSize)
		{
			System.Windows.Forms.Form form = this.FindForm();
			if (form == null)
				return base.GetPreferredSize(proposedSize);
			return form.ClientSize;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// WM_SETREDRAW off then on forces the window to accept a full redraw after resizing.
			SendMessage(this.Handle, 0x000B, 0, 0);
			SendMessage(this.Handle, 0x000B, 1, 0);
			// SWP_NOSIZE|NOMOVE|NOZORDER|NOACTIVATE|SHOWWINDOW: only refreshes the frame state
			// without changing position, size or order.
			SetWindowPos(this.Handle, IntPtr.Zero,
					0, 0, 0, 0,
					0x0001 | 0x0002 | 0x0004 | 0x0010 | 0x0040);
		}

		/// <summary>
		/// Background and paint are left empty so WinForms does not paint over the hosted WPF
		/// content.
		/// </summary>
		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs pevent)
		{
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
		}
}
}
