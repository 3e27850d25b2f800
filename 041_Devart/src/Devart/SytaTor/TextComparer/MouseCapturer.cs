/*
 * Provides one hidden message-only window that takes mouse capture for a CompareUnit. It turns
 * captured mouse moves and button releases into MouseMoved and CaptureReleased events carrying
 * screen cursor coordinates. StartCapture records the unit and then captures; a left or right
 * button-up releases capture, raises CaptureReleased and forgets the unit. Exceptions from
 * handlers go to the unit's OnOperationFailed instead of leaving the window procedure.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell;

namespace Devart.SytaTor.TextComparer
{
	internal sealed class MouseCapturer : NativeWindow, IDisposable
	{
		private const int WM_MOUSEMOVE = 0x0200;
		private const int WM_LBUTTONUP = 0x0202;
		private const int WM_RBUTTONUP = 0x0205;

		// Fields...
		private static readonly MouseCapturer _instance = new MouseCapturer();
		private CompareUnit _compareUnit;

		// Methods...
		private MouseCapturer()
		{
			CreateParams createParams = new CreateParams();
			createParams.Caption = "DevartMouseWnd";
			// Parenting to HWND_MESSAGE makes the window message-only, so it is never shown on
			// screen.
			createParams.Parent = NativeMethods.HWND_MESSAGE;
			CreateHandle(createParams);
		}

		~MouseCapturer()
		{
			Dispose(false);
		}

		public event EventHandler<TextMouseEventArgs> CaptureReleased;

		public event EventHandler<TextMouseEventArgs> MouseMoved;

		public static MouseCapturer Instance
		{
			get
			{
				return _instance;
			}
		}

		public CompareUnit CompareUnit
		{
			get
			{
				return _compareUnit;
			}
			private set
			{
				_compareUnit = value;
			}
		}

		public void StartCapture(CompareUnit compareUnit)
		{
			CompareUnit = compareUnit;
			UnsafeNativeMethods.SetCapture(Handle);
		}

		protected override void WndProc(ref Message message)
		{
			base.WndProc(ref message);
			switch (message.Msg)
			{
				case WM_LBUTTONUP:
					OnButtonUp(message, MouseButtons.Left);
					break;
				case WM_RBUTTONUP:
					OnButtonUp(message, MouseButtons.Right);
					break;
				case WM_MOUSEMOVE:
					OnMouseMove(message);
					break;
			}
		}

		private void OnMouseMove(Message message)
		{
			try
			{
				if (MouseMoved != null)
				{
					Point cursor = new Point();
					UnsafeNativeMethods.GetCursorPos(ref cursor);
					// Moves are always reported with the left button and the true flag, whatever
					// button is actually held.
					MouseMoved(this, new TextMouseEventArgs(TextMouseAction.MouseMove, MouseButtons.Left, true, cursor.X, cursor.Y));
				}
			}
			catch (Exception ex)
			{
				if (CompareUnit != null)
				{
					CompareUnit.tsJZ().OnOperationFailed(ex);
				}
			}
		}

		private void OnButtonUp(Message message, MouseButtons button)
		{
			// Capture is released before the event is raised, so handlers run with normal mouse
			// routing restored.
			UnsafeNativeMethods.ReleaseCapture();
			try
			{
				if (CaptureReleased != null)
				{
					Point cursor = new Point();
					UnsafeNativeMethods.GetCursorPos(ref cursor);
					CaptureReleased(this, new TextMouseEventArgs(TextMouseAction.CaptureReleased, button, false, cursor.X, cursor.Y));
				}
			}
			catch (Exception ex)
			{
				if (CompareUnit != null)
				{
					CompareUnit.tsJZ().OnOperationFailed(ex);
				}
			}
			finally
			{
				// Clearing the unit in finally means a later failure is not reported to a unit
				// whose capture has already ended.
				CompareUnit = null;
			}
		}

		private void Dispose(bool disposing)
		{
			// The finalizer passes false, so the handle is destroyed only through Dispose().
			if (disposing && Handle != IntPtr.Zero)
			{
				DestroyHandle();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
