/*
 * A command filter placed in a text view's command chain in its constructor and taken out by
 * Dispose. Exec and QueryStatus first offer each command to the shared command service, with the
 * editor pane as target. A few standard commands are then handled here: a popup menu built from
 * mouse coordinates, a key action, recording pasted text, and debugger commands sent to the
 * document and its active view control. QueryStatus shows, hides or disables debugging and editing
 * commands based on the pane type, read-only state, stand-alone state and whether the view is
 * debuggable. Everything else goes on to the next target in the chain.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

using Devart.SytaTor;
using Devart.SytaTor.Utils;
using Devart.SytaTor.Vs;
using Devart.Shell.Vs;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

using IOleCommandTarget = Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget;
using OLECMD = Microsoft.VisualStudio.OLE.Interop.OLECMD;
using OLECMDF = Microsoft.VisualStudio.OLE.Interop.OLECMDF;
using POINTS = Microsoft.VisualStudio.Shell.Interop.POINTS;

namespace Devart.SytaTor.Vs
{
	/// <summary>
	/// Used for intercepting the commands coming to the editor
	/// </summary>
	public class EditorCmdFilter : IOleCommandTarget, IDisposable
	{
		private VsCoreEditorPane _textEditor;
		private IVsTextView _view;
		/// <summary>
		/// The next command target in the view's chain, filled in by AddCommandFilter; every
		/// unhandled command is forwarded here.
		/// </summary>
		private IOleCommandTarget _OleCommandTarget;
		private IDebugDocument _doc;
		private bool _standAloneView;
		/// <summary>
		/// Set from the fTextView constructor argument, and it controls whether debugging commands
		/// are shown.
		/// </summary>
		private bool _debugable;
        private VsCoreEditorPane.EditorPaneType _type;
        private IVsCommandService _commands;

        /// <summary>
		/// The constructor.
		/// </summary>
		public EditorCmdFilter(VsCoreEditorPane textEditor, IVsTextView view, IDebugDocument doc, bool fTextView, bool fStandAlone, VsCoreEditorPane.EditorPaneType type)
		{
			_doc = doc;
			_view = view;
			// Inserting the filter here is what makes the view call Exec and QueryStatus at all;
			// it must happen before any command arrives.
			_view.AddCommandFilter(this, out _OleCommandTarget);
			_debugable = fTextView;
			_standAloneView = fStandAlone;
			_textEditor = textEditor;
            _type = type;

            _commands = (IVsCommandService)ServiceManager.Commands;
		}

		public void Dispose()
		{
			// Clearing _view makes a second Dispose call do nothing.
			if(_view != null)
			{
				_view.RemoveCommandFilter(this);
				_view = null;
			}
		}

		#region IOleCommandTarget Members
		public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
		{
            // The command service gets the first chance; an S_OK result ends processing here.
            if (_commands.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut, _textEditor, null) == VSConstants.S_OK)
                return VSConstants.S_OK;

            if (pguidCmdGroup == VsMenus.guidStandardCommandSet2K)
            {
                if (nCmdID == 102)
                {
                    POINTS[] pts = new POINTS[1];
                    // Two 32-bit values at byte offsets 32 and 36 of pvaIn are read and truncated
                    // to short to give the x and y of the menu position.
                    pts[0].x = (short)Marshal.ReadInt32(pvaIn, 32);
                    pts[0].y = (short)Marshal.ReadInt32(pvaIn, 36);

                    // The popup appears only when the editor does not handle the right-click
                    // itself. Any open completion list is closed first.
                    if (!_textEditor.OnMouseAction(new TextMouseEventArgs(System.Windows.Forms.MouseButtons.Right, false, false,
                        pts[0].x, pts[0].y)))
                    {
                        _view.UpdateCompletionStatus(null, 0);

                        // The editor's own command bar is preferred, and the shell's text editor
                        // context menu is used when the editor has none.
                        ICommandBar popupCmdBar = _textEditor.GetProperty("PopupMenuBar") as ICommandBar;

                        if (popupCmdBar != null)
                        {
                            popupCmdBar.ShowPopup(new System.Drawing.Point(
                                pts[0].x, pts[0].y), _textEditor);
                        }
                        else
                        {
                            Guid menuId = GuidList.TextEditorPopup;
                            IVsUIShell uiShell = (IVsUIShell)Package.GetGlobalService(typeof(SVsUIShell));
                            uiShell.ShowContextMenu(0, ref menuId, 1, pts, null);            	
                        }
                    }
                    // S_OK is returned in both cases, so this command never reaches the next
                    // target.
                    return VSConstants.S_OK;
                }
                if (nCmdID == 3)
                {
                    // When the editor does not take the key, control falls through to the next
                    // target at the end of Exec.
                    if (_textEditor.OnKeyAction(System.Windows.Forms.Keys.Return, false))
                    {
                        return VSConstants.S_OK;
                    }
                }
                else if (nCmdID == 60)
                {
                    string text = null;
                    try
                    {
                        // The clipboard is read before the command runs, and any failure leaves
                        // text null so that nothing is recorded.
                        text = System.Windows.Forms.Clipboard.GetData(System.Windows.Forms.DataFormats.StringFormat) as String;
                    }
                    catch
                    {
                    }

                    int code = _OleCommandTarget.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);

                    // Text goes into the paste history only if the forwarded command succeeded and
                    // there was text.
                    if (code == VSConstants.S_OK && !string.IsNullOrEmpty(text))
                    {
                        _textEditor.AddToPasteHistory(text);
                    }

                    return code; 
                }
            }

            else if (pguidCmdGroup == VsMenus.guidStandardCommandSet97)
            {
                if (nCmdID == 935 || nCmdID == 936)
                {
                    // The document and its active view's control are passed as targets, and the
                    // service's result is returned without forwarding.
                    ICommandTarget commandTarget = _doc as ICommandTarget;
                    ICommandTarget controlCmdTarget = null;
                    if (_doc != null && _doc.Window != null )
                    {
                        controlCmdTarget =  _doc.Window.ActiveView.Control as ICommandTarget;
                    }

                    return ((IVsCommandService)ServiceManager.Commands).Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut, commandTarget, controlCmdTarget);

                }
            }
			return _OleCommandTarget.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
		}

		public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
		{
			// Only single-command queries get special handling; batches go straight to the next
			// target.
			if(cCmds == 1)
			{
                if (_commands.QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText, _textEditor, null) == VSConstants.S_OK)
                    return VSConstants.S_OK;

                if (pguidCmdGroup == VsMenus.guidStandardCommandSet97)
				{
					if(prgCmds[0].cmdID == 375)					// Toggle Breakpoint
					{
						// The command is supported but invisible without a debuggable document
						// view. A document that is not Debuggable gets supported without enabled,
						// so it is shown disabled. A debuggable document falls through.
						if(_standAloneView || _doc == null || !_debugable)
						{
							prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED | (uint)OLECMDF.OLECMDF_INVISIBLE;
							return VSConstants.S_OK;
						}
						else
						{
							if(!_doc.Debuggable)
							{
								prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED;
								return VSConstants.S_OK;
							}
						}
                    }
                    if (prgCmds[0].cmdID == 251 || prgCmds[0].cmdID == 252 || prgCmds[0].cmdID == 254)
                    {
                        // These commands are hidden in non-debuggable views and otherwise go to
                        // later checks or the next target.
                        if (!_debugable)
                        {
                            prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED | (uint)OLECMDF.OLECMDF_INVISIBLE;
                            return VSConstants.S_OK;
                        }
                    }
                    if (prgCmds[0].cmdID == 935 || prgCmds[0].cmdID == 936)
                    {
                        if (!_debugable)
                        {
                            prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED | (uint)OLECMDF.OLECMDF_INVISIBLE;
                            return VSConstants.S_OK;
                        }
                        ICommandTarget commandTarget = _doc as ICommandTarget;
                        ICommandTarget controlCmdTarget = null;
                        if (_doc != null && _doc.Window != null)
                        {
                            controlCmdTarget = _doc.Window.ActiveView.Control as ICommandTarget;
                        }
                        
                        // When the command service does not answer S_OK, the command is hidden,
                        // and either way no other target is asked.
                        if (((IVsCommandService)ServiceManager.Commands).QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText, commandTarget, controlCmdTarget) != VSConstants.S_OK)
                        {
                            prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED | (uint)OLECMDF.OLECMDF_INVISIBLE;
                        }
                       
                        return VSConstants.S_OK;
                    }
				}
                else if (pguidCmdGroup == VsMenus.guidStandardCommandSet2K)
                {
                    if ((prgCmds[0].cmdID == 75 || prgCmds[0].cmdID == 76 ||
                        prgCmds[0].cmdID == 279 || prgCmds[0].cmdID == 77 ||
                        prgCmds[0].cmdID == 78 || prgCmds[0].cmdID == 560 ||
                        prgCmds[0].cmdID == 152 || prgCmds[0].cmdID == 151 ||
                        prgCmds[0].cmdID == 157 || prgCmds[0].cmdID == 114 ||
                        prgCmds[0].cmdID == 115)
                        && ( !_debugable || prgCmds[0].cmdID == 114))
                    {
                        prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED;
                        return VSConstants.S_OK;
                    }
                }
                else if (pguidCmdGroup == GuidList.guidDbToolsCmdSet)
                {
                    if (prgCmds[0].cmdID == 384)
                    {
                        if (_standAloneView)
                        {
                            // A cmdf of 0 reports the command as not supported in stand-alone
                            // views.
                            prgCmds[0].cmdf = 0;
                        }
                        else
                        {
                            prgCmds[0].cmdf = (uint)(OLECMDF.OLECMDF_SUPPORTED | (_debugable ? OLECMDF.OLECMDF_ENABLED : OLECMDF.OLECMDF_INVISIBLE));
                        }
                        return VSConstants.S_OK;
                    }
                    else if (prgCmds[0].cmdID == 386 ||
                        prgCmds[0].cmdID == 387)
                    {
                        prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED;
                        // These commands are enabled only in an editable pane of the Editor type
                        // and are hidden elsewhere.
                        if (_type != VsCoreEditorPane.EditorPaneType.Editor || _textEditor.ReadOnly)
                        {
                            prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_INVISIBLE;
                        }
                        else
                        {
                            prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_ENABLED;
                        }
                        return VSConstants.S_OK;
                    }
                    else if (prgCmds[0].cmdID == 390 || prgCmds[0].cmdID == 391)
                    {
                        // In Editor panes these two commands are not decided here and go on to the
                        // next target.
                        if (_type != VsCoreEditorPane.EditorPaneType.Editor)
                        {
                            prgCmds[0].cmdf =(uint) OLECMDF.OLECMDF_SUPPORTED | (uint)OLECMDF.OLECMDF_INVISIBLE;
                            return VSConstants.S_OK;
                        }
                    }
                }
			}

			return _OleCommandTarget.QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText);
		}
		#endregion
	}
}
