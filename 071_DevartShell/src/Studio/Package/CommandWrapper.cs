/*
 * Adapts a shell command, found by service ID and category through ServiceManager.Commands, to a
 * document manager view command. OnUpdateCommand copies the found command's state into the cached
 * Visible, Enabled, Caption and Image properties, and ExecuteCore invokes it. The command is
 * looked up again on each call rather than stored, and both methods do nothing when the lookup
 * returns null.
 */
using System.Drawing;
using Devart.Shell;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views;

namespace Devart.Shell.Studio.Package {
  internal class CommandWrapper: BaseViewControllerCommand {
    private string _serviceID;
    private string _category;
    private bool _visible;
    private bool _enabled;
    private string _caption;
    private Image _image;
    public CommandWrapper(string serviceID, string category)
      : base() {
      _category = category;
      _serviceID = serviceID;
    }
    public bool Visible {
      get { return _visible; }
      private set { _visible = value; }
    }
    public bool Enabled {
      get { return _enabled; }
      private set { _enabled = value; }
    }
    public string Caption {
      get { return _caption; }
      private set { _caption = value; }
    }
    public Image Image {
      get { return _image; }
      private set { _image = value; }
    }
    protected override DocumentManagerStringId ID {
      // Returns the enum's default value rather than a specific string ID.
      get { return default(DocumentManagerStringId); }
    }

    /// <summary>
    /// Until a call finds a command, the cached properties keep their defaults: false for the flags
    /// and null for caption and image.
    /// </summary>
    public void OnUpdateCommand() {
      var command = this.GetCommand();
      if(command != null) {
        var status = ServiceManager.Commands.UpdateCommand(command, null);
        // Any status other than Supported hides the wrapper, even when command.Visible is true.
        this.Visible = status == CommandStatus.Supported && command.Visible;
        this.Enabled = command.Enabled;
        this.Caption = command.Text;
        this.Image = command.Image;
      }
    }

    protected override void ExecuteCore(IBaseViewController controller, object parameter) {
      var command = this.GetCommand();
      if(command != null) {
        ServiceManager.Commands.InvokeCommand(command, null);
      }
    }

    protected override bool CanExecuteCore(object parameter) {
      // Execution is always allowed at this level, and ExecuteCore checks whether a command is
      // found.
      return true;
    }

    private ICommand GetCommand() {
      return ServiceManager.Commands.FindCommand(_serviceID, _category);
    }
  }
}
