/*
 * Rebuilds the items of the "CRViewMenu" popup on every window activation so that they switch
 * between the views of the activated document window. Items appear only when that window has more
 * than one view, and views marked AlwaysHidden are skipped. Each item is a toggle command mapped
 * to its view in fShowDocumentViewCommands, with invoke and update handlers registered through the
 * shared CommandTargetHelper. When the popup is not found, the activation event is never
 * subscribed and the menu is never touched.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Document;
namespace RP
{
  internal class WindowsMenu
  {
    private IStudioCommandBar fPopupMenu;

    private CommandTargetHelper fCommandTargetHelper;
    private List<IStudioBarControl> fMenuControls = new List<IStudioBarControl>();
    /// <summary>
    /// Maps each added command to the view it activates. Both handlers resolve the view through
    /// this table.
    /// </summary>
    private Hashtable fShowDocumentViewCommands = new Hashtable();

    public WindowsMenu(CommandTargetHelper commandTargetHelper)
    {
      if (ServiceManager.CommandBars != null)
        fPopupMenu = ((ShellCommandBarService)ServiceManager.CommandBars).p5l("CRViewMenu");

      if (fPopupMenu != null)
      {
        fCommandTargetHelper = commandTargetHelper;
        ServiceManager.Windows.WindowActivated += WindowActivated;
      }
    }

    private void WindowActivated(IWindow window)
    {
      // Clearing before filling stops items from a previously active window from piling up,
      // including when the new window is not a document window.
      ClearWindowMenu();

      if (window is IDocumentWindow)
        FillMenuItems((IDocumentWindow)window);
    }

    private void FillMenuItems(IDocumentWindow window)
    {
      if (window.Views.Count > 1)
      {
        ICommandService Commands = ServiceManager.Commands;
        int i = 0;
        foreach (IDocumentView view in window.Views)
        {
          DocumentView docView = view as DocumentView;
          if (docView == null || !docView.AlwaysHidden)
          {
            // The command name is built from the view name, so each view in one window gets its
            // own command name.
            ICommand command = Commands.AddCommand("MenuViewActivateDocumentView" + view.Name, "Standard", null, view.Caption, view.Caption, view.ImageId, CommandBehaviour.Toggle);
            fShowDocumentViewCommands.Add(command, view);

            IStudioBarControl controlButton = fPopupMenu.tmx3(command, CommandBarControlType.MenuItem, i);
            fMenuControls.Add(controlButton);

            fCommandTargetHelper.RegisterCommandHandlers(command.Name, command.Group, CommandInvoke, CommandUpdate);
            // i counts only added items, so positions stay consecutive when hidden views are
            // skipped.
            i++;
          }
        }
      }
    }

    private void ClearWindowMenu()
    {
      foreach (IRefreshableBarControl button in fMenuControls)
        fPopupMenu.tmx8(button);
      fMenuControls.Clear();

      ICommandService Commands = ServiceManager.Commands;
      foreach (ICommand command in fShowDocumentViewCommands.Keys)
      {
        // Each command's handlers are unregistered and the command is removed from the command
        // service before the table is emptied.
        fCommandTargetHelper.UnregisterCommandHandlers(command.Name, command.Group);
        Commands.RemoveCommand(command);
      }
      fShowDocumentViewCommands.Clear();
    }

    private void CommandInvoke(ICommand command, ref CommandStatus state, object context)
    {
      IDocumentView view = fShowDocumentViewCommands[command] as IDocumentView;
      if (view == null)
        return;

      // The view is shown in the window that is active now, not necessarily the one the menu was
      // built for.
      IDocumentWindow window = ServiceManager.Windows.ActiveWindow as IDocumentWindow;
      if (window == null)
        return;

      ((IWindow)window).Show();
      window.ShowView(view, true);
    }

    private void CommandUpdate(ICommand command, ref CommandStatus state, object context)
    {
      IDocumentView view = fShowDocumentViewCommands[command] as IDocumentView;
      if (view == null)
        return;

      IDocumentWindow window = ServiceManager.Windows.ActiveWindow as IDocumentWindow;
      if (window == null)
        return;

      // The item is checked only for the active view and is hidden while its view is not visible.
      command.Checked = window.ActiveView == view;
      command.Visible = view.Visible;
    }

  }
}
