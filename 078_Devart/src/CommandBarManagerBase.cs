/*
 * Uses a low-level mouse hook to close the active popup when the mouse is pressed or released
 * outside all of its opened popups. SetupHooks installs the hook and HidePopup removes it, so the
 * hook only runs while a popup is up. Hook is then called for every mouse message and compares the
 * cursor position with each opened popup's bounds. PopupOpenedByMouse lets the release that
 * finishes an opening click pass once without closing anything.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using DevExpress.XtraBars;
using DevExpress.XtraEditors;

using Devart.Common;

internal abstract class CommandBarManagerBase : CommandBarCollection
{
	/// <summary>
	/// Windows identifier of the low-level mouse hook type.
	/// </summary>
	private const int WH_MOUSE_LL = 14;

	/// <summary>
	/// Kept in a field so the delegate handed to native code stays reachable for the object's
	/// lifetime.
	/// </summary>
	private UnsafeNativeMethods.Hook hookHandler;
  /// <summary>
  /// Zero means no hook is installed; HidePopup relies on this to unhook only once.
  /// </summary>
  private IntPtr hookId = IntPtr.Zero;
  public CommandBarManagerBase()
	{
		hookHandler = new UnsafeNativeMethods.Hook(this.Hook);
	}
	
	protected override void SetupHooks()
	{
		hookId = UnsafeNativeMethods.SetWindowsHookEx(WH_MOUSE_LL, hookHandler, (int)HookModule, 0);
	  base.SetupHooks();
	}

	protected internal override void HidePopup()
	{
		base.HidePopup();

		// HidePopup can run several times, including from Hook itself, so unhook only while a
		// handle is held.
		if (hookId != IntPtr.Zero)
		{
			UnsafeNativeMethods.UnhookWindowsHookEx(hookId);
			hookId = IntPtr.Zero;
		}
		PopupOpenedByMouse = false;
	}
	
	private int Hook(int nCode, IntPtr intPtr, IntPtr lParam)
	{
		// Only nCode 0 is handled here; other codes are just passed down the chain.
		if (nCode == 0 && ActivePopup != null)
		{
      if(ActivePopup.Visible)
			{
        bool mouseIsDown = (UInt32)intPtr == UnsafeNativeMethods.WM_LBUTTONDOWN || (UInt32)intPtr == UnsafeNativeMethods.WM_RBUTTONDOWN;
        bool mouseIsUp = (UInt32)intPtr == UnsafeNativeMethods.WM_LBUTTONUP || (UInt32)intPtr == UnsafeNativeMethods.WM_RBUTTONUP;
        
        // Example: a click opens the popup, and its button-up arrives next; it clears the flag and
        // leaves the popup open.
        if (mouseIsUp && PopupOpenedByMouse) {
          PopupOpenedByMouse = false;
        }
        else if(mouseIsDown || mouseIsUp)
				{
        	Point cursorPos = Point.Empty;
					UnsafeNativeMethods.GetCursorPos(ref cursorPos);

					var menuOpenedPopups = ActivePopup.Manager.SelectionInfo.OpenedPopups;
					bool mouseOnMenu = false;
					if(menuOpenedPopups != null)
					{
						for (int i = 0; i < menuOpenedPopups.Count; i++)
						{
							Rectangle menuRect = menuOpenedPopups[i].Bounds;
							// Right and Bottom are exclusive, matching Rectangle.Contains.
							if(cursorPos.X >= menuRect.Left && cursorPos.X < menuRect.Right && cursorPos.Y >= menuRect.Top && cursorPos.Y < menuRect.Bottom)
							{
								mouseOnMenu = true;
								break;
							}
						}
					}
					
					if(!mouseOnMenu)
					{
          	this.HidePopup();
					}
				}
			}
      else
      {
      	// The popup was hidden by other means, so release the hook too.
      	this.HidePopup();
      }
		}
		return UnsafeNativeMethods.CallNextHookEx(hookId, nCode, intPtr, lParam);
	}
}
