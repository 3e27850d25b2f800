/*
 * Registers a fixed table of Visual Studio shell commands with the program's command service. Each
 * entry pairs a command set GUID and a numeric id with a name and a group name. All the work
 * happens in the static InitializeTable, which casts the shared ServiceManager.Commands to
 * IVsCommandService and makes one AddCommand call per command, first in the standard 97 set and
 * then in the VS2K set. The class keeps no state, so a second call repeats the same registrations.
 */
using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;


namespace Devart.Shell.Vs
{
  // Defines Visual Studio default commands,
  // Adds commands in non-standard command sets
  internal sealed class VsCommandTable
  {
    // Initializes command services table:
    public static void InitializeTable()
    {
      // ServiceManager.Commands must be set up and must implement IVsCommandService before this
      // runs; otherwise the cast throws InvalidCastException, or a null service fails on the first
      // AddCommand call.
      IVsCommandService commands = (IVsCommandService)ServiceManager.Commands;
      // Every call in the first region passes this same set GUID; a command is identified by the
      // GUID together with its integer id, so the same id in another set is a different command.
      Guid gVSStandardCommandSet97 = VSConstants.GUID_VSStandardCommandSet97;
      
      #region Standard group
      // The arguments are set GUID, command id, the name this program uses for the command, and
      // its group; the entries here use Standard, Debugger, TextEditor or Project.
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.NextDocument, "NextDocument", "Standard");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.PrevDocument, "PrevDocument", "Standard");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.Start, "Run", "Debugger");
      // Some ids are written as literal integers instead of VSStd97CmdID members; they are
      // registered the same way, so each literal must be the id in this set that should carry the
      // given name.
      commands.AddCommand(gVSStandardCommandSet97, 179, "Stop", "Debugger");
      commands.AddCommand(gVSStandardCommandSet97, 180, "Break", "Debugger");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.StepInto, "StepInto", "Debugger");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.StepOver, "StepOver", "Debugger");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.StepOut, "StepOut", "Debugger");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.CallStack, "ShowCallStack", "Debugger");
      commands.AddCommand(gVSStandardCommandSet97, 241, "ShowWatches", "Debugger");
      commands.AddCommand(gVSStandardCommandSet97, 257, "ShowBreakpoints", "Debugger");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.Restart, "Restart", "Debugger");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.RunToCursor, "RunToCursor", "Debugger");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.InsertBreakpoint, "InsertBreakpoint", "Debugger");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.AddWatch, "AddWatch", "Debugger");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.Rename, "Rename", "Standard");
      commands.AddCommand(gVSStandardCommandSet97, 221, "NewFile", "Standard");
      commands.AddCommand(gVSStandardCommandSet97, 222, "Open", "Standard");
      commands.AddCommand(gVSStandardCommandSet97, 223, "Close", "Standard");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.OpenProject, "OpenProject", "Standard");
      // The name given here need not match the enum member: the CloseSolution id is registered as
      // CloseProject, and SaveSolution below as SaveAll, so lookups by name must use these
      // strings.
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.CloseSolution, "CloseProject", "Standard");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.SaveProjectItem, "Save", "Standard");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.SaveProjectItemAs, "SaveAs", "Standard");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.SaveSolution, "SaveAll", "Standard");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.Print, "Print", "Standard");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.Exit, "Exit", "Standard");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.Cut, "Cut", "Standard");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.Copy, "Copy", "Standard");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.Paste, "Paste", "Standard");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.Delete, "Delete", "Standard");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.Undo, "Undo", "Standard");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.Redo, "Redo", "Standard");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.SelectAll, "SelectAll", "Standard");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.Find, "Find", "TextEditor");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.Replace, "Replace", "TextEditor");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.FindInFiles, "FindInFiles", "TextEditor");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.ReplaceInFiles, "ReplaceInFiles", "TextEditor");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.Goto, "GotoLine", "TextEditor");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.TaskListWindow, "ShowErrorList", "Standard");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.DocOutlineWindow, "ShowDocOutline", "Standard");
      commands.AddCommand(gVSStandardCommandSet97, 599, "ShowObjectView", "Standard");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.ProjectExplorer, "ShowProjectManager", "Project");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.Properties, "ShowProperties", "Standard");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.AddNewItem, "AddNewFile", "Project");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.AddExistingItem, "AddExFile", "Project");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.NewFolder, "AddFolder", "Project");
      commands.AddCommand(gVSStandardCommandSet97, 413, "ProjectUnload", "Project");
      commands.AddCommand(gVSStandardCommandSet97, 412, "ProjectReload", "Project");
      commands.AddCommand(gVSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.SetStartupProject, "ProjectSetAsStartup", "Project");
      #endregion

      #region VS2005
      // Ids 1610 and 1642 below belong to the VS2K command set, not to the 97 set used above.
      Guid gVSStd2K = VSConstants.VSStd2K;
      commands.AddCommand(gVSStd2K, 1610, "CopyFullPath", "Standard");
      commands.AddCommand(gVSStd2K, 1642, "OpenContaningFolder", "Standard");
      #endregion		
    }
  
    /// <summary>
    /// Nothing is needed from an instance; everything the class does goes through the static
    /// InitializeTable.
    /// </summary>
    public VsCommandTable()
    {
    }
  }
}
