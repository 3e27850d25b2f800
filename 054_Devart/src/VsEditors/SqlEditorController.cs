/*
 * Maps a fixed set of keyboard shortcuts in the SQL editor window to numeric command IDs. It also
 * reports the editor type GUID and the command UI GUID the host uses for that window.
 * TranslateAccelerator inspects key-down and key-up messages and reads the live modifier state
 * through GetAsyncKeyState. It claims the message when a key and exact modifier combination match.
 */
using System;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Vs;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;

namespace VsEditors
{
    internal sealed class SqlEditorController : IEditorController
    {
        public Guid GetEditorTypeGuid(IDocumentWindow window) => EditorGuids.EditorTypeGuid;

        /// <summary>
        /// The command UI context is the standard text editor factory GUID, not the editor's own
        /// type GUID.
        /// </summary>
        public Guid GetCmdUIGuid(IDocumentWindow window) => VSConstants.GUID_TextEditorFactory;

        public bool TranslateAccelerator(IDocumentWindow window, MSG msg, out Guid commandGroup, out uint commandId)
        {
            // Both outputs start empty, so an unmatched key returns false with Guid.Empty and 0.
            commandGroup = Guid.Empty;
            commandId = 0U;
            // 256 and 260 are WM_KEYDOWN and WM_SYSKEYDOWN, and 257 and 261 are WM_KEYUP and
            // WM_SYSKEYUP.
            if (msg.message == 256U || msg.message == 260U || msg.message == 257U || msg.message == 261U)
            {
                // wParam carries the bare virtual key code, so modifiers are checked separately
                // below.
                Keys wParam = (Keys)(int)(IntPtr)msg.wParam;
                // Each branch demands an exact modifier set. For example, Ctrl+R needs Ctrl down
                // with Shift and Alt up, so Ctrl+Shift+R matches nothing and returns false.
                if (wParam == Keys.R)
                {
                    if (this.IsControlPressed() && !this.IsShiftPressed() && !this.IsAltPressed())
                        commandId = 48U;
                }
                else if (wParam == Keys.P)
                {
                    if (this.IsControlPressed() && this.IsShiftPressed() && !this.IsAltPressed())
                        commandId = 50U;
                }
                else if (wParam == Keys.H)
                {
                    if (this.IsControlPressed() && !this.IsShiftPressed() && this.IsAltPressed())
                        commandId = 53U;
                }
                else if (wParam == Keys.Up)
                {
                    if (this.IsControlPressed() && this.IsShiftPressed() && !this.IsAltPressed())
                        commandId = 51U;
                }
                else if (wParam == Keys.Down)
                {
                    if (this.IsControlPressed() && this.IsShiftPressed() && !this.IsAltPressed())
                        commandId = 52U;
                }
                else if (wParam == Keys.Delete)
                {
                    if (this.IsControlPressed() && this.IsShiftPressed() && !this.IsAltPressed())
                        commandId = 33U;
                }
                else if (wParam == Keys.Return && this.IsControlPressed() && (!this.IsShiftPressed() && !this.IsAltPressed()))
                    commandId = 394U;
                // A matched key-up also returns true, but with commandGroup left as Guid.Empty.
                // Example: pressing Ctrl+Shift+Up yields CommandSetGuid and 51. Releasing it
                // yields Guid.Empty and 51.
                if ((int)commandId != 0)
                {
                    if (msg.message == 256U || msg.message == 260U)
                        commandGroup = EditorGuids.CommandSetGuid;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks the generic, left and right virtual key codes for Alt (18, 164, 165). Ctrl uses
        /// 17, 162, 163 and Shift uses 16, 160, 161.
        /// </summary>
        private bool IsAltPressed() => this.IsKeyPressed(18) || this.IsKeyPressed(164) || this.IsKeyPressed(165);

        private bool IsControlPressed() => this.IsKeyPressed(17) || this.IsKeyPressed(162) || this.IsKeyPressed(163);

        private bool IsShiftPressed() => this.IsKeyPressed(16) || this.IsKeyPressed(160) || this.IsKeyPressed(161);

        /// <summary>
        /// The high bit (0x8000) of GetAsyncKeyState is set when the key is down at the moment of
        /// the call. This is the live state, not the state recorded in the message.
        /// </summary>
        private bool IsKeyPressed(int virtualKey) => ((int)UnsafeNativeMethods.GetAsyncKeyState(virtualKey) & 32768) != 0;
    }
}
