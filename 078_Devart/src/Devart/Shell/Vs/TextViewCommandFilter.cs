/*
 * Intercepts Visual Studio commands for one text view: the constructor inserts the filter into the
 * view's command chain, and Dispose removes it. Exec and QueryStatus first offer each command to
 * the shared command service with the editor pane as the target. A few standard commands get
 * custom handling: right-click menus, Enter, paste notification, and debug commands routed to a
 * debug document. Everything else goes to the next target in the chain. SetDebugDocument supplies
 * the document and flag that the debug handling reads.
 */
using Devart.Shell;
using Devart.Shell.Debugger;
using Devart.Shell.Vs;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
namespace Devart.Shell.Vs;
internal sealed class TextViewCommandFilter : IOleCommandTarget, IDisposable
{
	private VsCoreEditorPane editorPane;
	private IVsTextView textView;
	/// <summary>
	/// The filter that followed this one when it was added to the view; every command not handled
	/// here is passed to it.
	/// </summary>
	private IOleCommandTarget nextTarget;
	private IDebugDocument debugDocument;
	private bool suppressDebugging;
	private bool debugCommandsEnabled;
	private TextEditorType editorType;
	private IVsCommandService commandService;
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal TextViewCommandFilter(VsCoreEditorPane pane, IVsTextView view, bool suppressDebugging, TextEditorType editorType)
	{
		textView = view;
		// AddCommandFilter puts this object into the view's chain and returns the previous head,
		// which becomes nextTarget.
		textView.AddCommandFilter(this, out nextTarget);
		this.suppressDebugging = suppressDebugging;
		editorPane = pane;
		this.editorType = editorType;
		commandService = (IVsCommandService)ServiceManager.Commands;
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SetDebugDocument(IDebugDocument document, bool enabled)
	{
		debugDocument = document;
		debugCommandsEnabled = enabled;
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Dispose()
	{
		// Clearing textView makes a second Dispose call do nothing.
		if (textView != null)
		{
			textView.RemoveCommandFilter(this);
			textView = null;
		}
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public int Exec(ref Guid cmdGroup, uint cmdId, uint cmdExecOpt, IntPtr argIn, IntPtr argOut)
	{
		// The command service gets the first chance at every command, with the editor pane as
		// target; a result of 0 ends processing here.
		if (commandService.Exec(ref cmdGroup, cmdId, cmdExecOpt, argIn, argOut, editorPane, null) == 0)
		{
			return 0;
		}
		if (cmdGroup == VsMenus.guidStandardCommandSet2K)
		{
			if (cmdId == 102)
			{
				POINTS[] points = new POINTS[1];
				// argIn carries two variants, x then y, which may arrive as int or short; both are
				// narrowed to short for POINTS.
				object[] args = Marshal.GetObjectsForNativeVariants(argIn, 2);
				points[0].x = ((args[0] is int) ? ((short)(int)args[0]) : ((short)args[0]));
				points[0].y = ((args[1] is int) ? ((short)(int)args[1]) : ((short)args[1]));
				// If the pane handles the right-button press, no menu is shown, but 0 is still
				// returned so the next target never sees the command.
				if (!editorPane.OnMouseAction(new TextMouseEventArgs(TextMouseAction.RightDown, System.Windows.Forms.MouseButtons.Right, false, points[0].x, points[0].y)))
				{
					textView.UpdateCompletionStatus(null, 0u);
					ICommandBar commandBar = editorPane.GetProperty("PopupMenuBar") as ICommandBar;
					bool useDefaultMenu = (bool)editorPane.GetProperty("UseDefaultPopupMenu");
					// A pane-supplied command bar takes precedence over the shell's default
					// context menu; if there is neither, nothing is shown.
					if (commandBar != null)
					{
						commandBar.ShowPopup(new System.Drawing.Point(points[0].x, points[0].y), editorPane);
					}
					else if (useDefaultMenu)
					{
						Guid rclsidActive = EditorMenuGuids.ContextMenuGroup;
						((IVsUIShell)((System.IServiceProvider)(IVsServiceProvider)ServiceManager.Globals[GlobalKeys.VsServiceProvider]).GetService(typeof(SVsUIShell))).ShowContextMenu(0u, ref rclsidActive, 1, points, null);
					}
				}
				return 0;
			}
			if (cmdId == 3)
			{
				// Enter goes to the pane first; when the pane does not handle it, control falls to
				// the next target at the end of the method.
				if (editorPane.OnKeyAction(Keys.Return, false))
				{
					return 0;
				}
			}
			else if (cmdId == 60)
			{
				string text = null;
				try
				{
					// The clipboard is read before the paste runs, and a failed read leaves text
					// null, so the paste still proceeds, just without notification.
					text = Clipboard.GetData(DataFormats.StringFormat) as string;
				}
				catch
				{
				}
				int result = nextTarget.Exec(ref cmdGroup, cmdId, cmdExecOpt, argIn, argOut);
				// The pane is told about pasted text only when the paste returned 0 and the text
				// is non-empty.
				if (result == 0 && !string.IsNullOrEmpty(text))
				{
					editorPane.OnTextPasted(text);
				}
				return result;
			}
		}
		else if (cmdGroup == VsMenus.guidStandardCommandSet97 && (cmdId == 935 || cmdId == 936))
		{
			// These two commands target the debug document and the control of its window's active
			// view rather than the editor pane.
			ICommandTarget documentTarget = debugDocument as ICommandTarget;
			ICommandTarget viewTarget = null;
			if (debugDocument != null && debugDocument.Window != null)
			{
				viewTarget = debugDocument.Window.ActiveView.Control as ICommandTarget;
			}
			return ((IVsCommandService)ServiceManager.Commands).Exec(ref cmdGroup, cmdId, cmdExecOpt, argIn, argOut, documentTarget, viewTarget);
		}
		return nextTarget.Exec(ref cmdGroup, cmdId, cmdExecOpt, argIn, argOut);
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public int QueryStatus(ref Guid cmdGroup, uint cmdCount, OLECMD[] commands, IntPtr cmdText)
	{
		// Only single-command queries are customized; batches go straight to the next target.
		if (cmdCount == 1)
		{
			if (commandService.QueryStatus(ref cmdGroup, cmdCount, commands, cmdText, editorPane, null) == 0)
			{
				return 0;
			}
			if (cmdGroup == VsMenus.guidStandardCommandSet97)
			{
				if (commands[0].cmdID == 375)
				{
					// This command gets one flag value when debugging is suppressed, no document
					// is set, or debug commands are off, and another when the document is not
					// debuggable; a debuggable document falls through to the next target.
					if (suppressDebugging || debugDocument == null || !debugCommandsEnabled)
					{
						commands[0].cmdf = 17u;
						return 0;
					}
					if (!debugDocument.Debuggable)
					{
						commands[0].cmdf = 1u;
						return 0;
					}
				}
				else if (commands[0].cmdID == 251 || commands[0].cmdID == 252 || commands[0].cmdID == 254)
				{
					if (!debugCommandsEnabled)
					{
						commands[0].cmdf = 17u;
						return 0;
					}
				}
				else if (commands[0].cmdID == 935 || commands[0].cmdID == 936)
				{
					if (!debugCommandsEnabled)
					{
						commands[0].cmdf = 17u;
						return 0;
					}
					ICommandTarget documentTarget = debugDocument as ICommandTarget;
					ICommandTarget viewTarget = null;
					if (debugDocument != null && debugDocument.Window != null)
					{
						viewTarget = debugDocument.Window.ActiveView.Control as ICommandTarget;
					}
					// A nonzero answer from the service is replaced by the same flags used when
					// debug commands are off; the method returns 0 either way.
					if (((IVsCommandService)ServiceManager.Commands).QueryStatus(ref cmdGroup, cmdCount, commands, cmdText, documentTarget, viewTarget) != 0)
					{
						commands[0].cmdf = 17u;
					}
					return 0;
				}
			}
			else if (cmdGroup == VsMenus.guidStandardCommandSet2K && !debugCommandsEnabled)
			{
				if (commands[0].cmdID == 75 || commands[0].cmdID == 76 || commands[0].cmdID == 279 || commands[0].cmdID == 77 || commands[0].cmdID == 78 || commands[0].cmdID == 560 || commands[0].cmdID == 152 || commands[0].cmdID == 151 || commands[0].cmdID == 157 || commands[0].cmdID == 114 || commands[0].cmdID == 115)
				{
					// With debug commands off, these commands are answered from the pane's
					// AllowBookmarks property alone: 0 when false, 3 when true.
					commands[0].cmdf = 0u;
					if ((bool)editorPane.GetProperty("AllowBookmarks"))
					{
						commands[0].cmdf = 3u;
					}
					return 0;
				}
			}
		}
		return nextTarget.QueryStatus(ref cmdGroup, cmdCount, commands, cmdText);
	}
}
