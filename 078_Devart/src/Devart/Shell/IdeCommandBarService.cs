using System;
using Devart.Shell.Utils;

namespace Devart.Shell
{
  /// <summary>
  /// Abstract support class for IDE command bars (which have nested popups and work weirdly under mouse).
  /// </summary>
  /// <remarks>
  /// This class installs its own mouse hook for proper processing of nested popups under the mouse.
  /// </remarks>
  abstract class IdeCommandBarService : CommandBarService
  {
    const int WH_MOUSE_LL = 14;
    const int WM_RBUTTONDOWN = 0x0204;
    const int WM_RBUTTONUP = 0x0205;

    Common.UnsafeNativeMethods.Hook mouseHook;
    IntPtr pMouseHook = IntPtr.Zero;

    /// <summary>
    /// The delegate is held in a field so the garbage collector cannot reclaim it while native code
    /// still calls the hook.
    /// </summary>
    public IdeCommandBarService()
      : base()
    {
      mouseHook = new Common.UnsafeNativeMethods.Hook(MouseHook);
    }

    protected override void SetupHooks()
    {
      // Low-level mouse hook (WH_MOUSE_LL = 14) watches clicks everywhere, including those outside
      // the nested popups. It is removed again in HidePopup.
      pMouseHook = Common.UnsafeNativeMethods.SetWindowsHookEx(WH_MOUSE_LL, mouseHook, (int)pThisModule, 0);
      base.SetupHooks();
    }
    
    // When mouse must close popup:
    protected internal override void HidePopup()
    {
      base.HidePopup();
      if (pMouseHook != IntPtr.Zero)
      {
        Common.UnsafeNativeMethods.UnhookWindowsHookEx(pMouseHook);
        pMouseHook = IntPtr.Zero;
      }
      // Reset so the next popup does not swallow its first button release.
      ignoreMouseKeyUp = false;
    }

    // Here we override base class version; it does not work fully well with nested popups: 
    int MouseHook(int nCode, IntPtr wParam, IntPtr lParam)
    {
      if (nCode == Common.UnsafeNativeMethods.HC_ACTION && curPopupMenu != null)
      {
        if (curPopupMenu.Visible)
        {
          bool mouseDown = (int)wParam == Common.UnsafeNativeMethods.WM_LBUTTONDOWN || (int)wParam == WM_RBUTTONDOWN;
          bool mouseUp = (int)wParam == Common.UnsafeNativeMethods.WM_LBUTTONUP || (int)wParam == WM_RBUTTONUP;
          // Lets the release that completes the opening click pass without closing the popup.
          if (mouseUp && ignoreMouseKeyUp)
          {
            ignoreMouseKeyUp = false;
            return Common.UnsafeNativeMethods.CallNextHookEx(pMouseHook, nCode, wParam, lParam);
          }
          if (mouseDown || mouseUp)
          {
            System.Drawing.Point curMousePos = System.Drawing.Point.Empty;
            Common.UnsafeNativeMethods.GetCursorPos(ref curMousePos);
            // Every opened level of the nested popup chain is tested, not just the top one.
            // Otherwise a click in a submenu would close the menu.
            DevExpress.XtraBars.ViewInfo.BarPopupCollection popups = curPopupMenu.Manager.SelectionInfo.OpenedPopups;
            bool mouseInPopups = false;
            if (popups != null)
              for (int i = 0; i < popups.Count; i++)
              {
                System.Drawing.Rectangle r = popups[i].Bounds;

                // Right and Bottom are exclusive: for a popup at X 100 of width 50, X 149 is
                // inside and X 150 is outside.
                if (curMousePos.X >= r.Left && curMousePos.X < r.Right && curMousePos.Y >= r.Top && curMousePos.Y < r.Bottom)
                {
                  mouseInPopups = true;
                  break;
                }
              }

            if (!mouseInPopups)
              HidePopup();
          }
        }
        else
          HidePopup();
      }
      return Common.UnsafeNativeMethods.CallNextHookEx(pMouseHook, nCode, wParam, lParam);
    }
  }
}
