/*
 * Hides a popup menu when a mouse button goes down or up outside all of its manager's opened
 * popups, or on any hooked mouse event once the menu is no longer visible. SetupHooks installs a
 * Windows mouse hook whose callback runs this test against the cursor position. HidePopup removes
 * the hook and clears aqX, so the hook has to be installed again before a later showing is
 * watched.
 */
namespace YX {
    using Devart.Common;
    using Devart.Shell;
    using DevExpress.XtraBars;
    using DevExpress.XtraBars.ViewInfo;
    using System;
    using System.Drawing;
    using System.Runtime.CompilerServices;

    internal abstract class MouseHookPopupBase : bZ {
        /// <summary>
        /// Holding the delegate in a field keeps it reachable from this instance for as long as the
        /// native hook can call it.
        /// </summary>
        private UnsafeNativeMethods.Hook mouseHook;
        private IntPtr hookHandle = IntPtr.Zero;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MouseHookPopupBase()
        {
            mouseHook = new UnsafeNativeMethods.Hook(MouseHookProc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void SetupHooks()
        {
            // The returned handle is the one that HidePopup unhooks and that CallNextHookEx
            // receives.
            hookHandle = UnsafeNativeMethods.SetWindowsHookEx(14, mouseHook, (int)yq4, 0);
            base.SetupHooks();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected internal override void HidePopup()
        {
            base.HidePopup();
            // HidePopup can run from the hook callback itself, so the zero check makes repeated
            // calls unhook at most once.
            if (hookHandle != IntPtr.Zero) {
                UnsafeNativeMethods.UnhookWindowsHookEx(hookHandle);
                hookHandle = IntPtr.Zero;
            }
            aqX = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int MouseHookProc(int code, IntPtr wParam, IntPtr lParam)
        {
            if (code == 0 && DqS != null) {
                if (((PopupMenuBase)DqS).Visible) {
                    bool isButtonDown = (int)wParam == 513 || (int)wParam == 516;
                    bool isButtonUp = (int)wParam == 514 || (int)wParam == 517;
                    // While aqX is set, one button release clears the flag and is not tested for
                    // hiding.
                    if (isButtonUp && aqX)
                        aqX = false;
                    else if (isButtonDown || isButtonUp) {
                        Point cursor = Point.Empty;
                        UnsafeNativeMethods.GetCursorPos(ref cursor);
                        BarPopupCollection popups = ((PopupMenuBase)DqS).Manager.SelectionInfo.OpenedPopups;
                        bool insidePopup = false;
                        if (popups != null) {
                            for (int index = 0; index < popups.Count; index++) {
                                Rectangle bounds = popups[index].Bounds;
                                // Right and Bottom are exclusive, so a cursor exactly on a popup's
                                // right or bottom edge counts as outside.
                                if (cursor.X >= bounds.Left && cursor.X < bounds.Right && cursor.Y >= bounds.Top && cursor.Y < bounds.Bottom) {
                                    insidePopup = true;
                                    break;
                                }
                            }
                        }
                        if (!insidePopup)
                            HidePopup();
                    }
                }
                else
                    HidePopup();
            }
            // The event is passed on whether or not the popup was hidden.
            return UnsafeNativeMethods.CallNextHookEx(hookHandle, code, wParam, lParam);
        }
    }
}
