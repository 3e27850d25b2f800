/*
 * Adds Visual Studio-specific commands and binds their handlers, which are static and find the
 * active window through ServiceManager on each call. SetupUI registers view-switching and explorer
 * commands, skipping the two that may already exist. RegisterCommandHandlers binds them, plus a
 * Delete handler for the rule project window when project support is on. The view commands look up
 * a document view under the command's own text.
 */
using System;
using System.Windows.Forms;

using Devart.Shell;

namespace Devart.Shell.Vs
{
  /// <summary>
  /// VsStandardCommands
  /// </summary>
  public class VsStandardCommands
  {
    /// <summary>
    /// SetupUI()
    /// </summary>
    public static void SetupUI()
    {
      ICommandService cmd = ServiceManager.Commands;
      // Design, Text and Code take their display text from GlossaryRes. DocView_Invoke and
      // DocView_Update use that same text as the view lookup key, so changing the text changes
      // which view is found.
      cmd.AddCommand("Design", "Standard", "View", GlossaryRes.Design, String.Empty, -1, CommandBehaviour.Indicator);
      cmd.AddCommand("Text", "Standard", "View", GlossaryRes.Text, String.Empty, -1, CommandBehaviour.Indicator);
      cmd.AddCommand("Code", "Standard", "View", GlossaryRes.Code, String.Empty, -1, CommandBehaviour.Indicator);
      // The built base Shell (the studio's) already adds these two; the handlers below serve them.
      if (cmd.FindCommand("CopyFullPath", "Standard") == null)
        cmd.AddCommand("CopyFullPath", "Standard", "Window", String.Empty, String.Empty, -1, CommandBehaviour.DropDown);
      if (cmd.FindCommand("OpenContaningFolder", "Standard") == null)
        cmd.AddCommand("OpenContaningFolder", "Standard", "Window", String.Empty, String.Empty, -1, CommandBehaviour.DropDown);
      cmd.AddCommand("OpenVisualStudioGalleyLink", "Standard", "Window", String.Empty, String.Empty, -1, CommandBehaviour.Indicator);
    }

    /// <summary>
    /// RegisterCommandHandlers()
    /// </summary>
    public static void RegisterCommandHandlers(ICommandTarget commandTarget, bool projectSupport)
    {
      commandTarget.RegisterCommandHandlers("Design", "Standard", new CommandHandler(DocView_Invoke), new CommandHandler(DocView_Update));
      commandTarget.RegisterCommandHandlers("Text", "Standard", new CommandHandler(DocView_Invoke), new CommandHandler(DocView_Update));
      commandTarget.RegisterCommandHandlers("Code", "Standard", new CommandHandler(DocView_Invoke), new CommandHandler(DocView_Update));
      commandTarget.RegisterCommandHandlers("CopyFullPath", "Standard", new CommandHandler(CopyFullPath), new CommandHandler(ExplorerCommands_Update));
      // OpenContaningFolder gets only an update handler here, so ExplorerCommands_Update governs
      // its state, while no invoke handler is bound in this class.
      commandTarget.RegisterCommandHandlers("OpenContaningFolder", "Standard", null, new CommandHandler(ExplorerCommands_Update));

      // Delete handlers are bound only with project support, and both act only while the rule
      // project tool window is active.
      if (projectSupport)
        commandTarget.RegisterCommandHandlers("Delete", "Standard", new CommandHandler(Delete_Invoke), new CommandHandler(Delete_Update));
    }
    #region Command Handlers
    /// <summary>
    /// DocView_Invoke()
    /// </summary>
    protected static void DocView_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      IDocumentWindow window = ServiceManager.Windows.ActiveWindow as IDocumentWindow;
      if (window != null)
      {
        // If no view carries the command's text, nothing is switched, yet the status still becomes
        // Handled whenever a document window is active. Without a document window the status is
        // left as passed in.
        IDocumentView view = window.Document.Views[command.Text];
        if (view != null)
          window.ActiveView = view;
        status = CommandStatus.Handled;
      }
    }

    /// <summary>
    /// DocView_Update()
    /// </summary>
    protected static void DocView_Update(ICommand command, ref CommandStatus status, object instance)
    {
      // All three flags are cleared first, so without a document window or a matching view the
      // command ends hidden, disabled and unchecked. The status is Handled in every case, and
      // Checked marks the view that is already active.
      command.Checked = command.Enabled = command.Visible = false;
      IDocumentWindow window = ServiceManager.Windows.ActiveWindow as IDocumentWindow;
      if (window != null)
      {
        IDocumentView view = window.Document.Views[command.Text];
        if (view != null)
        {
          command.Visible = command.Enabled = true;
          command.Checked = window.ActiveView == view;
        }
      }
      status = CommandStatus.Handled;
    }

    private static void CopyFullPath(ICommand command, ref CommandStatus status, object instance)
    {
      IDocumentWindow win = ServiceManager.Windows.ActiveWindow as IDocumentWindow;
      if (win == null)
      {
        status = CommandStatus.Unhandled;
        return;
      }
      // Copies the document's moniker to the clipboard; the true argument keeps it there after the
      // application exits. On success the status is left as passed in.
      Clipboard.SetDataObject(win.Document.Moniker, true);
    }

    private static void ExplorerCommands_Update(ICommand command, ref CommandStatus status, object instance)
    {
      IDocumentWindow win = ServiceManager.Windows.ActiveWindow as IDocumentWindow;
      if (win == null)
      {
        status = CommandStatus.Unhandled;
        return;
      }

      // Only documents that are not new and that VsDocumentService treats as persistable enable
      // the command. A disabled command is reported Handled; an enabled one is reported Unhandled.
      command.Enabled = command.Visible = win.Document != null && !win.Document.IsNew && VsDocumentService.IsPersistableDocument(win.Document);

      if (!command.Enabled)
      {
        status = CommandStatus.Handled;
        return;
      }

      status = CommandStatus.Unhandled;
    }

    private static void Delete_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      // TryGetService may return null, in which case no window is checked. In the rule project
      // window the selected item count is stored in ServiceManager.Globals under
      // CommandSet.SelectedItems. The status is always Unhandled.
      IWindowService wsrv = ServiceManager.TryGetService<IWindowService>();
      IToolWindow win = wsrv == null ? null : wsrv.ActiveWindow as IToolWindow;
      if (win != null && win.Id == ShellWindowIds.RuleProject)
      {
        SolutionProjectService vpService = (SolutionProjectService)ServiceManager.Projects;
        ServiceManager.Globals[CommandSet.SelectedItems] = vpService.GetSelectedItemCount();
      }
      status = CommandStatus.Unhandled;
    }

    private static void Delete_Update(ICommand command, ref CommandStatus status, object instance)
    {
      IWindowService wsrv = ServiceManager.TryGetService<IWindowService>();
      IToolWindow win = wsrv == null ? null : wsrv.ActiveWindow as IToolWindow;
      // In the rule project window Delete is enabled and reported Handled. Elsewhere the status is
      // Unhandled and Enabled is not touched.
      if (win != null && win.Id == ShellWindowIds.RuleProject)
      {
        command.Enabled = true;
        status = CommandStatus.Handled;
        return;
      }

      status = CommandStatus.Unhandled;
    }

    #endregion
  }
}
