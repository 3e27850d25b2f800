using System.Drawing;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views;

namespace Devart.Shell.Studio
{
  /// <summary>
  /// Puts a shell command, found by its name and group, into the menu of a document tab. Update
  /// asks the command targets for the command's state and takes its text, image, and enabled,
  /// visible and checked state; running the item carries the command out.
  /// </summary>
  public class ViewControllerCommandWrapper : BaseViewControllerCommand
  {
    private readonly string commandName;
    private readonly string commandGroup;
    private string caption;
    private Image image;
    private bool enabled;
    private bool visible;
    private bool isChecked;

    public ViewControllerCommandWrapper(string commandName, string commandGroup)
    {
      this.commandName = commandName;
      this.commandGroup = commandGroup;
      caption = commandName;
    }

    /// <summary>
    /// The shell command, or null while it is not registered.
    /// </summary>
    public ICommand Command
    {
      get { return ServiceManager.Commands.FindCommand(commandName, commandGroup); }
    }

    /// <summary>
    /// True when the command is registered and a command target handles it now.
    /// </summary>
    public bool IsValid
    {
      get
      {
        Update(null);
        return visible;
      }
    }

    public override string Caption
    {
      get { return caption; }
    }

    public override Image Image
    {
      get { return image; }
    }

    public bool Enabled
    {
      get { return enabled; }
    }

    public bool Visible
    {
      get { return visible; }
    }

    public bool Checked
    {
      get { return isChecked; }
    }

    public void Update(object parameter)
    {
      ICommand command = Command;
      if (command == null)
      {
        enabled = visible = isChecked = false;
        return;
      }
      CommandStatus status = ServiceManager.Commands.UpdateCommand(command, parameter);
      caption = command.Text;
      image = command.Image;
      enabled = command.Enabled;
      isChecked = command.Checked;
      visible = status == CommandStatus.Handled && command.Visible;
    }

    protected override bool CanExecuteCore(object parameter)
    {
      Update(parameter);
      return visible && enabled;
    }

    protected override void ExecuteCore(IBaseViewController controller, object parameter)
    {
      ICommand command = Command;
      if (command != null)
        ServiceManager.Commands.InvokeCommand(command, parameter);
    }

    protected override DocumentManagerStringId ID
    {
      get { return default(DocumentManagerStringId); }
    }
  }
}
