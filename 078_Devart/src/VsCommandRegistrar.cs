/*
 * Registers a fixed list of shell commands with the host's command service. Each entry is a
 * command-set GUID, a numeric id within that set, a name and a category. All but the last two use
 * the standard 97 command set, and the last two use the VSStd2K set, where the same number does
 * not mean the same command.
 */
using Devart.Shell;
using Devart.Shell.Vs;
using Microsoft.VisualStudio;

internal sealed class VsCommandRegistrar
{
	public static void RegisterCommands()
	{
		// The explicit cast throws InvalidCastException before anything is registered if the
		// commands service does not implement IVsCommandService.
		IVsCommandService cmd = (IVsCommandService)ServiceManager.Commands;
		// Debugging commands.
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 295, "Run", "Debugger");
		// The name and category strings are stored next to the GUID and id pair; ids are unique
		// only within their set, so the pair together identifies the command.
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 179, "Stop", "Debugger");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 180, "Break", "Debugger");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 248, "StepInto", "Debugger");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 249, "StepOver", "Debugger");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 250, "StepOut", "Debugger");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 243, "ShowCallStack", "Debugger");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 241, "ShowWatches", "Debugger");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 257, "ShowBreakpoints", "Debugger");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 296, "Restart", "Debugger");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 251, "RunToCursor", "Debugger");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 375, "InsertBreakpoint", "Debugger");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 252, "AddWatch", "Debugger");
		// Standard commands.
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 338, "Rename", "Standard");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 221, "NewFile", "Standard");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 222, "Open", "Standard");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 223, "Close", "Standard");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 217, "OpenProject", "Standard");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 219, "CloseProject", "Standard");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 331, "Save", "Standard");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 226, "SaveAs", "Standard");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 224, "SaveAll", "Standard");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 27, "Print", "Standard");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 229, "Exit", "Standard");
		// Clipboard and edit commands use ids below 50, unlike the file commands, which fall
		// between roughly 200 and 340.
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 16, "Cut", "Standard");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 15, "Copy", "Standard");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 26, "Paste", "Standard");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 17, "Delete", "Standard");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 43, "Undo", "Standard");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 29, "Redo", "Standard");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 31, "SelectAll", "Standard");
		// The search and go-to commands are filed under the TextEditor category even though they
		// appear in the standard block, and the list returns to Standard with ShowErrorList.
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 97, "Find", "TextEditor");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 230, "Replace", "TextEditor");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 277, "FindInFiles", "TextEditor");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 278, "ReplaceInFiles", "TextEditor");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 231, "GotoLine", "TextEditor");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 236, "ShowErrorList", "Standard");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 239, "ShowDocOutline", "Standard");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 28, "ShowProperties", "Standard");

		// Project commands.
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 220, "AddNewFile", "Project");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 244, "AddExFile", "Project");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 245, "AddFolder", "Project");
		// Unload is registered with 413 and reload with 412; the ids do not follow list order, so
		// each name must be matched to its own number when editing.
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 413, "ProjectUnload", "Project");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 412, "ProjectReload", "Project");
		cmd.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 246, "ProjectSetAsStartup", "Project");

		// These two ids belong to VSStd2K and must stay with that GUID; paired with the 97 set
		// they would not mean the same command.
		cmd.AddCommand(VSConstants.VSStd2K, 1610, "CopyFullPath", "Standard");
		cmd.AddCommand(VSConstants.VSStd2K, 1642, "OpenContaningFolder", "Standard");
	}
}
