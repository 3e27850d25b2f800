/*
 * Routes the shell's standard Undo, Redo, Cut, Copy, Paste, Save and next/previous document view
 * commands to whatever currently holds focus or is active. Init registers an execute delegate and
 * a status-update delegate for each command. Each delegate resolves its target afresh on every
 * call, using GetActiveWindow, the focused control and the providers found from them, so no state
 * is kept between calls. Undo and Redo prefer an OLE undo manager and fall back to the active
 * document's IUndoRedo. Save prefers the current project when the project window is active.
 * Clipboard commands act only on a focused IClipboardUser.
 */
using System.Windows.Forms;
using Devart.Shell;
using Devart.Ole.UndoManager;
using Devart.Shell.Common.Utils;

namespace Devart.Shell.Studio.ShellImpl.UI
{
  internal class DocCommandHandler
  {
    #region Public members

    /// <summary>
    /// Must be called once with the shell's command handler before any of these commands can reach
    /// this class. Cut, Copy and Paste share one pair of delegates, which branch on cmd.Name.
    /// </summary>
    public void Init(ICommandHandler cmdMgr)
    {
      cmdMgr.RegisterCommandHandlers("Undo", "Standard", new CommandHandler(Execute_Undo), new CommandHandler(UpdateStatus_Undo));
      cmdMgr.RegisterCommandHandlers("Redo", "Standard", new CommandHandler(Execute_Redo), new CommandHandler(UpdateStatus_Redo));
      cmdMgr.RegisterCommandHandlers("Cut",   "Standard", new CommandHandler(Execute_Clipboard), new CommandHandler(UpdateStatus_Clipboard));
      cmdMgr.RegisterCommandHandlers("Copy",  "Standard", new CommandHandler(Execute_Clipboard), new CommandHandler(UpdateStatus_Clipboard));
      cmdMgr.RegisterCommandHandlers("Paste", "Standard", new CommandHandler(Execute_Clipboard), new CommandHandler(UpdateStatus_Clipboard));
      cmdMgr.RegisterCommandHandlers("Save", "Standard", new CommandHandler(Execute_Save), new CommandHandler(UpdateStatus_Save));
      // NextDocView and PrevDocView get only an execute delegate. The same method serves both and
      // picks the direction from the command name.
      cmdMgr.RegisterCommandHandlers("NextDocView", "Standard", new CommandHandler(Update_DocViewCommands), null);
      cmdMgr.RegisterCommandHandlers("PrevDocView", "Standard", new CommandHandler(Update_DocViewCommands), null);
    }

    #endregion

    #region Private members

    /// <summary>
    /// In MDI mode this returns the shell's active window. Otherwise it returns the active WinForms
    /// form, which counts as a document or tool window only if that form implements the interface.
    /// Either result may be null.
    /// </summary>
    private object GetActiveWindow()
    {
      // Check wether MDI mode is enabled
      if (WinShellUtils.IsMdiMode)
        return ServiceManager.Windows.ActiveWindow;
      return Form.ActiveForm;
    }

    /// <summary>
    /// When an OLE undo manager is found, its answer is final even if the document also implements
    /// IUndoRedo. GetLastUndoDescription returns S_OK only when an undo unit exists, so the
    /// description itself is discarded.
    /// </summary>
    private bool HasUndoActions()
    {
      IOleUndoManager oleUndoMgr = GetOleUndoManager();
      if (null != oleUndoMgr)
      {
        string anyValue;
        return oleUndoMgr.GetLastUndoDescription(out anyValue) == WinApi.S_OK;
      }

      IUndoRedo undoRedo = GetUndoRedo();
      if (undoRedo == null)
        return false;
      return undoRedo.CanUndo;
    }

    private bool HasRedoActions()
    {
      IOleUndoManager oleUndoMgr = GetOleUndoManager();
      if (null != oleUndoMgr)
      {
        string anyValue;
        // Mirrors HasUndoActions for the redo stack: S_OK means at least one redo unit is present.
        return oleUndoMgr.GetLastRedoDescription(out anyValue) == WinApi.S_OK;
      }

      IUndoRedo undoRedo = GetUndoRedo();
      if (undoRedo == null)
        return false;
      return undoRedo.CanRedo;
    }

    /// <summary>
    /// Looks first at the focused control, then at the active tool window's hosted control or the
    /// active document view's control. The candidate is returned only if it is a Control that
    /// contains the focus. A candidate from an unfocused window, or one that is not a Control,
    /// yields null.
    /// </summary>
    private IClipboardUser GetClipBoardUser()
    {
      IClipboardUser cbUser = WinUtils.GetFocusedControl() as IClipboardUser;
      if (cbUser == null)
      {
        object o = GetActiveWindow();
        if (o is IToolWindow)
          cbUser = ((IToolWindow)o).HostedControl as IClipboardUser;
        else if (o is IDocumentWindow)
          cbUser = ((IDocumentWindow)o).ActiveView?.Control as IClipboardUser;
      }
      bool isVisible = (cbUser as Control)?.ContainsFocus ?? false;

      return (isVisible == true ? cbUser : null);
    }

    /// <summary>
    /// Lookup order sets precedence: the focused control, then the active document, then the active
    /// view's control. A provider whose UndoManager is not an IOleUndoManager ends the search with
    /// null rather than falling through to the next source.
    /// </summary>
    private IOleUndoManager GetOleUndoManager()
    {
      // fisrt, check wether the active control provides an IUndoManagerProvider implementation
      IUndoManagerProvider provider = WinUtils.GetFocusedControl() as IUndoManagerProvider;
      if (provider != null)
        return provider.UndoManager as IOleUndoManager;

      // next, check wether the active document provides an IUndoManagerProvider implementation
      IDocumentWindow docWnd = GetActiveWindow() as IDocumentWindow;
      provider = docWnd?.Document as IUndoManagerProvider;
      if (provider != null)
        return provider.UndoManager as IOleUndoManager;

      // finally, check wether the active view provides an IUndoManagerProvider implementation
      provider = docWnd?.ActiveView?.Control as IUndoManagerProvider;
      if (provider != null)
        return provider.UndoManager as IOleUndoManager;

      return null;
    }

    /// <summary>
    /// Used only when no OLE undo manager was found; the document itself must implement IUndoRedo.
    /// </summary>
    private IUndoRedo GetUndoRedo()
    {
      IDocumentWindow docWnd = GetActiveWindow() as IDocumentWindow;
      return docWnd?.Document as IUndoRedo;
    }


    #region CommandHandler delegates

    private void UpdateStatus_Undo(ICommand cmd, ref CommandStatus status, object objValue)
    {
      cmd.Enabled = HasUndoActions();
    }

    private void Execute_Undo(ICommand cmd, ref CommandStatus status, object objValue)
    {
      IOleUndoManager oleUndoMgr = GetOleUndoManager();
      // Passing null to UndoTo undoes just the most recent unit.
      if (null != oleUndoMgr)
        oleUndoMgr.UndoTo(null);
      else
        GetUndoRedo()?.Undo();
    }

    private void UpdateStatus_Redo(ICommand cmd, ref CommandStatus status, object objValue)
    {
      cmd.Enabled = HasRedoActions();
    }

    private void Execute_Redo(ICommand cmd, ref CommandStatus status, object objValue)
    {
      IOleUndoManager oleUndoMgr = GetOleUndoManager();
      if (null != oleUndoMgr)
        oleUndoMgr.RedoTo(null);
      else
        GetUndoRedo()?.Redo();
    }

    /// <summary>
    /// With a focused clipboard user, the command is marked Handled and Visible, and Enabled comes
    /// from the matching CanPaste, CanCopy or CanCut; any other command name stays disabled. With
    /// no such user, the status becomes Unhandled and the command's properties are left untouched.
    /// </summary>
    private void UpdateStatus_Clipboard(ICommand cmd, ref CommandStatus status, object objValue)
    {
      bool isEnabled = false;

      IClipboardUser cbUser = GetClipBoardUser();
      if (cbUser != null)
      {
        string cmdName = cmd.Name;
        if (cmdName == "Paste")
          isEnabled = cbUser.CanPaste;
        else if (cmdName == "Copy")
          isEnabled = cbUser.CanCopy;
        else if (cmdName == "Cut")
         isEnabled = cbUser.CanCut;
        
        cmd.Visible = true;
        cmd.Enabled = isEnabled;
        status = CommandStatus.Handled;
      }
      else
      {
        status = CommandStatus.Unhandled;
      }
    }

    /// <summary>
    /// Dispatches on cmd.Name the same way. When no focused clipboard user exists, nothing runs and
    /// the status becomes Unhandled.
    /// </summary>
    private void Execute_Clipboard(ICommand cmd, ref CommandStatus status, object objValue)
    {
      IClipboardUser cbUser = GetClipBoardUser();
      if (cbUser != null)
      {
        string cmdName = cmd.Name;
        if (cmdName == "Paste")
          cbUser.Paste();
        else if (cmdName == "Copy")
          cbUser.Copy();
        else if (cmdName == "Cut")
          cbUser.Cut();
        status = CommandStatus.Handled;
      }
      else
      {
        status = CommandStatus.Unhandled;
      }
    }

    /// <summary>
    /// The project takes precedence when the current project's window is the active window; the
    /// command is then visible only for a null objValue or an IProjectItem. Otherwise a modified
    /// document, or a new file-backed one, supplies the name. The caption becomes the save text
    /// plus the name passed through GetShortPath with limit 40. With no name, nothing changes and
    /// the status is Unhandled.
    /// </summary>
    private void UpdateStatus_Save(ICommand cmd, ref CommandStatus status, object objValue)
    {
      bool modified = false;
      bool visible = true;
      string name = string.Empty;

      object obj = GetActiveWindow();
      var projectService = ServiceManager.TryGetService<IProjectService>();
      if (projectService != null)
      {
        IProject proj = projectService.CurrentProject;
        if (proj != null && projectService.Window == obj)
        {
          name = FileUtils.GetShortPath(proj.Name, 40);
          modified = proj.IsNew || proj.Modified;
          visible = objValue == null || objValue is IProjectItem;
        }
      }

      if (string.IsNullOrEmpty(name))
      {
        IDocumentWindow docWnd = obj as IDocumentWindow;
        if (docWnd != null)
        {
          IDocument doc = docWnd.Document;
          if (doc != null)
          {
            // A new document that is not file-backed counts as unmodified. An unmodified document
            // leaves name empty, so the status ends up Unhandled.
            modified = doc != null && (doc.Modified || (doc.IsNew && MiscUtils.IsFileDocument(doc.Moniker)));
            if (modified)
            {
              // A new document has no saved location, so its Name is used instead of its Moniker.
              // An empty result also falls back to Name.
              name = FileUtils.GetShortPath(doc.IsNew ? doc.Name : doc.Moniker, 40);
              if (doc != null && string.IsNullOrEmpty(name))
                name = FileUtils.GetShortPath(doc.Name, 40);
            }
          }
        }
      }

      if (!string.IsNullOrEmpty(name))
      {
        cmd.Text = ShellSR.SaveFileCmdText + " " + name;
        cmd.Enabled = modified;
        cmd.Visible = visible;
      }
      else
      {
        status = CommandStatus.Unhandled;
      }
    }

    /// <summary>
    /// Uses the same precedence as UpdateStatus_Save. Saving the project returns at once, so the
    /// active document is not also saved.
    /// </summary>
    private void Execute_Save(ICommand cmd, ref CommandStatus status, object objValue)
    {
      object obj = GetActiveWindow();
      var projectService = ServiceManager.TryGetService<IProjectService>();
      if (projectService != null)
      {
        IProject proj = projectService.CurrentProject;
        if (proj != null && projectService.Window == obj)
        {
          // Save the project
          ServiceManager.UIShell.SaveProject(proj, SaveOptions.None);
          return;
        }
      }

      if (obj is IDocumentWindow docWnd && docWnd.Document != null)
        ServiceManager.Documents.SaveDocument(docWnd.Document, SaveOptions.None, null);
    }

    /// <summary>
    /// Finds the active view's index (-1 if absent), then steps forward for NextDocView and
    /// backward otherwise. It wraps at the ends, stops at the first visible view and tries at most
    /// count-1 others. E.g. with 3 views and view 2 active, Next gives 0; with view 0 active, Prev
    /// gives -1 + 3 = 2.
    /// </summary>
    private void Update_DocViewCommands(ICommand cmd, ref CommandStatus status, object objValue)
    {
      IDocumentWindow docWnd = GetActiveWindow() as IDocumentWindow;
      if (docWnd == null)
      {
        status = CommandStatus.Unhandled;
        return;
      }

      int count = docWnd.Views.Count;
      int activeIndex = -1;
      for (int i = 0; i < count; i++)
      {
        if (docWnd.ActiveView == docWnd.Views[i])
        {
          activeIndex = i;
          break;
        }
      }

      int step = cmd.Name == "NextDocView" ? 1 : -1;
      for (int i = 1; i < count; i++)
      {
        activeIndex += step;

        if (activeIndex >= count)
          activeIndex = 0;
        else if (activeIndex < 0)
          activeIndex += count;

        if (docWnd.Views[activeIndex].Visible)
          break;
      }
      // Max covers a single view that is not the active one: the loop never runs and the index
      // stays -1. With no views, nothing is shown.
      if (count > 0)
        docWnd.ShowView(docWnd.Views[System.Math.Max(activeIndex, 0)], false);
    }

    #endregion CommandHandler delegates

    #endregion Private members
  }
}
