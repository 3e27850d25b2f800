/*
 * Wires the debugger commands into the shell's command system. RegisterCommands declares each
 * command under the "Debugger" category, registers three UI contexts, builds a Debug toolbar and
 * two Debug menus, and places the commands on them and on other bars. RegisterCommandHandlers
 * binds execute and update callbacks to those same command names. The update callbacks read the
 * debugger's state through the Debugger property to set each command's visibility, enablement and
 * text, and the execute callbacks forward to the debugger, breakpoint, watch and window services.
 * Command names are the string keys shared by both methods, so a name must match in each.
 */
using System;
using System.Runtime.CompilerServices;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Debugger;
using System.Windows.Forms;
using Microsoft.VisualStudio.TextManager.Interop;
using Devart.Shell.Interfaces;
using Devart.SytaTor;

namespace yH
{
	internal sealed class DebuggerCommands
	{
		/// <summary>
		/// Resolves ServiceManager.Debugger on every access rather than caching it, so a handler
		/// that reads it several times makes one lookup per read.
		/// </summary>
		private static IDebuggerService Debugger
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ServiceManager.Debugger;
			}
		}

		/// <summary>
		/// Declares commands first, then UI contexts, then bars and controls; each AddBarControl
		/// refers to a command by the name and category given earlier in this method, and to a bar
		/// either added here or one this method does not add.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RegisterCommands()
		{
			ICommandService commands = ServiceManager.Commands;
			ICommandBarService commandBars = ServiceManager.CommandBars;
			IUIContextsService service = ServiceManager.GetService<IUIContextsService>();
			// Every command here uses the "Debugger" category with "Debug" as the next argument;
			// only the flags vary, e.g. ShowBreakpoints uses Default alone, while ToggleBreakpoint
			// and DeleteBreakpoints carry DisableIfBusy without ProhibitEditorFocus.
			commands.AddCommand("Run", "Debugger", "Debug", DebuggerSR.DebugRunCmdText, DebuggerSR.DebugRunCmdToolTip, 903, CommandBehaviour.DisableIfBusy | CommandBehaviour.ProhibitEditorFocus | CommandBehaviour.DisableIfNoAppIdle);
			commands.AddCommand("Break", "Debugger", "Debug", DebuggerSR.DebugBreakCmdText, DebuggerSR.DebugBreakCmdToolTip, 904, CommandBehaviour.DisableIfBusy | CommandBehaviour.ProhibitEditorFocus);
			commands.AddCommand("Stop", "Debugger", "Debug", DebuggerSR.DebugStopCmdText, DebuggerSR.DebugStopCmdToolTip, 906, CommandBehaviour.DisableIfBusy | CommandBehaviour.ProhibitEditorFocus | CommandBehaviour.DisableIfNoAppIdle);
			commands.AddCommand("Restart", "Debugger", "Debug", DebuggerSR.DebugRestartCmdText, DebuggerSR.DebugRestartCmdToolTip, 905, CommandBehaviour.DisableIfBusy | CommandBehaviour.ProhibitEditorFocus);
			commands.AddCommand("StepInto", "Debugger", "Debug", DebuggerSR.DebugStepIntoCmdText, DebuggerSR.DebugStepIntoCmdToolTip, 907, CommandBehaviour.DisableIfBusy | CommandBehaviour.ProhibitEditorFocus);
			commands.AddCommand("StepOver", "Debugger", "Debug", DebuggerSR.DebugStepOverCmdText, DebuggerSR.DebugStepOverCmdToolTip, 908, CommandBehaviour.DisableIfBusy | CommandBehaviour.ProhibitEditorFocus);
			commands.AddCommand("StepOut", "Debugger", "Debug", DebuggerSR.DebugStepOutCmdText, DebuggerSR.DebugStepOutCmdToolTip, 909, CommandBehaviour.DisableIfBusy | CommandBehaviour.ProhibitEditorFocus);
			commands.AddCommand("ShowCallStack", "Debugger", "Debug", DebuggerSR.DebugCallStackCmdText, DebuggerSR.DebugCallStackCmdToolTip, 900, CommandBehaviour.DisableIfBusy | CommandBehaviour.ProhibitEditorFocus);
			commands.AddCommand("ShowBreakpoints", "Debugger", "Debug", DebuggerSR.DebugBreakpointsCmdText, DebuggerSR.DebugBreakpointsCmdToolTip, 902, CommandBehaviour.Default);
			commands.AddCommand("ShowWatches", "Debugger", "Debug", DebuggerSR.DebugWatchesCmdText, DebuggerSR.DebugWatchesCmdToolTip, 901, CommandBehaviour.DisableIfBusy | CommandBehaviour.ProhibitEditorFocus);
			commands.AddCommand("ToggleBreakpoint", "Debugger", "Debug", DebuggerSR.DebugToggleBreakpointCmdText, DebuggerSR.DebugToggleBreakpointCmdToolTip, -1, CommandBehaviour.DisableIfBusy);
			commands.AddCommand("DeleteBreakpoints", "Debugger", "Debug", DebuggerSR.DebugDeleteBreakpointsCmdText, DebuggerSR.DebugDeleteBreakpointsCmdTooltip, 920, CommandBehaviour.DisableIfBusy);
			commands.AddCommand("AddWatch", "Debugger", "Debug", DebuggerSR.AddWatchCmdText, DebuggerSR.AddWatchCmdToolTip, 901, CommandBehaviour.DisableIfBusy | CommandBehaviour.ProhibitEditorFocus);
			commands.AddCommand("InsertBreakpoint", "Debugger", "Debug", DebuggerSR.InsertBreakpointCmdText, DebuggerSR.InsertBreakpointCmdToolTip, 911, CommandBehaviour.DisableIfBusy | CommandBehaviour.ProhibitEditorFocus | CommandBehaviour.DisableIfNoAppIdle);
			commands.AddCommand("RunToCursor", "Debugger", "Debug", DebuggerSR.RunToCursorCmdText, DebuggerSR.RunToCursorCmdToolTip, 910, CommandBehaviour.DisableIfBusy | CommandBehaviour.ProhibitEditorFocus);
			// The two compile commands take their texts from DbStringsRes instead of DebuggerSR
			// but sit in the same category.
			commands.AddCommand("CompileObject", "Debugger", "Debug", DbStringsRes.CompileObjectCmdText, DbStringsRes.CompileObjectCmdToolTip, 55, CommandBehaviour.DisableIfBusy | CommandBehaviour.ProhibitEditorFocus | CommandBehaviour.DisableIfNoAppIdle);
			commands.AddCommand("CompileObjectDebug", "Debugger", "Debug", DbStringsRes.CompileDebugCmdText, DbStringsRes.CompileDebugCmdToolTip, 56, CommandBehaviour.DisableIfBusy | CommandBehaviour.ProhibitEditorFocus | CommandBehaviour.DisableIfNoAppIdle);
			// Each context name is paired with a value from Lr; the same three names are linked to
			// the Debug toolbar just below.
			service.RegisterUIContext("Debug", Lr.O5);
			service.RegisterUIContext("Code", Lr.Vc);
			service.RegisterUIContext("CodeObject", Lr.Su);
			// Links the toolbar named "Debug" with each of the three contexts, after all three are
			// registered.
			service.SetCommandBarAutoVisibility("Debug", "Debug");
			service.SetCommandBarAutoVisibility("Debug", "Code");
			service.SetCommandBarAutoVisibility("Debug", "CodeObject");
			// The toolbar has no parent bar; CRDebugMenu goes under CRMainMenu and
			// CRDebugWindowsMenu under CRDebugMenu, so each parent is added before its child.
			commandBars.AddCommandBar(CommandBarType.ToolBar, "Debug", DebuggerSR.ToolbarDebug, null, 140, false, null, null, Guid.Empty);
			commandBars.AddCommandBar(CommandBarType.MenuPopup, "CRDebugMenu", DebuggerSR.MenuDebug, "CRMainMenu", 570, true, null, null, Guid.Empty);
			commandBars.AddCommandBar(CommandBarType.MenuPopup, "CRDebugWindowsMenu", DebuggerSR.MenuDebugWindows, "CRDebugMenu", 510, true, null, null, Guid.Empty);
			commandBars.AddBarControl(CommandBarControlType.Button, "Run", "Debugger", "Debug", 510, null);
			// The only control taken from another category: the "Execute" command of "Document",
			// placed on the Debug toolbar with the BeginGroup flag.
			commandBars.AddBarControl(CommandBarControlType.Button, "Execute", "Document", "Debug", 520, CommandBarItemFlags.BeginGroup);
			commandBars.AddBarControl(CommandBarControlType.Button, "Break", "Debugger", "Debug", 530, null);
			commandBars.AddBarControl(CommandBarControlType.Button, "Stop", "Debugger", "Debug", 540, null);
			commandBars.AddBarControl(CommandBarControlType.Button, "Restart", "Debugger", "Debug", 550, null);
			commandBars.AddBarControl(CommandBarControlType.Button, "StepInto", "Debugger", "Debug", 1010, null);
			commandBars.AddBarControl(CommandBarControlType.Button, "StepOver", "Debugger", "Debug", 1020, null);
			commandBars.AddBarControl(CommandBarControlType.Button, "StepOut", "Debugger", "Debug", 1030, null);
			commandBars.AddBarControl(CommandBarControlType.Button, "ShowCallStack", "Debugger", "Debug", 1040, null);
			commandBars.AddBarControl(CommandBarControlType.Button, "ShowBreakpoints", "Debugger", "Debug", 1050, null);
			commandBars.AddBarControl(CommandBarControlType.Button, "ShowWatches", "Debugger", "Debug", 1060, null);
			commandBars.AddBarControl(CommandBarControlType.Button, "CompileObject", "Debugger", "Debug", 1510, null);
			commandBars.AddBarControl(CommandBarControlType.Button, "CompileObjectDebug", "Debugger", "Debug", 1520, null);
			// The same commands appear again in CRDebugMenu, which also gets ToggleBreakpoint and
			// DeleteBreakpoints but none of the window commands; those go to CRDebugWindowsMenu
			// instead.
			commandBars.AddBarControl(CommandBarControlType.Button, "Run", "Debugger", "CRDebugMenu", 510, null);
			commandBars.AddBarControl(CommandBarControlType.Button, "Break", "Debugger", "CRDebugMenu", 520, null);
			commandBars.AddBarControl(CommandBarControlType.Button, "Stop", "Debugger", "CRDebugMenu", 530, null);
			commandBars.AddBarControl(CommandBarControlType.Button, "Restart", "Debugger", "CRDebugMenu", 540, null);
			commandBars.AddBarControl(CommandBarControlType.Button, "StepInto", "Debugger", "CRDebugMenu", 1010, null);
			commandBars.AddBarControl(CommandBarControlType.Button, "StepOver", "Debugger", "CRDebugMenu", 1020, null);
			commandBars.AddBarControl(CommandBarControlType.Button, "StepOut", "Debugger", "CRDebugMenu", 1030, null);
			commandBars.AddBarControl(CommandBarControlType.Button, "ToggleBreakpoint", "Debugger", "CRDebugMenu", 1510, null);
			commandBars.AddBarControl(CommandBarControlType.Button, "DeleteBreakpoints", "Debugger", "CRDebugMenu", 1520, null);
			commandBars.AddBarControl(CommandBarControlType.Button, "CompileObject", "Debugger", "CRDebugMenu", 1610, null);
			commandBars.AddBarControl(CommandBarControlType.Button, "CompileObjectDebug", "Debugger", "CRDebugMenu", 1620, null);
			commandBars.AddBarControl(CommandBarControlType.Button, "ShowCallStack", "Debugger", "CRDebugWindowsMenu", 510, null);
			commandBars.AddBarControl(CommandBarControlType.Button, "ShowBreakpoints", "Debugger", "CRDebugWindowsMenu", 520, null);
			commandBars.AddBarControl(CommandBarControlType.Button, "ShowWatches", "Debugger", "CRDebugWindowsMenu", 530, null);
			// AddWatch, InsertBreakpoint and RunToCursor go only to PopupCodeEditor, and Run is
			// also placed on SQL; this method adds neither of those bars.
			commandBars.AddBarControl(CommandBarControlType.Button, "AddWatch", "Debugger", "PopupCodeEditor", 2510, null);
			commandBars.AddBarControl(CommandBarControlType.Button, "InsertBreakpoint", "Debugger", "PopupCodeEditor", 2520, null);
			commandBars.AddBarControl(CommandBarControlType.Button, "RunToCursor", "Debugger", "PopupCodeEditor", 2530, null);
			commandBars.AddBarControl(CommandBarControlType.Button, "Run", "Debugger", "SQL", 530, null);
		}

		/// <summary>
		/// Only Restart is bound in every IDE; the other handlers are bound only when the shell
		/// reports Visual Studio. ToggleBreakpoint, InsertBreakpoint, RunToCursor and the two
		/// compile commands get no handler here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RegisterCommandHandlers(ICommandTarget target)
		{
			if (ServiceManager.Shell.IdeType == IdeType.VisualStudio)
			{
				target.RegisterCommandHandlers("Break", "Debugger", new CommandHandler(BreakExecute), new CommandHandler(BreakUpdate));
				// Run, StepInto and StepOver share one pair of callbacks; RunExecute tells them
				// apart by command.Name.
				target.RegisterCommandHandlers("Run", "Debugger", new CommandHandler(RunExecute), new CommandHandler(RunUpdate));
				target.RegisterCommandHandlers("StepInto", "Debugger", new CommandHandler(RunExecute), new CommandHandler(RunUpdate));
				target.RegisterCommandHandlers("StepOver", "Debugger", new CommandHandler(RunExecute), new CommandHandler(RunUpdate));
				target.RegisterCommandHandlers("StepOut", "Debugger", new CommandHandler(StepOutExecute), new CommandHandler(StepOutUpdate));
				target.RegisterCommandHandlers("Stop", "Debugger", new CommandHandler(StopExecute), new CommandHandler(StopUpdate));
				target.RegisterCommandHandlers("ShowCallStack", "Debugger", new CommandHandler(ShowCallStackExecute), new CommandHandler(DebugWindowUpdate));
				// ShowBreakpoints gets no update callback, so nothing here changes its visibility
				// or enablement.
				target.RegisterCommandHandlers("ShowBreakpoints", "Debugger", new CommandHandler(ShowBreakpointsExecute), null);
				target.RegisterCommandHandlers("ShowWatches", "Debugger", new CommandHandler(ShowWatchesExecute), new CommandHandler(DebugWindowUpdate));
				target.RegisterCommandHandlers("DeleteBreakpoints", "Debugger", new CommandHandler(DeleteBreakpointsExecute), new CommandHandler(DeleteBreakpointsUpdate));
				target.RegisterCommandHandlers("AddWatch", "Debugger", new CommandHandler(AddWatchExecute), new CommandHandler(AddWatchUpdate));
			}
			// Restart reuses StopUpdate, so it is shown and enabled under the same conditions as
			// Stop.
			target.RegisterCommandHandlers("Restart", "Debugger", new CommandHandler(RestartExecute), new CommandHandler(StopUpdate));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void BreakExecute(ICommand command, ref CommandStatus status, object parameter)
		{
			// BreakUpdate keeps this reachable only while a session is running and the current
			// debugger reports CanBreak.
			Debugger.CauseBreak();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void BreakUpdate(ICommand command, ref CommandStatus status, object parameter)
		{
			// Break shows only while a debug session is running (not paused or completed) and the
			// current debugger reports CanBreak. GetDebuggerInfo is not called in any other state.
			bool flag = Debugger.IsDebugging() && Debugger.Status != DebugStatus.Break && Debugger.Status != DebugStatus.Error && Debugger.Status != DebugStatus.StepBreakpoint && Debugger.Status != DebugStatus.Completed;
			if (flag)
			{
				// Capabilities are looked up by the debugger id of the current DebugContext.
				flag = Debugger.GetDebuggerInfo(Debugger.DebugContext.DebuggerId).CanBreak;
			}
			// One flag sets both properties, so the command is hidden whenever it is disabled.
			command.Visible = (command.Enabled = flag);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RunExecute(ICommand command, ref CommandStatus status, object parameter)
		{
			IDebuggerService debugger = Debugger;
			if (debugger.IsDebugging())
			{
				// Run maps to Start, StepInto to Into and StepOver to Over; any other name
				// reaching this handler would also continue with Start.
				StepKind stepKind = StepKind.Start;
				if (command.Name == "StepInto")
				{
					stepKind = StepKind.Into;
				}
				else if (command.Name == "StepOver")
				{
					stepKind = StepKind.Over;
				}
				debugger.Continue(stepKind);
				return;
			}
			// Without a session nothing is started here; the handler only reports Busy through
			// status.
			status = CommandStatus.Busy;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RunUpdate(ICommand command, ref CommandStatus status, object parameter)
		{
			IDebuggerService debugger = Debugger;
			// Outside a session the command keeps its current Visible, Enabled and Text. Inside
			// one, all three commands are shown and enabled only at StepBreakpoint, and Run is
			// relabelled with the Continue text and tooltip.
			if (debugger.IsDebugging())
			{
				command.Visible = (command.Enabled = (debugger.Status == DebugStatus.StepBreakpoint));
				if (command.Name == "Run")
				{
					command.Text = DebuggerSR.DebugContinueCmdText;
					command.ToolTip = DebuggerSR.DebugContinueCmdToolTip;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void StepOutExecute(ICommand command, ref CommandStatus status, object parameter)
		{
			// Unlike RunExecute, this does not check IsDebugging first; StepOutUpdate enables it
			// only when the status is StepBreakpoint.
			Debugger.Continue(StepKind.Out);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void StepOutUpdate(ICommand command, ref CommandStatus status, object parameter)
		{
			command.Visible = (command.Enabled = (Debugger.Status == DebugStatus.StepBreakpoint));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void StopExecute(ICommand command, ref CommandStatus status, object parameter)
		{
			IDebuggerService debugger = Debugger;
			// TerminateDebug is called with false; without a session the handler only reports
			// Busy.
			if (debugger.IsDebugging())
			{
				debugger.TerminateDebug(false);
				return;
			}
			status = CommandStatus.Busy;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void StopUpdate(ICommand command, ref CommandStatus status, object parameter)
		{
			// Busy is the result unless the check below passes. Example: the active document is an
			// IDbObjectDocument with IsRunning true and no debug session, so the flag is false;
			// the command keeps its text, visibility and enablement and status stays Busy. In
			// every other case the Stop text is applied, the command shows only during a session
			// that has not Completed, and status becomes Default.
			status = CommandStatus.Busy;
			IDbObjectDocument dbObjectDocument = ServiceManager.Documents.ActiveDocument as IDbObjectDocument;
			bool flag = dbObjectDocument == null || !dbObjectDocument.IsRunning || Debugger.IsDebugging();
			if (flag)
			{
				command.Text = DebuggerSR.DebugStopCmdText;
				command.ToolTip = DebuggerSR.DebugStopCmdToolTip;
				command.Visible = (command.Enabled = (Debugger.IsDebugging() && Debugger.Status != DebugStatus.Completed));
				status = CommandStatus.Default;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RestartExecute(ICommand command, ref CommandStatus status, object parameter)
		{
			// Restart is called unconditionally; its availability comes from StopUpdate.
			Debugger.Restart();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void DebugWindowUpdate(ICommand command, ref CommandStatus status, object parameter)
		{
			// Shared by ShowCallStack and ShowWatches: both are visible and enabled only while
			// execution is paused in Break, Error or StepBreakpoint.
			command.Visible = (command.Enabled = (Debugger.Status == DebugStatus.Break || Debugger.Status == DebugStatus.Error || Debugger.Status == DebugStatus.StepBreakpoint));
		}

		/// <summary>
		/// Each of the three Show handlers looks a tool window up by a key from jC, casts it to
		/// IWindow and activates it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ShowCallStackExecute(ICommand command, ref CommandStatus status, object parameter)
		{
			((IWindow)ServiceManager.Windows.FindToolWindow(jC.jhs)).Activate();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ShowBreakpointsExecute(ICommand command, ref CommandStatus status, object parameter)
		{
			((IWindow)ServiceManager.Windows.FindToolWindow(jC.hhY)).Activate();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ShowWatchesExecute(ICommand command, ref CommandStatus status, object parameter)
		{
			((IWindow)ServiceManager.Windows.FindToolWindow(jC.ih1)).Activate();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void DeleteBreakpointsExecute(ICommand command, ref CommandStatus status, object parameter)
		{
			// The result is compared with 0, the position of the Yes entry in the button array.
			int num = ServiceManager.Messages.ShowCustomMessage(ServiceManager.MainWindow, DbStringsRes.DeleteAllBreakpointsQuestion, Application.SafeTopLevelCaptionFormat, new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton }, 0, 1, MessageBoxIcon.Exclamation);
			if (num == 0)
			{
				// The predicate selects only breakpoints of kind Normal and never sets
				// breakSearch, so every other kind stays in place.
				ServiceManager.GetService<IBreakpointManager>().RemoveBreakpoints((IBreakpoint breakpoint, ref bool breakSearch) => breakpoint.Kind == BreakpointKind.Normal);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void DeleteBreakpointsUpdate(ICommand command, ref CommandStatus status, object parameter)
		{
			// Only Enabled is set; visibility is left as is. Example: with two Normal breakpoints
			// and any number of other kinds the count is 2 and the command is enabled; with no
			// Normal ones it is disabled.
			command.Enabled = (ServiceManager.GetService<IBreakpointManager>().GetBreakpointsCount(BreakpointKind.Normal) > 0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void AddWatchExecute(ICommand command, ref CommandStatus status, object parameter)
		{
			ITextEditor activeEditor = ServiceManager.TextEditors.ActiveEditor;
			string text = string.Empty;
			// A selection wins over the word at the caret; a whitespace-only result adds nothing
			// and leaves the watch window untouched.
			if (activeEditor.SelectedText == string.Empty)
			{
				text = activeEditor.CurrentWord;
			}
			else
			{
				text = activeEditor.SelectedText;
			}
			if (text.Trim() == string.Empty)
			{
				return;
			}
			// After adding, the same tool window that ShowWatchesExecute opens is activated.
			ServiceManager.GetService<IWatchManager>().AddWatch(text);
			((IWindow)ServiceManager.Windows.FindToolWindow(jC.ih1)).Activate();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void AddWatchUpdate(ICommand command, ref CommandStatus status, object parameter)
		{
			bool flag = false;
			IDebuggerService debugger = Debugger;
			// Stays hidden and disabled outside a session. Inside one, every condition must hold:
			// the active editor is an ICodeEditor with a Document and a Source, the debugger
			// reports that document's moniker as being debugged, and the editor is not outside the
			// main window. The null checks come first, since the later tests dereference Document.
			if (debugger.IsDebugging())
			{
				ICodeEditor codeEditor = ServiceManager.TextEditors.ActiveEditor as ICodeEditor;
				flag = (codeEditor != null && codeEditor.Document != null && codeEditor.Source != null && debugger.IsDocumentDebugging(codeEditor.Document.Moniker) && !IsOutsideMainWindow(codeEditor));
			}
			command.Visible = (command.Enabled = flag);
		}

		/// <summary>
		/// Walks from the editor's own handle up through GetParent until a zero handle. The first
		/// window whose GetWindowLong(handle, -16) value has bit 524288 set decides: the result is
		/// true only when that window is not the main window. If the chain ends with no such
		/// window, the editor counts as inside. The editor must be a Control, since its handle
		/// comes from that cast.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool IsOutsideMainWindow(ITextEditor editor)
		{
			for (IntPtr intPtr = ((Control)editor).Handle; intPtr != IntPtr.Zero; intPtr = UnsafeNativeMethods.GetParent(intPtr))
			{
				if ((UnsafeNativeMethods.GetWindowLong(intPtr, -16) & 524288) != 0)
				{
					return intPtr != ServiceManager.MainWindow.Handle;
				}
			}
			return false;
		}
	}
}
