/*
 * Sits in a text view's command chain: the constructor adds it to the view, Dispose removes it,
 * and any call it does not finish goes on to the next target the view returned. Each Exec and each
 * single-command QueryStatus goes first to the shared command service, with the editor pane as
 * primary target. Only if that does not return 0 are the special cases tried: a right-button menu,
 * Return and a clipboard-reading command in one standard group, and debugger-related IDs in
 * another. SetDebugDocument supplies the debug document and the active flag, which decide the
 * state reported for those IDs.
 */
using Devart.Shell;
using Devart.Shell.Vs;
using Devart.Shell.Debugger;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

internal sealed class EditorCommandFilter : IOleCommandTarget, IDisposable
{
    private VsCoreEditorPane editorPane;

    private IVsTextView textView;

    /// <summary>
    /// Returned by AddCommandFilter; every call this filter does not complete is passed here.
    /// </summary>
    private IOleCommandTarget nextCommandTarget;

    private IDebugDocument debugDocument;

    /// <summary>
    /// Fixed at construction and consulted only for command 0x177 in QueryStatus.
    /// </summary>
    private bool debuggingDisabled;

    /// <summary>
    /// Stays false until SetDebugDocument passes true.
    /// </summary>
    private bool debuggingActive;

    private TextEditorType editorType;

    /// <summary>
    /// The shared command service, cast once so Exec and QueryStatus can pass the extra target
    /// parameters.
    /// </summary>
    private IVsCommandService commandService;

    internal EditorCommandFilter(VsCoreEditorPane editorPane, IVsTextView textView, bool debuggingDisabled, TextEditorType editorType)
    {
        this.textView = textView;
        // The view can route commands here as soon as this call returns, before the remaining
        // fields are assigned.
        this.textView.AddCommandFilter(this, out this.nextCommandTarget);
        this.debuggingDisabled = debuggingDisabled;
        this.editorPane = editorPane;
        this.editorType = editorType;
        this.commandService = (IVsCommandService)ServiceManager.Commands;
    }

    public void SetDebugDocument(IDebugDocument document, bool active)
    {
        this.debugDocument = document;
        this.debuggingActive = active;
    }

    public void Dispose()
    {
        // Clearing textView makes a second Dispose do nothing.
        if (this.textView != null)
        {
            this.textView.RemoveCommandFilter(this);
            this.textView = null;
        }
    }

    public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
    {
        // A return of 0 means the service handled the command and nothing else runs. Any error
        // code, including the one for an unknown command, lets the checks below and the next
        // target have a turn.
        if (this.commandService.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut, this.editorPane, null) == 0)
        {
            return 0;
        }
        if (pguidCmdGroup == VsMenus.guidStandardCommandSet2K)
        {
            // Command 0x66 carries two coordinates in pvaIn, each read as an int or a short and
            // narrowed to short. The pane first gets a right-button-down event, and only if it
            // does not handle it is a menu shown. That menu is the pane's PopupMenuBar if set,
            // otherwise the shell context menu when UseDefaultPopupMenu is true. This ID always
            // returns 0 and is never forwarded.
            if (nCmdID == 0x66)
            {
                POINTS[] pointsArray = new POINTS[1];
                object[] objectsForNativeVariants = Marshal.GetObjectsForNativeVariants(pvaIn, 2);
                pointsArray[0].x = (objectsForNativeVariants[0] is int) ? ((short)((int)objectsForNativeVariants[0])) : ((short)objectsForNativeVariants[0]);
                pointsArray[0].y = (objectsForNativeVariants[1] is int) ? ((short)((int)objectsForNativeVariants[1])) : ((short)objectsForNativeVariants[1]);
                if (!this.editorPane.OnMouseAction(new TextMouseEventArgs(TextMouseAction.MouseRightButtonDown, MouseButtons.Right, false, pointsArray[0].x, pointsArray[0].y)))
                {
                    this.textView.UpdateCompletionStatus(null, 0);
                    ICommandBar property = this.editorPane.GetProperty("PopupMenuBar") as ICommandBar;
                    bool flag = (bool)this.editorPane.GetProperty("UseDefaultPopupMenu");
                    if (property != null)
                    {
                        property.ShowPopup(new System.Drawing.Point(pointsArray[0].x, pointsArray[0].y), this.editorPane);
                    }
                    else if (flag)
                    {
                        Guid guidRoot = VsMenus.guidSHLMainMenu;
                        ((IVsUIShell)((IVsServiceProvider)ServiceManager.Globals[CommandSet.cn]).GetService(typeof(SVsUIShell))).ShowContextMenu(0, ref guidRoot, 0x2081, pointsArray, null);
                    }
                }
                return 0;
            }
            // Return is offered to the pane; if the pane does not handle it, control falls through
            // to the next target at the end.
            if (nCmdID == 3)
            {
                if (this.editorPane.OnKeyAction(Keys.Return, false))
                {
                    return 0;
                }
            }
            else if (nCmdID == 60)
            {
                // Clipboard text is captured before the next target runs, and any clipboard error
                // leaves it null. After the next target succeeds, a non-empty captured text is
                // passed to the pane's e; the next target's result is returned either way.
                string text = null;
                try
                {
                    text = Clipboard.GetData(DataFormats.StringFormat) as string;
                }
                catch
                {
                }
                int num = this.nextCommandTarget.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
                if (num == 0)
                {
                    if (!string.IsNullOrEmpty(text))
                    {
                        this.editorPane.e(text);
                    }
                }
                return num;
            }
        }
        else if (((pguidCmdGroup == VsMenus.guidStandardCommandSet97) && ((nCmdID == 0x3a7) || (nCmdID == 0x3a8))) && ((this.debugDocument is ICommandTarget) || ((this.debugDocument != null) && (this.debugDocument.Window != null))))
        {
            // For 0x3a7 and 0x3a8 with a usable debug document, the active view's control is the
            // primary target and the document the secondary. The command service's result is
            // returned directly, so these IDs never reach the next target even when that result is
            // an error.
            ICommandTarget secondaryTarget = this.debugDocument as ICommandTarget;
            ICommandTarget commandTarget = null;
            if ((this.debugDocument != null) && (this.debugDocument.Window != null))
            {
                commandTarget = this.debugDocument.Window.ActiveView.Control as ICommandTarget;
            }
            return ((IVsCommandService)ServiceManager.Commands).Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut, commandTarget, secondaryTarget);
        }
        return this.nextCommandTarget.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
    }

    public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
    {
        // A multi-command query skips the service and every case below and goes straight to the
        // next target.
        if ((cCmds == 1) && (this.commandService.QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText, this.editorPane, null) == 0))
        {
            return 0;
        }
        if (cCmds == 1)
        {
            if (pguidCmdGroup == VsMenus.guidStandardCommandSet97)
            {
                // 0x177 gets 0x11 when debugging is disabled, there is no document, or debugging
                // is inactive, and 1 when the document is not Debuggable. Otherwise 0 is returned
                // with cmdf left as the caller passed it.
                if (prgCmds[0].cmdID == 0x177)
                {
                    if ((this.debuggingDisabled || (this.debugDocument == null)) || !this.debuggingActive)
                    {
                        prgCmds[0].cmdf = 0x11;
                        return 0;
                    }
                    if (!this.debugDocument.Debuggable)
                    {
                        prgCmds[0].cmdf = 1;
                        return 0;
                    }
                    return 0;
                }
                // 0xfb, 0xfc and 0xfe are always answered here: 0x11 when debugging is inactive,
                // with cmdf unchanged otherwise.
                if (((prgCmds[0].cmdID == 0xfb) || (prgCmds[0].cmdID == 0xfc)) || (prgCmds[0].cmdID == 0xfe))
                {
                    if (!this.debuggingActive)
                    {
                        prgCmds[0].cmdf = 0x11;
                    }
                    return 0;
                }
                if (((prgCmds[0].cmdID == 0x3a7) || (prgCmds[0].cmdID == 0x3a8)) && ((this.debugDocument is ICommandTarget) || ((this.debugDocument != null) && (this.debugDocument.Window != null))))
                {
                    if (!this.debuggingActive)
                    {
                        prgCmds[0].cmdf = 0x11;
                        return 0;
                    }
                    ICommandTarget secondaryTarget = this.debugDocument as ICommandTarget;
                    ICommandTarget commandTarget = null;
                    if ((this.debugDocument != null) && (this.debugDocument.Window != null))
                    {
                        commandTarget = this.debugDocument.Window.ActiveView.Control as ICommandTarget;
                    }
                    // The targets here are passed in the same order as Exec, so the view control
                    // is queried before the debug document. Any failure hides the command.
                    if (((IVsCommandService)ServiceManager.Commands).QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText, commandTarget, secondaryTarget) != 0)
                    {
                        prgCmds[0].cmdf = 0x11;
                    }
                    return 0;
                }
            }
            else if ((pguidCmdGroup == VsMenus.guidStandardCommandSet2K) && !this.debuggingActive)
            {
                // While debugging is inactive, these IDs report 3 when the pane's AllowBookmarks
                // property is true and 0 otherwise; that property value is cast straight to bool.
                if (((((((prgCmds[0].cmdID == 0x4b) || (prgCmds[0].cmdID == 0x4c)) || (prgCmds[0].cmdID == 0x117)) || (prgCmds[0].cmdID == 0x4d)) || (prgCmds[0].cmdID == 0x4e)) || (prgCmds[0].cmdID == 560)) || (((prgCmds[0].cmdID == 0x98) || (prgCmds[0].cmdID == 0x97)) || (prgCmds[0].cmdID == 0x9d)))
                {
                    prgCmds[0].cmdf = 0;
                    if ((bool)this.editorPane.GetProperty("AllowBookmarks"))
                    {
                        prgCmds[0].cmdf = 3;
                    }
                    return 0;
                }
                // 0x72 and 0x73 return 0 with cmdf unchanged, so the next target never sees them
                // while debugging is inactive.
                if ((prgCmds[0].cmdID == 0x72) || (prgCmds[0].cmdID == 0x73))
                {
                    return 0;
                }
            }
        }
        return this.nextCommandTarget.QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText);
    }
}
