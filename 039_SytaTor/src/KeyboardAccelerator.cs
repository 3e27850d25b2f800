/*
 * Maps keyboard messages in an editor window to command IDs in the editor's command set, through
 * the Devart.Shell IEditorController interface. TranslateAccelerator takes the key from the
 * message's wParam and reads the modifier keys live with GetAsyncKeyState, not from the message.
 * It then matches one fixed key-plus-modifier chord for each key. The class holds no state, so its
 * methods can be called in any order.
 */
using System;
using System.Windows.Forms;

using Microsoft.VisualStudio.OLE.Interop;

using Devart.Common;
using Devart.Shell;
using Devart.Shell.Vs;

internal sealed class KeyboardAccelerator : IEditorController
{
    /// <summary>
    /// Win32 message codes for key press and key release, in both the normal and the system
    /// (Alt-related) forms.
    /// </summary>
    const uint WM_KEYDOWN = 0x0100;
    const uint WM_KEYUP = 0x0101;
    const uint WM_SYSKEYDOWN = 0x0104;
    const uint WM_SYSKEYUP = 0x0105;

    /// <summary>
    /// Command IDs within EditorGuids.CommandSetGuid that TranslateAccelerator can report. A cmdId
    /// of zero means no match, so none of these may be zero.
    /// </summary>
    const uint cmdidMarkupRemove = 33;
    const uint cmdidRunQuery = 48;
    const uint cmdidPrepareOrParse = 50;
    const uint cmdidPrevQuery = 51;
    const uint cmdidNextQuery = 52;
    const uint cmdidRunHereQuery = 53;

    /// <summary>
    /// Each modifier check tests the generic virtual-key code and its left and right variants, so
    /// either physical key counts.
    /// </summary>
    bool IsAltKeyDown
    {
        get
        {
            return IsKeyDown(18) || IsKeyDown(164) || IsKeyDown(165);
        }
    }
    bool IsCtrlKeyDown
    {
        get
        {
            return IsKeyDown(17) || IsKeyDown(162) || IsKeyDown(163);
        }
    }
    bool IsShiftKeyDown
    {
        get
        {
            return IsKeyDown(16) || IsKeyDown(160) || IsKeyDown(161);
        }
    }

    /// <summary>
    /// Reads the key's state at the time of the call, not when the message was queued. The high bit
    /// of the returned value is set while the key is held down.
    /// </summary>
    bool IsKeyDown(int key)
    {
        int num = UnsafeNativeMethods.GetAsyncKeyState(key);
        return ((num & 0x8000) != 0);
    }

    #region IEditorController Members
    public Guid GetEditorTypeGuid(Devart.Shell.IDocumentWindow documentWindow)
    {
        return EditorGuids.EditorTypeGuid;
    }
    public Guid GetCmdUIGuid(Devart.Shell.IDocumentWindow documentWindow)
    {
        return Microsoft.VisualStudio.VSConstants.GUID_TextEditorFactory;
    }
    public bool TranslateAccelerator(Devart.Shell.IDocumentWindow documentWindow,
        MSG m, out Guid cmdSetId, out uint cmdId)
    {
        cmdSetId = Guid.Empty;
        cmdId = 0;
        // Press and release messages are both matched, so a chord is consumed on key-up too. Any
        // other message falls through to false, with both outputs left at their empty defaults.
        if(m.message == WM_KEYDOWN
            || m.message == WM_SYSKEYDOWN
            || m.message == WM_KEYUP
            || m.message == WM_SYSKEYUP)
        {
            // For key messages, wParam carries the virtual-key code. Each key accepts exactly one
            // modifier combination: for example, Ctrl+Shift+P yields cmdidPrepareOrParse, while
            // Ctrl+P or Ctrl+Alt+Shift+P leaves cmdId at 0.
            Keys keys = (Keys)(int)m.wParam;
            if(keys == Keys.R)
            {
                if(IsCtrlKeyDown && !IsShiftKeyDown && !IsAltKeyDown)
                    cmdId = cmdidRunQuery;
            }
            else if(keys == Keys.P)
            {
                if(IsCtrlKeyDown && IsShiftKeyDown && !IsAltKeyDown)
                    cmdId = cmdidPrepareOrParse;
            }
            else if(keys == Keys.H)
            {
                if(IsCtrlKeyDown && !IsShiftKeyDown && IsAltKeyDown)
                    cmdId = cmdidRunHereQuery;
            }
            else if(keys == Keys.Up)
            {
                if(IsCtrlKeyDown && IsShiftKeyDown && !IsAltKeyDown)
                    cmdId = cmdidPrevQuery;
            }
            else if(keys == Keys.Down)
            {
                if(IsCtrlKeyDown && IsShiftKeyDown && !IsAltKeyDown)
                    cmdId = cmdidNextQuery;
            }
            else if(keys == Keys.Delete)
            {
                if(IsCtrlKeyDown && IsShiftKeyDown && !IsAltKeyDown)
                    cmdId = cmdidMarkupRemove;
            }
            else if(keys == Keys.Enter)
            {
                if(IsCtrlKeyDown && !IsShiftKeyDown && !IsAltKeyDown)
                    cmdId = 394;
            }

            // Only a press fills cmdSetId. A release of the same chord still returns true, but
            // with Guid.Empty as the command set.
            if(cmdId != 0)
            {
                if(m.message == WM_KEYDOWN 
                    || m.message == WM_SYSKEYDOWN)
                    cmdSetId = EditorGuids.CommandSetGuid;
                return true;
            }
        }
        return false;
    }
    #endregion
}
