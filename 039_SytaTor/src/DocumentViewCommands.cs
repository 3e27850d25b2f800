/// <summary>
/// Static handlers for view-switching commands, where each command's Name is the key of a view in
/// the active document window's Views collection. UpdateViewCommandStatus decides whether that
/// command is shown, enabled and checked. ActivateView makes the matching view the window's active
/// view. The status is reset only when a document window is active.
/// </summary>
internal class DocumentViewCommands
{
  public static void ActivateView(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status)
  {
    if (Devart.Shell.ServiceManager.Windows.ActiveWindow is Devart.Shell.IDocumentWindow wnd)
    {
      Devart.Shell.IDocumentView WndActiveView = wnd.Document.Views[command.Name];
      if (WndActiveView != null)
      {
        wnd.ActiveView = WndActiveView;
      }

      status = default(Devart.Shell.CommandStatus);
    }
  }

  public static void UpdateViewCommandStatus(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status)
  {
    // All three start off, so the command stays hidden unless a document window with more than one
    // view has a view matching its name.
    command.Checked = false;
    command.Enabled = false;
    command.Visible = false;
    if (Devart.Shell.ServiceManager.Windows.ActiveWindow is Devart.Shell.IDocumentWindow wnd)
    {
      Devart.Shell.IDocument WndDoc = wnd.Document;
      if (WndDoc.Views.Count > 1)
      {
        Devart.Shell.IDocumentView WndActiveView = WndDoc.Views[command.Name];
        if (WndActiveView != null)
        {
          command.Visible = WndActiveView.Visible || WndActiveView.CanShowWhenHidden;
          if (command.Visible)
          {
            command.Enabled = command.Visible = true;
            command.Checked = wnd.ActiveView == WndActiveView;
            command.Text = WndActiveView.Caption;
          }
        }
      }
    }

    status = default(Devart.Shell.CommandStatus);
  }
}
