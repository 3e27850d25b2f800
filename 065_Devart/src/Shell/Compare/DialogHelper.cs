/*
 * Shows a modal dialog owned by the current process's main window when there is one, and otherwise
 * with the default owner.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Devart.Shell.Compare
{
	/// <summary> Implements Dialog helper </summary>
	public static class DialogHelper
	{
		public static DialogResult ShowDialog(Form dialog)
		{
			IntPtr hwndStudio = Process.GetCurrentProcess().MainWindowHandle;
			if (hwndStudio == IntPtr.Zero)
			{
				return dialog.ShowDialog();
			}
			else
			{
				NativeWindow wnd = new NativeWindow();
				wnd.AssignHandle(hwndStudio);
				try
				{
					return dialog.ShowDialog(wnd);
				}
				finally
				{
					// ReleaseHandle detaches the wrapper without destroying the borrowed window.
					wnd.ReleaseHandle();
				}
			}
		}
	}
}
