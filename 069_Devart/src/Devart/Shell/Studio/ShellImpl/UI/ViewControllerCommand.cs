/*
 * Adapts commands to the document manager's view-controller command model. One constructor binds
 * to a shell command by group and name; it executes through the command service and is executable
 * only when the update returns Handled and the command is enabled and visible. The other wraps
 * caller-supplied delegates with a fixed caption and image. UpdateCommandState must run before
 * CanExecute is asked, since CanExecuteCore returns only the cached result.
 */
using System;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views;
using System.Drawing;
using System.Drawing.Imaging;
using DevExpress.Utils;

namespace Devart.Shell.Studio.ShellImpl.UI
{
  internal class ViewControllerCommand : BaseViewControllerCommand
  {
    private string _cmdGroup;
    private string _cmdName;
    private ICommand _cmd;
    private bool _canExec;
    private bool _enabled;
    private bool _visible;
    private bool _checked;
    private Action<object> _execCmd;
    private Func<object, bool> _canExecCmd;
    private string caption;
    private Image image;

    public ViewControllerCommand(string cmdGroup, string cmdName)
    {
      _cmdGroup = cmdGroup;
      _cmdName = cmdName;
      _execCmd = ExecCmd;
      _canExecCmd = CanExecCmd;
    }

    public ViewControllerCommand(Action<object> execCmd, Func<object, bool> canExecCmd, string caption, Image image)
    {
      _execCmd = execCmd;
      _canExecCmd = canExecCmd;
      this.caption = caption;
      this.image = image;
    }

    private ICommand GetCommand()
    {
      // A found command is cached; a missing one is searched for again on every call.
      if (_cmd == null)
        _cmd = ServiceManager.Commands.FindCommand(_cmdGroup, _cmdName);
      return _cmd;
    }

    public bool CommandExists
    {
      get { return GetCommand() != null; }
    }

    public override string Caption
    {
      get => caption;
    }

    public override Image Image
    {
      get => image;
    }

    public bool Enabled { get => _enabled; private set => _enabled = value; }
    public bool Visible { get => _visible; private set => _visible = value; }
    public bool Checked { get => _checked; private set => _checked = value; }

    /// <summary>
    /// Call before the view asks CanExecute, which returns this cached result. Also refreshes the
    /// shell command's state when the command is identified by group and name.
    /// </summary>
    public void UpdateCommandState(object obj = null)
    {
      // With no can-execute delegate, the command counts as executable.
      _canExec = _canExecCmd != null ? _canExecCmd(obj) : true;
      // The delegate-based form stops here and keeps its fixed caption and image.
      if (_cmdGroup == null && _cmdName == null)
        return;
      // In the named form the command must exist by now, because GetCommand's result is
      // dereferenced without a check.
      image = GetCommand().Image;
      caption = GetCommand().Text;
      Enabled = GetCommand().Enabled;
      Visible = GetCommand().Visible;
      Checked = GetCommand().Checked;
    }

    protected override bool CanExecuteCore(object parameter)
    {
      return _canExec;
    }

    protected override void ExecuteCore(IBaseViewController viewController, object parameter)
    {
      _execCmd(parameter);
    }

    protected override DocumentManagerStringId ID
    {
      get
      {
        // This command has no built-in string identifier, so reading ID throws.
        throw new NotSupportedException();
      }
    }

    private bool CanExecCmd(object obj)
    {
      // GetCommand runs first and fills _cmd, so the later reads of _cmd see the same command.
      return ((ICommandTarget)ServiceManager.Commands).UpdateCommand(GetCommand(), obj) == CommandStatus.Handled
        && _cmd.Enabled && _cmd.Visible;
    }

    private void ExecCmd(object obj)
    {
      ServiceManager.Commands.InvokeCommand(_cmdGroup, _cmdName, obj);
    }
  }
}
