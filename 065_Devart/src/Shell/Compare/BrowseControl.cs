/*
 * Provides a path entry control for choosing a file or folder: either an editable combo box with a
 * browse button, path history, drag-and-drop and shell autocomplete, or a read-only text box. The
 * outer control builds its panels, picks the inner control, and tracks whether it is active
 * through the inner control's focus events. While inactive it shows a title placeholder or the
 * initial path. A path typed and confirmed with Enter, picked from the history list or chosen in a
 * file or folder dialog goes to the PathChoosing handler given to the constructor. When Parameters
 * asks for it, one shared thread keyboard hook routes editing keys straight to the focused inner
 * control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using DevExpress.Utils;
using Devart.Common;
using Devart.IoC;
using Devart.Shell.Common;

namespace Devart.Shell.Compare
{

    #region BrowseControl class

    /// <summary>
    /// Hosts one inner path control, which is a PathComboBox when browsable and a PathTextBox
    /// otherwise. The control field holds it, and most members read or write its Text through
    /// CurrentPath.
    /// </summary>
    public class BrowseControl : FixedControl
    {

        #region Native constants

        /// <summary>
        /// Standard Win32 message, hook and flag values used by the nested controls and by the
        /// keyboard hook to intercept or send window messages directly.
        /// </summary>
        private const int WM_SIZE = 0x0005;
        private const int WM_SETFOCUS = 0x0007;
        private const int WM_SETREDRAW = 0x000B;
        private const int WM_PAINT = 0x000F;
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_CHAR = 0x0102;
        private const int WM_CTLCOLORLISTBOX = 0x0134;
        private const int CB_SHOWDROPDOWN = 0x014F;
        private const int CB_GETDROPPEDWIDTH = 0x015F;
        private const int CB_SETDROPPEDWIDTH = 0x0160;
        private const int WM_MOUSEWHEEL = 0x020A;
        private const int WM_CUT = 0x0300;
        private const int WM_COPY = 0x0301;
        private const int WM_PASTE = 0x0302;
        private const int WM_UNDO = 0x0304;
        private const int WH_KEYBOARD = 2;
        private const uint SWP_NOSIZE = 0x0001;
        /// <summary>
        /// Window class name of the shell autocomplete suggestion popup, compared against each
        /// thread window in FindSuggestionList.
        /// </summary>
        private const string AutoSuggestClassName = "Auto-Suggest Dropdown";

        #endregion

        #region Nested Classes

        // read-only path text box
        private class PathTextBox : TextBox
        {

            /// <summary>
            /// Receives Tab presses so the host can raise TabPressed instead of the text box moving
            /// focus itself.
            /// </summary>
            readonly BrowseControl owner;
            /// <summary>
            /// True once the text has been fully selected for the current focus period, so a later
            /// mouse click can place the caret normally.
            /// </summary>
            bool handleChanged;


            public PathTextBox(BrowseControl owner)
            {
                handleChanged = false;
                this.owner = owner;
                // Keeps the selection highlighted after focus moves away, as long as the selection
                // is not reset.
                HideSelection=false;
            }


            protected override void OnGotFocus(EventArgs e)
            {
                base.OnGotFocus(e);

                // Focus gained by keyboard selects everything at once. With a mouse button down,
                // the click would move the caret, so selecting waits until OnMouseUp.
                if (MouseButtons == MouseButtons.None)
                {
                    SelectAll();
                    handleChanged = true;
                }
            }

            protected override void OnLostFocus(EventArgs e)
            {
                base.OnLostFocus(e);
                // Clears the selection and re-arms select-all for the next time focus arrives.
                Select(0, 0);
                handleChanged = false;
            }

            protected override void OnMouseUp(MouseEventArgs e)
            {
                base.OnMouseUp(e);

                // Runs only on the first mouse-up after focus arrived by mouse. For example, a
                // click into the box selects all on release, and a second click just places the
                // caret because handleChanged is already true.
                if (Focused && !handleChanged)
                {
                    handleChanged = true;
                    SelectAll();
                }
            }

            protected override void WndProc(ref Message m)
            {
                if (m.Msg == WM_KEYDOWN)
                {
                    long key = m.WParam.ToInt64();

                    // Tab is swallowed here and reported to the owner. The argument is true when
                    // Shift is not held, meaning forward movement.
                    if (key == (long)Keys.Tab)
                    {
                        owner.OnTabPressed(new TabEventArgs((ModifierKeys & Keys.Shift) == 0));
                        return;
                    }
                }
                base.WndProc(ref m);
            }
        }

        private class OpaquePanel : FixedPanel
        {
            public OpaquePanel()
            {
                // Opaque stops the system from erasing the background, so the host's
                // OnMainPanelPaint handler must clear it itself. Double buffering avoids flicker
                // while doing so.
                SetStyle(
                         ControlStyles.UserPaint |
                         ControlStyles.Opaque |
                         ControlStyles.OptimizedDoubleBuffer,
                    true
                );
            }
        }

        // editable path combobox
        private class PathComboBox : FixedComboBox
        {
            /// <summary>
            /// Supplies the browse mode for autocomplete flags and receives Tab presses.
            /// </summary>
            readonly BrowseControl owner;

            /// <summary>
            /// Records whether the last key pressed while the list was dropped was Enter.
            /// OnComboDropDownClosed reads it to decide whether a history pick is applied at once.
            /// </summary>
            bool selectedByEnter;

            /// <summary>
            /// Handle of the combo box's inner edit window, filled in OnHandleCreated and needed by
            /// SHAutoComplete.
            /// </summary>
            IntPtr editHandle = IntPtr.Zero;

            /// <summary>
            /// Starts true so that the first assignment of false in OnHandleCreated differs and
            /// actually enables autocomplete.
            /// </summary>
            bool autoCompleteDisabled = true;

            public PathComboBox(BrowseControl owner)
            {
                this.owner = owner;
            }

            public bool IsAutoCompleteDisabled
            {
                get { return autoCompleteDisabled; }
                private set
                {
                    // Acts only on a real change and only after the edit handle is known. With a
                    // zero handle the call is skipped and the flag keeps its old value.
                    if (autoCompleteDisabled != value && editHandle != IntPtr.Zero)
                    {
                        NativeMethods.AutoCompleteListFlags flags;
                        if (value)
                        {
                            // Suggestions are forced off while the history list is open.
                            // SelectedByEnter is cleared so an earlier Enter does not count for
                            // the next close.
                            flags = NativeMethods.AutoCompleteListFlags.SHACF_AUTOSUGGEST_FORCE_OFF;
                            SelectedByEnter = false;
                        }
                        else
                        {
                            flags = NativeMethods.AutoCompleteListFlags.SHACF_AUTOSUGGEST_FORCE_ON;
                            // The suggestion source follows the owner's mode: files and folders
                            // when browsing files, folders only when browsing folders. Any other
                            // mode forces suggestions on with no source flag.
                            if (owner.mode == BrowseControlMode.BrowseFiles)
                            {
                                flags |= NativeMethods.AutoCompleteListFlags.SHACF_FILESYSTEM;
                            }
                            else if(owner.mode == BrowseControlMode.BrowseFolders)
                            {
                                flags |= NativeMethods.AutoCompleteListFlags.SHACF_FILESYS_DIRS;
                            }
                        }
                        UnsafeNativeMethods.SHAutoComplete(editHandle, (uint)flags);
                        autoCompleteDisabled = value;
                    }
                }
            }

            public bool SelectedByEnter
            {
                get { return selectedByEnter; }
                private set { selectedByEnter = value; }
            }

            protected override void OnGotFocus(EventArgs e)
            {
                base.OnGotFocus(e);
                SelectAll();
            }

            protected override void WndProc(ref Message m)
            {
                switch (m.Msg)
                {
                    case WM_SIZE:
                        {
                            // Saves the caret and, only when focused, the selection length. The
                            // base resize runs with redraw off, the selection is restored, and
                            // redraw is turned back on in finally even if the base call throws.
                            int currentPos = SelectionStart;
                            int selLength = Focused ? this.SelectionLength : 0;
                            UnsafeNativeMethods.SendMessage(Handle, WM_SETREDRAW, 0, 0);

                            try
                            {
                                base.WndProc(ref m);
                                Select(currentPos, selLength);
                            }
                            finally
                            {
                                UnsafeNativeMethods.SendMessage(Handle, WM_SETREDRAW, 1, 0);
                                Refresh();
                            }
                        }
                        break;

                    // Sent before the dropdown list draws, with the list's window handle in
                    // LParam. Used here to move the list back onto the screen when it would run
                    // past the right edge.
                    case WM_CTLCOLORLISTBOX:
                        {
                            int left = this.PointToScreen(Point.Empty).X;
                            Rectangle bounds = Screen.FromControl(this).Bounds;
                            int width = UnsafeNativeMethods.SendMessage(Handle, CB_GETDROPPEDWIDTH, 0, 0);

                            // Example: control left at 1800, dropped width 300, screen right 1920.
                            // Since 2100 > 1920, the list is shifted left by 300 - 120 = 180 so it
                            // ends at the screen edge.
                            if (left + width > bounds.Right)
                            {
                                Rectangle r = RectangleToScreen(ClientRectangle);
                                int height = 0, top = 0, delta = 0;
                                // The list shows at most MaxDropDownItems rows. With 30 items and
                                // a maximum of 26 the height is 26 rows; with 5 items it is 5
                                // rows.
                                height = ItemHeight * ((Items.Count > MaxDropDownItems) ? MaxDropDownItems : Items.Count);
                                // Opens the list above the box when its height exceeds the space
                                // from the control's top to the screen bottom. Otherwise it opens
                                // just below.
                                if (height > bounds.Height - PointToScreen(new Point(0, 0)).Y)
                                {
                                    top = r.Top - height - 2;
                                }
                                else
                                {
                                    top = r.Bottom + 6;
                                }
                                delta = r.Left - (width - (bounds.Right - left));
                                UnsafeNativeMethods.SetWindowPos(m.LParam, IntPtr.Zero, delta, top, 0, 0, SWP_NOSIZE);
                            }
                            base.WndProc(ref m);
                        }
                        break;

                    case WM_PAINT:
                        PaintEvent(ref m);
                        break;

                    // The wheel only opens the list and is not passed on, so it never scrolls
                    // through the selected item.
                    case WM_MOUSEWHEEL:
                        DroppedDown = true;
                        break;

                    case WM_KEYDOWN:
                        {
                            Keys key = (Keys)m.WParam.ToInt64();

                            if (DroppedDown)
                            {
                                // Updated on every key while the list is open, so only the last
                                // key before closing decides SelectedByEnter.
                                SelectedByEnter = (key == Keys.Return);
                            }

                            if (key == Keys.Down || key == Keys.Up)
                            {
                                // Up or Down opens the history list only when neither it nor the
                                // autocomplete popup is showing. Otherwise the key goes to the
                                // base so it can move through whichever list is visible.
                                if (!DroppedDown && !IsSuggestionListVisible())
                                {
                                    DroppedDown = true;
                                    return;
                                }
                            }

                            // Tab is taken over here and reported to the owner, as in PathTextBox,
                            // and the base never sees it.
                            if (key == Keys.Tab)
                            {
                                owner.OnTabPressed(new TabEventArgs((ModifierKeys & Keys.Shift) == 0));
                                return;
                            }
                            base.WndProc(ref m);
                        }
                        break;

                    default:
                        base.WndProc(ref m);
                        break;
                }
            }

            protected override void OnDropDown(EventArgs e)
            {
                // The base raises DropDown, where the owner loads the history items. Measuring
                // afterwards means the width fits the freshly loaded entries.
                base.OnDropDown(e);
                AdjustDropDownWidth();
                IsAutoCompleteDisabled = true;
            }

            protected override void OnDropDownClosed(EventArgs e)
            {
                // Autocomplete is turned back on before the DropDownClosed event, so the owner's
                // handler runs with suggestions enabled again.
                IsAutoCompleteDisabled = false;
                base.OnDropDownClosed(e);
            }

            protected override void OnHandleCreated(EventArgs e)
            {
                base.OnHandleCreated(e);
                // cbSize must hold the structure size before GetComboBoxInfo will fill it. If the
                // call fails, editHandle stays zero and autocomplete is never switched.
                NativeMethods.COMBOBOXINFO pcbi = new NativeMethods.COMBOBOXINFO();
                pcbi.cbSize = Marshal.SizeOf(pcbi);
                
                if (UnsafeNativeMethods.GetComboBoxInfo(Handle, ref pcbi))
                {
                    editHandle = pcbi.hwndEdit;
                }
                IsAutoCompleteDisabled = false;
            }

            void AdjustDropDownWidth()
            {
                int width = 0;

                foreach (object ii in this.Items)
                {
                    // Widest item text in the current font, measured over all loaded items. With
                    // no items the width starts from 0.
                    width = Math.Max(width, TextRenderer.MeasureText(this.GetItemText(ii), this.Font).Width);
                }

                width += 10; // for scroll bar
                if (width > Screen.GetWorkingArea(this).Width)
                {
                    width = Screen.GetWorkingArea(this).Width;
                }
                // Example: longest item 400, plus 10 gives 410, below the working area width. The
                // parent is 250 wide, so 410 is sent. Items narrower than the parent still give
                // the parent's width.
                width = Math.Max(width, this.Parent.Width);
                UnsafeNativeMethods.SendMessage(this.Handle, CB_SETDROPPEDWIDTH, width, 0);
            }

            void PaintEvent(ref Message m)
            {
                NativeMethods.COMBOBOXINFO info = new NativeMethods.COMBOBOXINFO();
                NativeMethods.PAINTSTRUCT paintStruct = new NativeMethods.PAINTSTRUCT();
                IntPtr dc = m.WParam;
                // A zero WParam means a normal paint request, so BeginPaint supplies the device
                // context. It is put back into the message so the base paints into the same
                // context.
                bool paint = dc == IntPtr.Zero;
                
                if (paint)
                {
                    dc = UnsafeNativeMethods.BeginPaint(Handle, ref paintStruct);
                    m.WParam = dc;
                }
                
                try
                {
                    
                    // PAINTING
                    base.WndProc(ref m);
                    
                    // BACKGROUND
                    info.cbSize = Marshal.SizeOf(typeof(NativeMethods.COMBOBOXINFO));
                    UnsafeNativeMethods.GetComboBoxInfo(Handle, ref info);
                    
                    // For the editable style, the area left of the drop button is filled with
                    // BackColor after the base has painted. It runs from x = 1 to two pixels
                    // before the button's left edge.
                    if (DropDownStyle == ComboBoxStyle.DropDown)
                    {
                        using (Graphics graphics = Graphics.FromHdcInternal(dc))
                        {
                            using (SolidBrush backBrush = new SolidBrush(BackColor))
                            {
                                graphics.FillRectangle(
                                    backBrush, 
                                    new Rectangle(1, 1, info.rcButton.left - 2, Height - 1)
                                );
                            }
                        }
                    }
                }
                finally
                {
                    // EndPaint is paired only with a BeginPaint made here, never with a context
                    // that arrived in WParam.
                    if (paint)
                    {
                        UnsafeNativeMethods.EndPaint(Handle, ref paintStruct);
                    }
                }
            }

            bool IsSuggestionListVisible()
            {
                object hWnd = null;
                // Walks all top-level windows of this thread looking for the autocomplete popup.
                // The callback stores the handle it finds in hWnd.
                UnsafeNativeMethods.EnumThreadWindows(
                    UnsafeNativeMethods.GetCurrentThreadId(),
                    new UnsafeNativeMethods.EnumWindowsCallback2(FindSuggestionList),
                    ref hWnd
                );

                IntPtr hWnd2 = IntPtr.Zero;

                // The handle comes back through a ref object, so each boxed form it may take is
                // unpacked. Any other value leaves hWnd2 at zero and the method returns false.
                if (hWnd is IntPtr)
                {
                    hWnd2 = (IntPtr)hWnd;
                }
                else if (hWnd is int)
                {
                    hWnd2 = new IntPtr((int)hWnd);
                }
                else if (hWnd is long)
                {
                    hWnd2 = new IntPtr((long)hWnd);
                }

                return hWnd2 != IntPtr.Zero && UnsafeNativeMethods.IsWindowVisible(hWnd2) != 0;
            }

            bool FindSuggestionList(IntPtr hWnd, ref object hList)
            {
                // Capacity holds the expected class name plus its terminating null character.
                StringBuilder className = new StringBuilder(AutoSuggestClassName.Length + 1);
                UnsafeNativeMethods.GetClassName((int)hWnd, className, className.Capacity);
                
                if (className.ToString() == AutoSuggestClassName)
                {
                    hList = hWnd;
                    // Returning false stops the enumeration at the first matching window.
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// A single shared thread-local keyboard hook. It routes keys to whichever path control
        /// currently has focus, so only one control can be served at a time.
        /// </summary>
        private sealed class KeyboardHook
        {
            private static KeyboardHook instance;
            private IntPtr hookHandle;
            /// <summary>
            /// Holding the delegate in a field keeps it from being garbage collected while native
            /// code still calls it.
            /// </summary>
            private UnsafeNativeMethods.Hook hookProc;
            private bool processing;
            private Control target;
            /// <summary>
            /// Virtual keys seen going down since Install. A key-up whose key-down came before the
            /// hook existed is not in the set and is swallowed.
            /// </summary>
            private HashSet<uint> pressedKeys;

            private KeyboardHook()
            {
                hookHandle = IntPtr.Zero;
                hookProc = new UnsafeNativeMethods.Hook(KeyboardProc);
            }

            public static KeyboardHook Instance
            {
                get
                {
                    if (instance == null)
                    {
                        instance = new KeyboardHook();
                    }
                    return instance;
                }
            }

            public bool IsInstalled
            {
                get { return hookHandle != IntPtr.Zero; }
            }

            public void Install(Control control)
            {
                // A second Install, for example when another BrowseControl takes focus, first
                // removes the earlier hook so the new control becomes the target.
                if (IsInstalled)
                {
                    Uninstall();
                }
                pressedKeys = new HashSet<uint>();
                target = control;
                // A zero module handle with the current thread id installs a hook for this thread
                // only.
                hookHandle = UnsafeNativeMethods.SetWindowsHookEx(
                    WH_KEYBOARD,
                    hookProc, IntPtr.Zero,
                    UnsafeNativeMethods.GetCurrentThreadId());
            }

            public void Uninstall()
            {
                if (IsInstalled)
                {
                    pressedKeys.Clear();
                    UnsafeNativeMethods.UnhookWindowsHookEx(hookHandle);
                    hookHandle= IntPtr.Zero;
                    target = null;
                }
            }

            private void ForwardKey(bool keyDown, IntPtr wParam, IntPtr lParam)
            {
                // Sends the original key message straight to the target control, bypassing normal
                // dispatch that the hook has cancelled by returning 1.
                UnsafeNativeMethods.SendMessage(
                    target.Handle,
                    keyDown ? WM_KEYDOWN : WM_KEYUP,
                    wParam, lParam);
            }

            private int KeyboardProc(int nCode, IntPtr wParam, IntPtr lParam)
            {
                uint nVirtKey = (uint)(int)wParam;
                bool isModifier = nVirtKey == 16 || // SHIFT
                                  nVirtKey == 17 || // CTRL
                                  nVirtKey == 18;   // ALT

                // The processing flag stops re-entry: ForwardKey and SendMessage can make the hook
                // run again for the same key, and that nested call must go straight to the next
                // hook.
                // Only HC_ACTION (0) is handled; any other code goes straight to the next hook.
                if (nCode == 0 && !processing && !isModifier && lParam != IntPtr.Zero)
                {
                    processing = true;
                    // Bit 31 of lParam is the transition state: 0 while the key is going down, 1
                    // on release.
                    bool keyDown = (((long)lParam) & 0x80000000L) == 0;

                    if (keyDown)
                    {
                        pressedKeys.Add(nVirtKey);
                    }

                    try
                    {
                        // Only keys whose press was seen since Install are handled. Others fall
                        // through to the else branch and are dropped.
                        if (pressedKeys.Contains(nVirtKey))
                        {
                            switch ((Keys)nVirtKey)
                            {
                                case Keys.X:
                                    // Shortcuts compare ModifierKeys for equality, so Ctrl+Shift+X
                                    // does not count as cut. Returning 1 keeps the key from
                                    // reaching the window a second time.
                                    if (Control.ModifierKeys == Keys.Control && keyDown)
                                    {
                                        UnsafeNativeMethods.SendMessage(target.Handle, WM_CUT, 0, 0);
                                        return 1;
                                    }
                                    break;
                                case Keys.A:
                                    if (Control.ModifierKeys == Keys.Control && keyDown)
                                    {
                                        // SelectAll is called directly because the hook swallows
                                        // Ctrl+A.
                                        if (target is PathComboBox)
                                        {
                                            (target as PathComboBox).SelectAll();
                                        }
                                        else if (target is PathTextBox)
                                        {
                                            (target as PathTextBox).SelectAll();
                                        }
                                        return 1;
                                    }
                                    break;
                                case Keys.C:
                                    if (Control.ModifierKeys == Keys.Control && keyDown)
                                    {
                                        UnsafeNativeMethods.SendMessage(target.Handle, WM_COPY, 0, 0);
                                        return 1;
                                    }
                                    break;
                                case Keys.V:
                                    if (Control.ModifierKeys == Keys.Control && keyDown)
                                    {
                                        UnsafeNativeMethods.SendMessage(target.Handle, WM_PASTE, 0, 0);
                                        return 1;
                                    }
                                    break;
                                case Keys.Z:
                                    if (Control.ModifierKeys == Keys.Control && keyDown)
                                    {
                                        // An editable combo box keeps its text in a child Edit
                                        // window, so undo goes there. A text box has no such child
                                        // and receives WM_UNDO itself.
                                        IntPtr hWnd = UnsafeNativeMethods.FindWindowEx(target.Handle, IntPtr.Zero, "Edit", null);
                                        if (hWnd != IntPtr.Zero)
                                        {
                                            UnsafeNativeMethods.SendMessage(hWnd, WM_UNDO, 0, 0);
                                        }
                                        else
                                        {
                                            UnsafeNativeMethods.SendMessage(target.Handle, WM_UNDO, 0, 0);
                                        }
                                        return 1;
                                    }
                                    break;
                                case Keys.Insert:
                                    if (Control.ModifierKeys == Keys.Control && keyDown)
                                    {
                                        UnsafeNativeMethods.SendMessage(target.Handle, WM_COPY, 0, 0);
                                        return 1;
                                    }
                                    if (Control.ModifierKeys == Keys.Shift && keyDown)
                                    {
                                        UnsafeNativeMethods.SendMessage(target.Handle, WM_PASTE, 0, 0);
                                        return 1;
                                    }
                                    // Insert and Delete without the shortcut modifiers are still
                                    // forwarded directly to the target.
                                    ForwardKey(keyDown, wParam, lParam);
                                    return 1;
                                case Keys.Delete:
                                    if (Control.ModifierKeys == Keys.Shift && keyDown)
                                    {
                                        UnsafeNativeMethods.SendMessage(target.Handle, WM_CUT, 0, 0);
                                        return 1;
                                    }
                                    ForwardKey(keyDown, wParam, lParam);
                                    return 1;
                                case Keys.Down:
                                    // Alt+Down opens the dropdown list. Plain Down is forwarded so
                                    // PathComboBox.WndProc can open the list or move through it.
                                    if (Control.ModifierKeys == Keys.Alt && keyDown)
                                    {
                                        UnsafeNativeMethods.SendMessage(target.Handle, CB_SHOWDROPDOWN, 1, 0);
                                        return 1;
                                    }
                                    ForwardKey(keyDown, wParam, lParam);
                                    return 1;
                                case Keys.Tab:
                                    // Ctrl+Tab in any modifier combination goes to the next hook
                                    // untouched. Any other Tab is forwarded to the target, whose
                                    // WndProc raises TabPressed.
                                    if ((Control.ModifierKeys & Keys.Control) != 0)
                                    {
                                        // default handler
                                        return UnsafeNativeMethods.CallNextHookEx(hookHandle, nCode, wParam, lParam);
                                    }
                                    ForwardKey(keyDown, wParam, lParam);
                                    return 1;
                                case Keys.Return:
                                case Keys.Escape:
                                case Keys.End:
                                case Keys.Home:
                                case Keys.Left:
                                case Keys.Up:
                                case Keys.Right:
                                    ForwardKey(keyDown, wParam, lParam);
                                    return 1;
                                case Keys.Back:
                                    // Backspace is sent as WM_CHAR on key-down. The virtual key
                                    // for Backspace has the same value as the backspace character,
                                    // so the edit control deletes a character.
                                    UnsafeNativeMethods.SendMessage(
                                        target.Handle,
                                        keyDown ? WM_CHAR : WM_KEYUP,
                                        wParam, lParam);
                                    return 1;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            // Swallows a key-up or repeat for a key whose press began before the
                            // hook was installed.
                            return 1;
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // Runs on every path, including the early returns above, so a released key
                        // always leaves the set and the re-entry flag is cleared.
                        if (!keyDown)
                        {
                            pressedKeys.Remove(nVirtKey);
                        }
                        processing = false;
                    }
                }
                // default handler
                return UnsafeNativeMethods.CallNextHookEx(hookHandle, nCode, wParam, lParam);
            }
        }

        /// <summary>
        /// Construction options for BrowseControl. UseHook decides whether the keyboard hook is
        /// installed while the control is active.
        /// </summary>
        public class Parameters
        {
            /// <summary>
            /// Shared default with the hook turned off, used by the five-argument constructor.
            /// </summary>
            public static readonly Parameters Default = new Parameters(false);

            private bool useHook;

            public Parameters(bool useHook)
            {
                UseHook = useHook;
            }

            public bool UseHook
            {
                get { return useHook; }
                private set { useHook = value; }
            }
        }

        #endregion

        /// <summary>
        /// Filter entries in the description|pattern form, joined with "|" into one OpenFileDialog
        /// filter in BrowseForFile.
        /// </summary>
        public static readonly string[] FileExtensions;
        private readonly IocServiceProvider serviceProvider;
        private FixedPanel notificationPanel;
        FixedPanel panel;
        HintablePictureBox pictureBox;
        BrowseControlMode mode;
        Parameters parameters;
        PathChoosing pathChoosingHandler;
        Control control;
        FocuslessButton button;
        ToolTip toolTip;
        /// <summary>
        /// title is a placeholder shown while inactive. initialPath is the value treated as
        /// unchanged.
        /// </summary>
        string title, initialPath;
        /// <summary>
        /// handleChanged is set on an Enter key-down while autocomplete is off, and it stops the
        /// following key-up from applying the path.
        /// </summary>
        bool browseable, isActive, handleChanged;
        Pen borderPen;
        /// <summary>
        /// Set when a history item is selected. ApplyPendingChange consumes it after the list
        /// closes.
        /// </summary>
        bool changingPending;

        /// <summary>
        /// Static, so the last folder used in any dialog becomes the fallback start folder for
        /// every instance.
        /// </summary>
        static string lastDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        /// <summary>
        /// FilterIndex counts from 1, so 14 selects the fourteenth and last entry of
        /// FileExtensions, "All Files".
        /// </summary>
        static int lastFilterIndex = 14;

        private static readonly Font buttonFont = new Font("Microsoft Sans Serif", 8.0f);

        static BrowseControl()
        {
            FileExtensions = new string[] {
                    "CSharp Files (*.cs)|*.cs",
                    "VBasic Files (*.vb)|*.vb",
                    "C++ Files (*.c;*.h;*.cpp;*.asm;*.inc;*.idl;*.tli;*.tlh)|*.c;*.h;*.cpp;*.asm;*.inc;*.idl;*.tli;*.tlh",
                    "Web Files (*.aspx;*.asax;*.svc;*.asmx;*.ascx;*.master;*.html;*.htm;*.css)|*.aspx;*.asax;*.svc;*.asmx;*.ascx;*.master;*.html;*.htm;*.css",
                    "Xml Files (*.xml)|*.xml",
                    "XAML Files (*.xaml;*.xoml)|*.xaml;*.xoml",
                    "Javascript Files (*.js)|*.js",
                    "SQL Script Files (*.sql)|*.sql",
                    "Resource Files (*.resx;*.rc;*.res;*.resources;*.rct)|*.resx;*.rc;*.res;*.resources;*.rct",
                    "Project Files (*.csproj;*.vbproj)|*.csproj;*.vbproj",
                    "Solution Files (*.sln)|*.sln",
                    "Config Files (*.config)|*.config",
                    "Text Files (*.txt)|*.txt",
                    "All Files (*.*)|*.*"
                };
        }

        public BrowseControl(IocServiceProvider serviceProvider, BrowseControlMode mode, int unitIndex, bool browsable, PathChoosing pathChoosingHandler)
            : this(serviceProvider, mode, unitIndex, browsable, pathChoosingHandler, Parameters.Default)
        {
        }

        public BrowseControl(IocServiceProvider serviceProvider, BrowseControlMode mode, int unitIndex, bool browsable, PathChoosing pathChoosingHandler, Parameters parameters)
        {
            // The service provider is stored before the checks and is not itself checked.
            // SubscribeColorProvider and RegisterConfigColors call it during InitializeComponent.
            this.serviceProvider = serviceProvider;
            if (pathChoosingHandler == null)
            {
                throw new ArgumentNullException("pathChoosingHandler");
            }
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }
            // Mode and browsability must be set before InitializeComponent, which picks the inner
            // control from them.
            this.mode = mode;
            UnitIndex = unitIndex;
            this.browseable = browsable;
            this.pathChoosingHandler = pathChoosingHandler;
            this.parameters = parameters;
            InitializeComponent();
        }

        public event EventHandler Activated;

        public event OperationFailedHandler OperationFailed;

        public event TabEventHandler TabPressed;

        public Panel NotificationPanel
        {
            get
            {
                return notificationPanel;
            }
        }

        public HintablePictureBox MarkingPicture
        {
            get
            {
                return pictureBox;
            }
        }

        public bool IsChanged
        {
            get
            {
                // A path counts as changed only when it differs from both the initial path and the
                // title placeholder. For example, showing the title while inactive is not a
                // change.
                return ((CurrentPath != initialPath) && (CurrentPath != title));
            }
        }

        public string CurrentPath
        {
            get
            {
                // Leading and trailing spaces are trimmed on read, so the value may differ from
                // the raw control text.
                return (control.Text != null ? control.Text : string.Empty).Trim();
            }
            set
            {
                control.Text = value;
            }
        }

        public string InitialPath
        {
            get
            {
                return initialPath;
            }
            set
            {
                // Setting the value also overwrites whatever is shown, through ResetText.
                initialPath = value;
                ResetText();
            }
        }

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                ResetText();
            }
        }

        public bool IsActive
        {
            get
            {
                return isActive;
            }
            private set
            {
                // Acts only on a real change, so repeated focus events do not reinstall the hook
                // or raise Activated twice.
                if (isActive != value)
                {
                    if (value)
                    {
                        // On activation the placeholder title is replaced by the initial path so
                        // the user edits a real path.
                        if (!string.IsNullOrEmpty(title) && (CurrentPath == title))
                        {
                            CurrentPath = initialPath;
                        }
                        InstallHook();
                        if (Activated != null)
                        {
                            Activated(this, EventArgs.Empty);
                        }
                    }
                    else
                    {
                        // On deactivation an empty or unchanged path goes back to the title, or to
                        // the initial path when there is no title. An edited path stays visible.
                        if (string.IsNullOrEmpty(CurrentPath) || (CurrentPath == initialPath))
                        {
                            ResetText();
                        }
                        RemoveHook();
                    }
                    isActive = value;
                }
            }
        }

        int unitIndex;

        public int UnitIndex
        {
            get
            {
                return unitIndex;
            }
            set
            {
                unitIndex = value;
            }
        }

        #region Methods

        public void SetupTooltip()
        {
            SetupTooltip(string.Empty);
        }

        public void SetupTooltip(string additionalMessage)
        {
            // dispose before
            if (toolTip != null)
            {
                toolTip.Dispose();
                toolTip = null;
            }
            // Only the editable combo box gets a tooltip. The old tooltip is always disposed, so a
            // text box ends up with none.
            if (control is ComboBox)
            {
                toolTip = new ToolTip();
                toolTip.AutomaticDelay = 1000;
                toolTip.AutoPopDelay = 10000;
                toolTip.InitialDelay = 1000;
                toolTip.ReshowDelay = 20;
                string message = "Press Enter to apply new file path.";
                if (!string.IsNullOrEmpty(additionalMessage))
                {
                    message += Environment.NewLine + additionalMessage;
                }
                toolTip.SetToolTip(control, message);
            }
        }

        public void Activate()
        {
            // Focusing the inner control raises its GotFocus, which makes this control active.
            control.Focus();
        }

        public void OpenDialog()
        {
            string path = null;
            switch (mode)
            {
                case BrowseControlMode.BrowseFiles:
                    path = BrowseForFile();
                    break;
                case BrowseControlMode.BrowseFolders:
                    path = BrowseForFolder();
                    break;
            }
            // A cancelled dialog gives null and nothing is reported. A chosen path calls the
            // handler directly rather than queuing it.
            if (!string.IsNullOrEmpty(path))
            {
                OnPathChoosing(path, false);
            }
        }

        #endregion

        protected override void WndProc(ref Message m)
        {
            // WM_SETFOCUS is dropped, so the outer control never handles focus itself. Activate
            // moves focus to the inner control instead.
            if (m.Msg != WM_SETFOCUS)
            {
                base.WndProc(ref m);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Unsubscribes from color changes so the provider does not keep calling into a
            // disposed control.
            SubscribeColorProvider(false);

            if (toolTip != null)
            {
                toolTip.Dispose();
                toolTip = null;
            }
            pictureBox.Image = null;
            // The hook is shared, so an active control removes it when disposed instead of leaving
            // it pointed at a dead target.
            if (isActive)
            {
                RemoveHook();
            }
        }

        /// <summary>
        /// Builds the layout from the outside in: an opaque main panel that draws the border, an
        /// inner panel holding the picture, the path control and the optional button, and a
        /// notification panel docked left on the outer control. The main panel's padding leaves
        /// room for the border drawn around the inner panel.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            this.Dock = DockStyle.Fill;
            this.Padding = new Padding(1);
            FixedPanel mainPanel = new OpaquePanel();
            mainPanel.Dock = DockStyle.Fill;
            mainPanel.Padding = new Padding(1, 4, 1, 2);
            mainPanel.Parent = this;
            mainPanel.Paint += new PaintEventHandler(OnMainPanelPaint);
            panel = new FixedPanel();
            panel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            panel.Dock = DockStyle.Fill;
            panel.Parent = mainPanel;
            panel.SizeChanged += new EventHandler(OnPanelSizeChanged);
            notificationPanel = new FixedPanel();
            notificationPanel.AutoSize = true;
            notificationPanel.Size = this.Size;
            notificationPanel.Dock = DockStyle.Left;
            notificationPanel.Parent = this;
            pictureBox = new HintablePictureBox();
            pictureBox.Location = new Point(0, -2);
            pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
            pictureBox.Visible = false;
            if (browseable)
            {
                panel.BackColor = System.Drawing.SystemColors.Window;
                button = new FocuslessButton();
                button.BackColor = System.Drawing.SystemColors.Window;
                button.Text = "...";
                button.Font = buttonFont;
                button.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
                button.MouseClick += new EventHandler(OnButtonClick);
                PathComboBox comboBox = new PathComboBox(this);
                comboBox.FlatStyle = FlatStyle.System;
                comboBox.MaxDropDownItems = 26;
                comboBox.DropDownStyle = ComboBoxStyle.DropDown;
                comboBox.AllowDrop = true;
                comboBox.DragEnter += new DragEventHandler(dragEnter);
                comboBox.DragDrop += new DragEventHandler(dragDrop);
                comboBox.KeyUp += new KeyEventHandler(OnEditableKeyUp);
                comboBox.KeyDown += new KeyEventHandler(OnEditableKeyDown);
                comboBox.DropDown += new EventHandler(OnComboDropDown);
                comboBox.DropDownClosed += new EventHandler(OnComboDropDownClosed);
                comboBox.SelectedIndexChanged += new EventHandler(comboBox_SelectedIndexChanged);
                control = comboBox;
            }
            else
            {
                panel.BackColor = System.Drawing.SystemColors.Control;
                TextBox textBox = new PathTextBox(this);
                textBox.Height += 3;
                textBox.TextAlign = HorizontalAlignment.Left;
                textBox.ReadOnly = true;
                textBox.HideSelection = false;
                control = textBox;
            }
            control.GotFocus += new EventHandler(OnControlGotFocus);
            control.LostFocus += new EventHandler(OnControlLostFocus);
            this.Size = new Size(100, control.Height + 2);
            pictureBox.Parent = panel;
            control.Parent = panel;
            if (button != null)
                button.Parent = panel;
            borderPen = System.Drawing.SystemPens.ControlDark;
            SubscribeColorProvider(true);
            RegisterConfigColors();
            UpdateLayout();
            ResumeLayout(true);
        }

        /// <summary>
        /// Clears the whole opaque panel, then draws a one-pixel border just outside the inner
        /// panel.
        /// </summary>
        private void OnMainPanelPaint(object sender, PaintEventArgs e)
        {
            e.Graphics.Clear(this.BackColor);
            e.Graphics.DrawRectangle(borderPen, panel.Left - 1, panel.Top - 1, panel.Width + 1, panel.Height + 1);
        }

        private void OnPanelSizeChanged(object sender, EventArgs e)
        {
            UpdateLayout();
        }

        /// <summary>
        /// Positions the optional picture, the path control and the optional button inside the
        /// panel. It runs again whenever the panel is resized.
        /// </summary>
        private void UpdateLayout()
        {
            int picturePictureWidth = 0;
            if (pictureBox.Visible)
            {
                // When the picture is visible it takes the image width plus one pixel, for example
                // 17 for a 16-pixel image. The image must be set whenever the picture box is
                // visible.
                picturePictureWidth = (pictureBox.Image.Width * 16 / 16 + 1);
                pictureBox.Size = new Size(picturePictureWidth, panel.Height + 4);
            }
            int textHorizontalOffset = ((control is TextBox) ? 2 : 0);
            control.Location = new Point(picturePictureWidth - textHorizontalOffset - 1, -2);
            // The button reserves a square as wide as the panel is high. Example: a 200x20 panel
            // with no picture puts the combo box at (-1, -2) with size 182x22.
            control.Size = new Size(panel.Width - ((button != null) ? panel.Height : 0) - control.Left + textHorizontalOffset + 1, (panel.Height + 2));
            if (button != null)
            {
                // Continuing the example, the button goes to (176, -4) with size 29x28,
                // overlapping the control's right end by five pixels.
                button.Location = new Point(control.Left + control.Width - 5, -4);
                button.Size = new Size(panel.Height + 9, panel.Height + 8);
            }
        }

        private void SubscribeColorProvider(bool subscribe)
        {
            // Color handling is optional: without a ColorProvider the control keeps the system
            // colors set in InitializeComponent.
            if (serviceProvider.CanResolve(typeof(ColorProvider)))
            {
                ColorProvider provider = serviceProvider.Resolve<ColorProvider>();
                if (subscribe)
                {
                    provider.Changed += ColorProvider_Changed;
                }
                else
                {
                    provider.Changed -= ColorProvider_Changed;
                }
            }
        }

        private void RegisterConfigColors()
        {
            if (serviceProvider.CanResolve(typeof(ColorProvider)))
            {
                ColorProvider provider = serviceProvider.Resolve<ColorProvider>();
                pictureBox.BackColor = provider.GetColor(ColorIndex.EditorBackground);
                // Replaces the default border pen with the configured one. Invalidate then redraws
                // the border and background.
                borderPen = provider.GetPen(ColorIndex.ControlBorder);
                BackColor = provider.GetColor(ColorIndex.MainBackground);
                control.BackColor = provider.GetColor(ColorIndex.EditorBackground);
                control.ForeColor = provider.GetColor(ColorIndex.EditorForeground);
                Invalidate();
            }
        }

        private void ColorProvider_Changed(object sender, EventArgs e)
        {
            RegisterConfigColors();
        }

        private string BrowseForFile()
        {
            // current index
            int filterIndex = lastFilterIndex;
            // make dialog
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                // Starts in the folder derived from the current text, or in the last used folder.
                dialog.InitialDirectory = GetInitialDirectory();
                dialog.Title = "Open File";
                dialog.Filter = string.Join("|", FileExtensions);
                dialog.FilterIndex = filterIndex;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    string directory = Path.GetDirectoryName(dialog.FileName);
                    if (!string.IsNullOrEmpty(directory))
                    {
                        // Only a successful choice updates the shared directory and filter index.
                        lastDirectory = directory;
                    }
                    lastFilterIndex = dialog.FilterIndex;
                    return dialog.FileName;
                }
            }
            return null;
        }

        private string BrowseForFolder()
        {
            // make dialog
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = GetInitialDirectory();
                dialog.Description = "Select folder for comparison";
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // An empty selection keeps the previous lastDirectory but is still returned.
                    // OpenDialog then ignores it.
                    if (!string.IsNullOrEmpty(dialog.SelectedPath))
                    {
                        lastDirectory = dialog.SelectedPath;
                    }
                    return dialog.SelectedPath;
                }
            }
            return null;
        }

        private void OnButtonClick(object sender, EventArgs e)
        {
            OpenDialog();
        }

        private void dragDrop(object sender, DragEventArgs e)
        {
            PathComboBox owner = sender as PathComboBox;
            DataObject data = e.Data as DataObject;
            // Takes the first dropped file. dragEnter only allows drops of exactly one file, so
            // this is that file.
            if ((owner != null) && (data != null) && data.ContainsFileDropList() && (data.GetFileDropList().Count > 0))
            {
                owner.Text = data.GetFileDropList()[0];
                // The dropped path is only placed in the box and focused. It is not passed to the
                // handler here.
                Activate();
            }
        }

        private void dragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
            DataObject data = e.Data as DataObject;
            // Any drop other than a single file shows no-drop, which also keeps DragDrop from
            // firing for it.
            if ((data != null) && (data.ContainsFileDropList() && (data.GetFileDropList().Count == 1)))
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        private void OnControlGotFocus(object sender, EventArgs e)
        {
            IsActive = true;
        }

        private void OnControlLostFocus(object sender, EventArgs e)
        {
            IsActive = false;
        }

        private void OnEditableKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is PathComboBox)
            {
                Keys key = e.KeyCode;
                switch (key)
                {
                    case Keys.Return:
                        // Enter while autocomplete is off means the history list is open.
                        // handleChanged makes the following key-up skip applying, because closing
                        // the list handles the choice.
                        if ((sender as PathComboBox).IsAutoCompleteDisabled)
                        {
                            handleChanged = true;
                        }
                        break;
                    case Keys.Escape:
                        // Escape restores the initial path, unless there is none or the text
                        // already equals it.
                        if (!string.IsNullOrEmpty(initialPath) && (CurrentPath != initialPath))
                        {
                            // restore to initial state
                            CurrentPath = initialPath;
                        }
                        break;
                }
            }
        }

        private void OnEditableKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Enter applies the trimmed current path through a queued handler call. Blank text
                // is ignored.
                if (!handleChanged && e.KeyCode == Keys.Return)
                {
                    e.Handled = true;
                    if (PathHelper.TrimPath(CurrentPath).Length > 0)
                    {
                        OnPathChoosing(CurrentPath, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrown from OnOperationFailed when no handler marks it handled. The finally
                // block still clears handleChanged.
                OnOperationFailed(ex);
            }
            finally
            {
                handleChanged = false;
            }
        }

        private void ApplyPendingChange()
        {
            if (changingPending)
            {
                try
                {
                    if (PathHelper.TrimPath(CurrentPath).Length > 0)
                    {
                        // A history pick equal to the initial path is not reported again.
                        if (!PathHelper.PathsAreEqual(CurrentPath, InitialPath))
                        {
                            OnPathChoosing(CurrentPath, true);
                        }
                    }
                }
                catch (Exception r)
                {
                    OnOperationFailed(r);
                }
                finally
                {
                    changingPending = false;
                }
            }
        }

        private void OnComboDropDownClosed(object sender, EventArgs e)
        {
            PathComboBox comboBox = control as PathComboBox;
            if (comboBox != null)
            {
                // When the list was closed with Enter, the chosen item is already in the text, so
                // it is applied immediately.
                if (comboBox.SelectedByEnter)
                {
                    ApplyPendingChange();
                }
                else
                {
                    // Clears the flag, then queues a call so that a selection change raised after
                    // the close can set it again before the call runs. Otherwise the queued call
                    // does nothing.
                    changingPending = false;
                    BeginInvoke((MethodInvoker)ApplyPendingChange);
                }
            }
        }

        private void comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            PathComboBox owner = control as PathComboBox;
            // A selection index of -1, as when the list is cleared or text is typed, does not mark
            // a pending change.
            if ((owner != null) && (owner.SelectedIndex >= 0))
            {
                changingPending = true;
            }
        }

        private void OnComboDropDown(object sender, EventArgs e)
        {
            // load history into combobox
            PathComboBox comboBox = sender as PathComboBox;
            // Loads this unit's file or folder history, chosen by mode. If loading fails and the
            // failure is handled, the list stays null and the dropdown ends up empty.
            string[] list = null;
            try
            {
                if (mode == BrowseControlMode.BrowseFiles)
                {
                    list = PathHistoryStore.GetFiles(UnitIndex).List;
                }
                else if (mode == BrowseControlMode.BrowseFolders)
                {
                    list = PathHistoryStore.GetFolders(UnitIndex).List;
                }
            }
            catch (Exception exc)
            {
                OnOperationFailed(exc);
            }
            // BeginUpdate and EndUpdate keep the list from redrawing for each item while it is
            // rebuilt.
            comboBox.BeginUpdate();
            comboBox.Items.Clear();
            if (list != null)
            {
                comboBox.Items.AddRange(list);
            }
            comboBox.EndUpdate();
        }

        private void OnOperationFailed(Exception exc)
        {
            OperationFailedEventArgs e = new OperationFailedEventArgs(exc);
            if (OperationFailed != null)
            {
                OperationFailed(this, e);
            }
            // Handlers can mark the failure handled. Otherwise the exception is thrown again to
            // the caller.
            if (!e.Handled)
            {
                throw exc;
            }
        }

        private void OnTabPressed(TabEventArgs e)
        {
            if (TabPressed != null)
            {
                TabPressed(this, e);
            }
        }

        private void OnPathChoosing(string path, bool sync)
        {
            // The true branch queues the handler through SafeInvoker.BeginInvoke and returns
            // before it runs. The false branch, used by OpenDialog, calls the handler directly.
            if (sync)
            {
                SafeInvoker.BeginInvoke(pathChoosingHandler, new object[] { this, path });
            }
            else
            {
                pathChoosingHandler(this, path);
            }
        }

        private void ResetText()
        {
            // The title placeholder wins over the initial path whenever it is non-empty.
            if (!string.IsNullOrEmpty(title))
            {
                CurrentPath = title;
            }
            else
            {
                CurrentPath = initialPath;
            }
        }

        private string GetInitialDirectory()
        {
            // Prefers the typed text and falls back to the initial path. Surrounding spaces and
            // double quotes are stripped after PathHelper.TrimPath.
            string path = string.IsNullOrEmpty(CurrentPath) ? initialPath : CurrentPath;
            if (path == null)
            {
                path = string.Empty;
            }
            path = PathHelper.TrimPath(path.Trim()).Trim(new char[] { '"' });
            if (path.Length == 0)
            {
                return lastDirectory;
            }
            // An existing folder is used as is. Otherwise the parent part is used, so a file path
            // such as C:\src\a.cs gives C:\src. A path with no parent falls back to lastDirectory.
            if (Directory.Exists(path))
            {
                return path;
            }
            path = Path.GetDirectoryName(path);
            return !string.IsNullOrEmpty(path) ? path : lastDirectory;
        }

        // set keyboard shortcuts hook
        private void InstallHook()
        {
            // The hook always targets the inner control, the one that receives the keys.
            if (parameters.UseHook)
            {
                KeyboardHook.Instance.Install(control);
            }
        }
        // dispose keyboard shortcuts hook
        private void RemoveHook()
        {
            // The hook is shared, so uninstalling here removes it whichever control installed it
            // last.
            if (parameters.UseHook)
            {
                KeyboardHook.Instance.Uninstall();
            }
        }
    }

    #endregion
}
