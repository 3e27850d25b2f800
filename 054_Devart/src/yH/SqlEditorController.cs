/*
 * Turns a fixed set of key chords in the SQL editor window into command ids of
 * EditorGuids.CommandSet. Modifier state is read live through GetAsyncKeyState, not taken from the
 * message. The class also reports EditorGuids.EditorType as the editor type and the standard text
 * editor GUID for command UI.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Vs;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;

namespace yH {
    internal sealed class SqlEditorController : IEditorController {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        private bool IsAltPressed() {
            // Checks the generic, left and right Alt virtual keys (VK_MENU, VK_LMENU, VK_RMENU).
            // Any one being down counts.
            return IsKeyDown(18) || IsKeyDown(164) || IsKeyDown(165);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        private bool IsControlPressed() {
            // Checks the generic, left and right Control virtual keys (VK_CONTROL, VK_LCONTROL,
            // VK_RCONTROL).
            return IsKeyDown(17) || IsKeyDown(162) || IsKeyDown(163);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        private bool IsShiftPressed() {
            // Checks the generic, left and right Shift virtual keys (VK_SHIFT, VK_LSHIFT,
            // VK_RSHIFT).
            return IsKeyDown(16) || IsKeyDown(160) || IsKeyDown(161);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsKeyDown(int virtualKey) {
            // The high bit shows the key is down at the moment of this call, not when the message
            // was queued.
            return ((Devart.Common.UnsafeNativeMethods.GetAsyncKeyState(virtualKey) & 0x8000) != 0);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public System.Guid GetEditorTypeGuid(IDocumentWindow window) {
            return EditorGuids.EditorType;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public System.Guid GetCmdUIGuid(IDocumentWindow window) {
            return VSConstants.GUID_TextEditorFactory;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool TranslateAccelerator(IDocumentWindow window, MSG msg, out System.Guid commandGroup, out uint commandId) {
            commandGroup = System.Guid.Empty;
            commandId = 0;
            // Handles only WM_KEYDOWN, WM_SYSKEYDOWN, WM_KEYUP and WM_SYSKEYUP. For these
            // messages, wParam holds the virtual key code.
            if ((msg.message == 0x100) || (msg.message == 260) || (msg.message == 0x101) || (msg.message == 0x105)) {
                Keys key = (Keys) ((int) msg.wParam);
                if (key == Keys.R) {
                    // Modifiers must match exactly. Ctrl+R maps to 48, but Ctrl+Shift+R or
                    // Ctrl+Alt+R maps to nothing.
                    if (IsControlPressed() && (!IsShiftPressed() && !IsAltPressed())) {
                        commandId = 48;
                    }
                } else if (key == Keys.P) {
                    if (IsControlPressed() && (IsShiftPressed() && !IsAltPressed())) {
                        commandId = 50;
                    }
                } else if (key == Keys.H) {
                    if (IsControlPressed() && (!IsShiftPressed() && IsAltPressed())) {
                        commandId = 53;
                    }
                } else if (key == Keys.Up) {
                    if (IsControlPressed() && (IsShiftPressed() && !IsAltPressed())) {
                        commandId = 51;
                    }
                } else if (key == Keys.Down) {
                    if (IsControlPressed() && (IsShiftPressed() && !IsAltPressed())) {
                        commandId = 52;
                    }
                } else if (key == Keys.Delete) {
                    if (IsControlPressed() && (IsShiftPressed() && !IsAltPressed())) {
                        commandId = 33;
                    }
                } else if ((key == Keys.Return) && (IsControlPressed() && (!IsShiftPressed() && !IsAltPressed()))) {
                    commandId = 394;
                }
                // Both key-down and key-up of a matched chord return true. Only a down message
                // sets the command group. For example, Ctrl+Shift+Up on WM_KEYDOWN gives
                // CommandSet with id 51, and on WM_KEYUP gives Guid.Empty with id 51.
                if (commandId != 0) {
                    if (((msg.message == 0x100) || (msg.message == 260))) {
                        commandGroup = EditorGuids.CommandSet;
                    }
                    return true;
                }
            }
            // Unmatched keys and other messages return false, with an empty group and id 0.
            return false;
        }
    }
}
