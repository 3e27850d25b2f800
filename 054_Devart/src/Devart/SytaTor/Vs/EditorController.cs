/*
 * Maps a few keyboard shortcuts in the editor window to command ids, reading modifier state from
 * the keyboard at the moment of the message, and supplies the editor type and command UI GUIDs.
 */
using Devart.Common;
using Devart.Shell.Vs;
using VsEditors;
using System;
using System.Windows.Forms;
using Devart.Shell;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;

namespace Devart.SytaTor.Vs {

	internal sealed class EditorController : IEditorController {
		
		/// <summary>
		/// 18, 164 and 165 are the Win32 virtual keys for Alt, left Alt and right Alt; the Control
		/// and Shift helpers below check the same three variants.
		/// </summary>
		private bool IsAltPressed() {
			return IsKeyDown(18) || IsKeyDown(164) || IsKeyDown(165);
		}
		
		private bool IsControlPressed() {
			return IsKeyDown(17) || IsKeyDown(162) || IsKeyDown(163);
		}
		
		private bool IsShiftPressed() {
			return IsKeyDown(16) || IsKeyDown(160) || IsKeyDown(161);
		}
		
		private bool IsKeyDown(int virtualKey) {
			// GetAsyncKeyState sets the sign bit while the key is down, and masking with
			// short.MinValue tests that bit.
			return (UnsafeNativeMethods.GetAsyncKeyState(virtualKey) & short.MinValue) != 0;
		}
		
		public Guid GetEditorTypeGuid(IDocumentWindow documentWindow) {
			return EditorGuids.EditorTypeGuid;
		}
		
		public Guid GetCmdUIGuid(IDocumentWindow documentWindow) {
			return VSConstants.GUID_TextEditorFactory;
		}
		
		public bool TranslateAccelerator(IDocumentWindow documentWindow, MSG m, out Guid cmdSetId, out uint cmdId) {
			cmdSetId = Guid.Empty;
			cmdId = 0u;
			// Handles WM_KEYDOWN (256), WM_SYSKEYDOWN (260) and their key-up forms (257, 261).
			if ((m.message == 256u || m.message == 260u) || (m.message == 257u || m.message == 261u)) {
				Keys keys = (Keys)(int)m.wParam;
				if (keys == Keys.R) {
					// Modifiers must match exactly: Ctrl+R yields 48, but Ctrl+Shift+R yields
					// nothing.
					if (this.IsControlPressed() && !IsShiftPressed() && !IsAltPressed()) {
						cmdId = 48u;
					}
				} else if (keys == Keys.P) {
					if (this.IsControlPressed() && IsShiftPressed() && !IsAltPressed()) {
						cmdId = 50u;
					}
				} else if (keys == Keys.H) {
					if (this.IsControlPressed() && !IsShiftPressed() && IsAltPressed()) {
						cmdId = 53u;
					}
				} else if (keys == Keys.Up) {
					if (this.IsControlPressed() && IsShiftPressed() && !IsAltPressed()) {
						cmdId = 51u;
					}
				} else if (keys == Keys.Down) {
					if (this.IsControlPressed() && IsShiftPressed() && !IsAltPressed()) {
						cmdId = 52u;
					}
				} else if (keys == Keys.Delete) {
					if (this.IsControlPressed() && IsShiftPressed() && !IsAltPressed()) {
						cmdId = 33u;
					}
				} else if (keys == Keys.Return) {
					if (this.IsControlPressed() && !IsShiftPressed() && !IsAltPressed()) {
						cmdId = 394u;
					}
				}
				if (cmdId != 0u) {
					// Only key-down messages get the command set; a matching key-up still returns
					// true, but with Guid.Empty.
					if (m.message == 256u || m.message == 260u) {
						cmdSetId = EditorGuids.CommandSetGuid;
					}
					return true;
				}
			}
			return false;
		}
	}
}
